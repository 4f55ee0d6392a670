/*
 * Ice whose subroutine arms a delayed trigger scoped to the run. The next encounter with any other
 * ice grants that ice an extra end-the-run subroutine that lasts for the rest of the run.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Marker : CardRules
    {
        public override void OnInstantiate()
        {
            // The condition ignores encounters with this card itself. FireOnce uses up the trigger
            // on the first encounter that qualifies.
            AddSubroutineAbility("The next piece of ice the Runner encounters gains \"End the run.\" after all its other subroutines for the remainder of this run.").Instruction()
                .Effects(data => new SpawnDelayedTriggerEffect(RulesScope.Run, data, () => CreateDelayedTrigger(EventTrigger.OnOtherEncountered, TriggerPersistence.FireOnce).TriggerCondition(dtData => dtData.TriggerParameters.SubjectCard != dtData.SourceCard).Instruction().Effects(dtData =>
                {
                    // The lambda builds a new Ability on each firing and takes a fresh id from the
                    // game state. GrantedAbilityDuration ties the granted subroutine's lifetime to
                    // the run.
                    Ability newSubAbility = CardDefinitionUtilities.Instruction_EndTheRun(
                            new Ability
                            {
                                AbilityType = AbilityType.Subroutine,
                                AbilityId = data.GameState.GetNextId(),
                                GrantedAbilityDuration = RulesScope.Run
                            }.Description("End the run (From Marker)")
                        );

                    return new GrantSubroutineEffect(dtData.TriggerParameters.SubjectCard, newSubAbility);
                })));
        }

    }
}
