/*
 * The subroutine spawns a run-scoped trigger that can fire on many encounters during the run. Each
 * time, it grants the encountered ice an extra end-the-run subroutine that lasts for that
 * encounter only.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Sensei : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            // The reference check skips encounters whose subject is the source card itself.
            AddSubroutineAbility("For the remainder of this run, each piece of ice encountered except Sensei gains \"End the run\" after all its other subroutines.").Instruction().Effects(data => new SpawnDelayedTriggerEffect(RulesScope.Run, data, () => CreateDelayedTrigger(EventTrigger.OnOtherEncountered, TriggerPersistence.FireMultipleTimes).TriggerCondition(dtData => !Object.ReferenceEquals(dtData.TriggerParameters.SubjectCard, dtData.SourceCard)).Instruction().Effects(dtData =>
            {
                // Each grant takes a fresh id from GetNextId rather than reusing one, so each
                // granted subroutine has its own id.
                Ability granted = new Ability { AbilityType = AbilityType.Subroutine, AbilityId = data.GameState.GetNextId(), GrantedAbilityDuration = RulesScope.Encounter }.Description("End the run (From Sensei)").Instruction_EndTheRun();
                return new GrantSubroutineEffect(dtData.TriggerParameters.SubjectCard, granted, false);
            })));
        }
    }
}
