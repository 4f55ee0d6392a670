/*
 * Playable only if the last turn's history holds an agenda-stolen record. It plays a trace with
 * base strength 6 whose one-shot result trigger gives tags.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class MidseasonReplacements : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.Any<AgendaStolenRecord>());
            AddPlayAbility().Instruction().Effects(data => new TraceEffect(6, data, GenerateMidseasonTraceTrigger));
        }

        private Ability GenerateMidseasonTraceTrigger()
        {
            // A Corporation win gives tags equal to the margin, e.g. strength 8 against 5 gives 3.
            // Ties never fire, so the count is at least 1.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).TriggerCondition(traceData => traceData.TriggerParameters.CorpTraceStrength > traceData.TriggerParameters.RunnerTraceStrength).Instruction().Effects(data => new TagsEffect(data.TriggerParameters.CorpTraceStrength - data.TriggerParameters.RunnerTraceStrength));
        }
    }
}
