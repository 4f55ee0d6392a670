/*
 * On a successful run, starts a trace of 5. The result is handled by a one-shot delayed trigger
 * built in GenerateBerniceMaiTraceTrigger.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class BerniceMai : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun).Instruction().Effects(data => { return new TraceEffect(5, data, GenerateBerniceMaiTraceTrigger); });
        }

        private Ability GenerateBerniceMaiTraceTrigger()
        {
            // A Corporation strength strictly above the Runner's gives one tag; a tie or anything
            // lower trashes this card.
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce).Instruction().Effects(
                data => { return data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength ? new RulesEffect[] {new TagsEffect(1)} : new RulesEffect[] {new TrashEffect(data.SourceCard)}; });
        }
    }
}
