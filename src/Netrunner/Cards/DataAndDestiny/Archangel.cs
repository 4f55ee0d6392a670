/*
 * Defines a piece of ice. It stays revealed while accessed. When accessed outside Archives, the
 * Corp may pay 3 credits to force an encounter with it. Its trace-6 subroutine resolves through a
 * separate one-shot trigger.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.DataAndDestiny
{
    public class Archangel : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_RevealWhileAccessed();

            // The access trigger is wrapped in a nested 3-credit cost, so the ForceEncounterEffect
            // runs only on the IfPaid branch.
            CardDefinitionUtilities
                .Instruction_NestedCreditCost(AddTriggeredAbility(EventTrigger.OnAccessed)
                    .Optional()
                    .TriggerCondition(data => data.SourceCard.Zone != CardInstanceZoneType.Archives), 3)
                .IfPaid()
                .Instruction()
                .Effects(data => new ForceEncounterEffect(data.SourceCard));

            AddSubroutineAbility("Trace [6]– If successful, add 1 installed Runner card to his or her grip.")
                .Instruction()
                .Effects(data => new TraceEffect(6, data, GenerateArchangelTraceTrigger));
        }

        /// <summary>
        /// Fires once on the next trace result. It acts only if Corp strength strictly exceeds
        /// Runner strength, so a 6 against 6 tie moves nothing. The Corp then picks one Rig card to
        /// return to the grip.
        /// </summary>
        private Ability GenerateArchangelTraceTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnTraceResult, TriggerPersistence.FireOnce)
                .TriggerCondition(
                data => data.TriggerParameters.CorpTraceStrength > data.TriggerParameters.RunnerTraceStrength)
                .Instruction()
                .Targets_CorpPicksOneOf(data => data.GameState.Rig)
                .Effects(data => new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip, true));
        }
    }
}
