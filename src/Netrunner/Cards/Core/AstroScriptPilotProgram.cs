/*
 * On score, the agenda gets one agenda counter. A paid ability spends one such counter to let the
 * Corporation pick a card the game state reports as advanceable, then moves one advancement
 * counter onto it.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AstroScriptPilotProgram : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(_ => { return new PlaceAgendaCounterEffect(1); });
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddPaidAbility(new Costs {AgendaCounters = 1}).Description("Place 1 advancement token on a card that can be advanced.").Instruction(), d => { return d.GameState.GetAdvanceableCards(); })
                .Effects(d => { return new MoveCounterEffect(1, CounterType.Advancement, null, d.GetTarget()); });
        }
    }
}
