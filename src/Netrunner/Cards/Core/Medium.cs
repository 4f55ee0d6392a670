/*
 * Gains a virus counter after each successful run on R&D. When R&D is breached, the Runner may add
 * extra accesses for that run, up to one fewer than the card's virus counters.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Core
{
    public class Medium : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(data => data.GameState.CurrentServer is RnD)
                .Instruction_PlaceCountersOnThis(CounterType.Virus, 1);

            // Fires only with 2 or more counters, because the first counter grants nothing. For
            // example, 4 counters allow 0 to 3 extra accesses. The key AdditionalAccesses links
            // the choice to the value read back in Effects, and the access change lasts for the
            // run.
            AddTriggeredAbility(EventTrigger.OnBreach).TriggerCondition(data => data.GameState.CurrentServer is RnD)
                .TriggerCondition(data => data.GameState.GetHostedVirusCounters(data.SourceCard) > 1)
                .Instruction().Choice("AdditionalAccesses", data => new NumericDecisionRequest
                {
                    Minimum = 0,
                    Maximum = data.GameState.GetHostedVirusCounters(data.SourceCard) - 1,
                    DecidingPlayer = PlayerSide.Runner
                })
                .Effects(data => new StateCreationEffect(
                    ModifyAccessAmountState.AgainstRnD(data.GetTypedDecision<NumericDecisionResponse>("AdditionalAccesses").Value)
                    ,RulesScope.Run));
        }
    }
}
