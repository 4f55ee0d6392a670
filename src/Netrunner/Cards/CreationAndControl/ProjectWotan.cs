/*
 * Defines an agenda that receives 3 agenda counters when scored. Each counter can be spent while a
 * rezzed bioroid ice is being approached. Doing so grants that ice an extra end-the-run subroutine
 * for the rest of the run.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class ProjectWotan : CardRules
        {
            public override void OnInstantiate()
            {
                AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnScore })
                    .Instruction()
                    .Effects((data) => new PlaceAgendaCounterEffect(3));
                AddPaidAbility(new Costs()
                    {
                        AgendaCounters = 1,
                    })
                    .Description("Choose a rezzed piece of bioroid ice currently being approached. For the remainder of this run, that ice gains end the run after all its other subroutines.")
                    .AbilityCondition((data) => data.GameState.GetApproachedIce() != null && data.GameState.GetApproachedIce().CardState == CardState.Rezzed && data.GameState.GetApproachedIce().IsBioroid)
                    .Instruction()
                    .Effects((data) =>
                    {
                        // Each use draws a fresh ability id from the game state, so two uses grant
                        // two distinct subroutines, each lasting for the run.
                        var ability = CardDefinitionUtilities.Instruction_EndTheRun(new Ability
                            {
                                AbilityType = AbilityType.Subroutine,
                                AbilityId = data.GameState.GetNextId(),
                                GrantedAbilityDuration = RulesScope.Run
                            }
                            .Description("End the run (Prom Proj Wo)"));
                        return new GrantSubroutineEffect(data.GameState.GetApproachedIce(), ability, false);
                    });
            }
        }
    }
}
