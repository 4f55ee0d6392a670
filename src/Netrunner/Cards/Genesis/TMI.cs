/*
 * Ice that starts a base-2 trace when rezzed and has one end-the-run subroutine. The trace's
 * one-shot result trigger derezzes the card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class TMI : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRez).Instruction().Effects(data => new TraceEffect(2, data, GenerateTmiTraceTrigger));
            Subroutine_EndTheRun();
        }

        private Ability GenerateTmiTraceTrigger()
        {
            // This fires when the Corporation fails to beat the Runner, counting ties as failures.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(data => data.TriggerParameters.CorpTraceStrength <= data.TriggerParameters.RunnerTraceStrength).Instruction().Effects(data => new DerezEffect(data.SourceCard));
        }
    }
}
