/*
 * Two one-shot delayed triggers, both scoped to the run, are chained. The subroutine spawns the
 * first trigger; it fires on the next other encounter, boosts that ice, and spawns the second
 * trigger for when that encounter ends.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Chum : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility(
                    "The next piece of ice the Runner encounters during this run has +2 strength. Do 3 net damage unless the Runner breaks all subroutines on that piece of ice.")
                .Instruction().Effects(data => new SpawnDelayedTriggerEffect(RulesScope.Run, data, GenerateChumStrengthDelayedTrigger));
        }

        /// <summary>
        /// Fires once on the next OnOtherEncountered; the +2 strength is scoped to that encounter
        /// and lands on the encountered subject card.
        /// </summary>
        private Ability GenerateChumStrengthDelayedTrigger()
        {
            return CreateDelayedTrigger(EventTrigger.OnOtherEncountered, TriggerPersistence.FireOnce).Instruction()
                .Effects(data => new RulesEffect[]
                {
                    StateCreationEffect.CreateStrengthMod(RulesScope.Encounter, 2, data.TriggerParameters.SubjectCard), 
                    new SpawnDelayedTriggerEffect(RulesScope.Run, data, GenerateChumDamageDelayedTrigger)
                });
        }

        private Ability GenerateChumDamageDelayedTrigger()
        {
            // Fires once at the next encounter end and deals damage only when not all subroutines
            // were broken.
            return CreateDelayedTrigger(EventTrigger.OnOtherEncounterEnded, TriggerPersistence.FireOnce)
                .TriggerCondition(data => !data.GameState.AllSubroutinesBroken())
                .Instruction().Effects(data => new DamageEffect(3, DamageType.Net));
        }
    }
}
