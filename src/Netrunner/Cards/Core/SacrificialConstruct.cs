/*
 * Adds an interrupt ability paid by trashing this card. It is offered only when a pending
 * preventable trash effect targets at least one program or hardware. The Runner picks exactly one
 * program or hardware card from the targets of the imminent trash, and a PreventTrashEffect is
 * built from that pick. The option IDs come from the trash effect found by the timing engine at
 * the moment the choice is built.
 */
using System.Collections.Generic;
using System.Linq;

using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Core
{
    public class SacrificialConstruct : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidInterruptAbility(Costs.TRASH)
                .RelevanceCondition(IsRelevant)
                .Instruction()
                .Choice("trash_targets_to_prevent", (data) => new ChooseCardsRequest
                {
                    MinToChoose = 1,
                    MaxToChoose = 1,
                    DecidingPlayer = PlayerSide.Runner,
                    OptionIds = GetIdsForImminentTrashTargets(data)
                })
                .Effects((data) => new PreventTrashEffect(data.GetChosenCards("trash_targets_to_prevent")));
        }

        private List<int> GetIdsForImminentTrashTargets(AbilityInvocationData data)
        {
            // Asks the timing engine for the trash effect about to resolve, so the options match
            // the same pending trash that made the ability relevant.
            TrashEffect imminentTrash = data.SourceCard.TimingEngine.FindImminentEffect<TrashEffect>();
            // Turns the targets into instance IDs so the choice request can list them. Targets
            // that are not programs or hardware, such as resources, are left out.
            return imminentTrash.mTargets.Where(ci => ci.IsProgramOrHardware).Select(ci => ci.InstanceID).ToList();
        }

        private bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
        {
            // Returns true when at least one pending effect is a preventable trash with a program
            // or hardware target. For example, a preventable trash hitting only a resource does
            // not count.
            return effects.Any(e =>
            {
                if (e is TrashEffect trashEffect && trashEffect.IsPreventable)
                {
                    return trashEffect.mTargets.Any(target => target.IsProgramOrHardware);
                }

                return false;
            });
        }
    }
}
