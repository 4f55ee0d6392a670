/*
 * Defines a Corp operation whose play ability offers four modes, of which the Corp selects two.
 * The modes are: draw a card and shuffle one HQ card into R&D, install ice from HQ ignoring costs,
 * place an advancement counter, or gain 2 credits.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class KeyPerformanceIndicators : CardRules
{
    public override void OnInstantiate()
    {
        // The first mode is built inside-out by helpers. A draw-1 instruction is added to the
        // mode, a following instruction has the Corp pick one HQ card, and that card is moved to
        // R&D before R&D is shuffled. The advancement mode uses target group 1 so that its pick
        // stays separate from the first mode's target.
        CardDefinitionUtilities.Targets_CorpPicksOneOf(CardDefinitionUtilities.Instruction_DrawCards(AddPlayAbility().Instruction().Modes().SelectionCount(2)
            .Mode("Draw 1 card. Shuffle 1 card from HQ into R&D."), PlayerSide.Corporation, 1)
            .Instruction(), data => data.GameState.HQ.Hand)
                .Effects(data => new RulesEffect[]
                {
                    new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.RnD),
                    new ShuffleEffect(CardInstanceZoneType.RnD)
                })
            .Mode("Install 1 piece of ice from HQ, ignoring all costs.")
            .Instruction()
                .ResolutionTimeActions(InstallIceFromHQ)
            .Mode("Place 1 advancement counter on an installed card you can advance.")
            .Instruction()
                .Targets(data => new TargetDefinition
                {
                    GroupIndex = 1,
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 1,
                    ValidTargets = data.GameState.GetAdvanceableCards()
                })
                .Effects(data => new MoveCounterEffect(1, CounterType.Advancement, null, data.GetTarget(1)))
            .Mode("Gain 2{credit}.")
            .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
    }

    private AvailableAction[] InstallIceFromHQ(AbilityInvocationData data)
    {
        // Offers one cost-free install action per ice card in HQ; with no ice in hand the array is
        // empty.
        return data.GameState.HQ.Hand.Where(ci => ci.Info.Type == CardType.ICE).Select(ci => new AvailableAction
        {
            Type = PlayerActionType.InstallCorp,
            Card1 = ci,
            IgnoreAllCosts = true
        }).ToArray();
    }
}
