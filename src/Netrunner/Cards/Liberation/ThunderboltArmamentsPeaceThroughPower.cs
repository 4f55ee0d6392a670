/*
 * Corp rules: whenever another AP or Destroyer ice is rezzed during a run, that ice gets +1
 * strength and an extra subroutine. Both the strength and the subroutine last for the rest of the
 * run. The granted subroutine ends the run unless the Runner pays a nested cost of trashing one of
 * their installed cards.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class ThunderboltArmamentsPeaceThroughPower : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnOtherRezzed
                )
                .TriggerCondition(data => data.GameState.RunState != RunState.None)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.ICE)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.GetFinalSubtypes().Any(st => st == Subtype.AP || st == Subtype.Destroyer))
                .Instruction()
                .Effects(data => {
                    // The trash choices are drawn from the Runner's installed cards at the time
                    // the cost is paid.
                    var trashAddCost = Costs.EffectCost.Trash(
                        1,
                        gs => gs.GetInstalledRunnerCards(),
                        "Trash 1 installed card"
                    );

                    // A new subroutine is built on each trigger. Setting its duration to Run scope
                    // matches the strength bonus's lifetime.
                    Ability grantedSubroutine = CreateIndependentSubroutineAbility();
                    grantedSubroutine.GrantedAbilityDuration = RulesScope.Run;

                    grantedSubroutine
                        .Description("End the run unless the Runner trashes 1 of their installed cards. (From Thunderbolt Armaments)")
                            .Instruction_NestedEffectCost(PlayerSide.Runner, trashAddCost)
                                .IfNotPaid()
                            .Instruction_EndTheRun();
                    
                    // Both effects target the rezzed ice and are returned together from this one
                    // instruction.
                    return new RulesEffect[] {
                        StateCreationEffect.CreateStrengthMod(RulesScope.Run, 1, data.TriggerParameters.SubjectCard),
                        new GrantSubroutineEffect(
                            data.TriggerParameters.SubjectCard,
                            grantedSubroutine,
                            false
                        )
                    };
                });
        }
    }
}
