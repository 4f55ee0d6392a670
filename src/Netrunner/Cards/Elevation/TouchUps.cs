/*
 * Defines a Corp operation that places 2 advancement counters on an advanceable card. If a token
 * record shows that happened, the Corp names a card type and the Runner's grip is revealed. The
 * Corp may then pick up to two revealed cards of that type, which are moved to the stack before
 * the stack is shuffled. Each later step is gated on the record left by the step before it.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Elevation;

public class TouchUps : CardRules
{
    public override void OnInstantiate()
    {
        AdditionalCost_Double();
        // The final targets come from the single CardsRevealedRecord filtered by the named type;
        // with a revealed grip of 2 programs and 1 event and Program named, only the 2 programs
        // qualify. Group index 1 keeps these picks apart from the first target.
        CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPlayAbility().Instruction(), data => data.GameState.GetAdvanceableCards())
            .Effects(data => new MoveCounterEffect(2, CounterType.Advancement, null, data.GetTarget()))
            .Instruction()
                .InstructionCondition(data => data.ResolutionHistory.Any<TokenRecord>())
                .Choice(data => new ChooseCardTypeRequest { DecidingPlayer = PlayerSide.Corporation })
                .Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash()))
            .Instruction()
                .InstructionCondition(data => data.ResolutionHistory.Any<CardsRevealedRecord>())
                .Targets(data => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 0,
                    Max = 2,
                    ValidTargets = data.ResolutionHistory
                        .OfType<CardsRevealedRecord>().Single().RevealedCards
                        .Where(c => c.Info.Type == data.GetTypedDecision<ChooseCardTypeResponse>().Choice).ToList()
                })
                .Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.GetTargetList(1), CardInstanceZoneType.Stack),
                    new ShuffleEffect(CardInstanceZoneType.Stack)
                });
    }
}
