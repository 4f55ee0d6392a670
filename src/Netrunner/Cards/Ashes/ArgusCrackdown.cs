/*
 * Defines a card that can only be played while no lockdown is active, and that deals meat damage
 * after successful runs.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class ArgusCrackdown : CardRules
    {
        public override void OnInstantiate()
        {
            // Plays requires that no effects using that name are currently active.
            PlayRestriction_NoActiveLockdown();

            // A missing target or ice list counts as no ice, so the 2 meat damage fires only when
            // the run's current target holds at least one ice.
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnSuccessfulRun).TriggerCondition(
                    (AbilityInvocationData data)=>data.TriggerParameters.SubjectRun.CurrentTarget?.Ice?.Any() ?? false), 
                2, DamageType.Meat, true);
        }
    }
}
