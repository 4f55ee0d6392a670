/*
 * The event can be played only while the runner is untagged, and it runs HQ. On a successful run
 * while the current server is HQ, the runner takes 1 tag and gains a run-scoped HQ access modifier
 * of 1. A paid ability that costs trashing 1 grip card trashes the card being accessed, with the
 * trash marked as not preventable.
 */
using Netrunner;
using Netrunner.Cards;
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class EyeforanEye : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => !data.GameState.IsRunnerTagged());
            CardDefinitionUtilities.Instruction_RunHQ(AddPlayAbility());

            AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnSuccessfulRun })
                .AbilityCondition(dtData => dtData.GameState.CurrentServer is HQ)
                .Instruction()
                .Effects(dtData => new RulesEffect[] {
                    new TagsEffect(1),
                    new StateCreationEffect(ModifyAccessAmountState.AgainstHQ(1), RulesScope.Run)
                });

            var trash1 = AddPaidAbility(Costs.EffectCost.Trash(1,
                gs => gs.GetGripForRevealOrTrash(),
                "Trash 1 card from your grip").AsCosts());
            trash1.Description("Trash the card you are accessing.")
            .Access()
                .Instruction().Effects(data => new TrashEffect(data.GameState.AccessedCard, isPreventable: false));
        }
    }
}
