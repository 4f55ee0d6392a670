/*
 * Gives a resource two abilities, each paid by trashing this card. One interrupts a pending trash
 * and lets the Runner pick one of its targets to prevent. The other gains the Runner 2 credits.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Collections.Generic;
using System.Linq;
namespace Netrunner.Cards.Spin
{

    public class FallGuy : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidInterruptAbility(Costs.TRASH).RelevanceCondition(IsRelevant).Instruction().Choice("trash_targets_to_prevent", data =>
            new ChooseCardsRequest()
            {
                MinToChoose = 1,
                MaxToChoose = 1,
                DecidingPlayer = PlayerSide.Runner,
                OptionIds = GetIdsForImminentTrashTargets(data)
            })
            .Effects(data => new PreventTrashEffect(data.GetChosenCards("trash_targets_to_prevent")));

            AddPaidAbility(Costs.TRASH).Description("Gain 2{credit}.").Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Runner, 2));
        }

        /// <summary>
        /// The interrupt is offered only when some pending effect is a preventable TrashEffect with
        /// at least one resource target other than this card.
        /// </summary>
        private bool IsRelevant(AbilityInvocationData data, List<RulesEffect> effects)
        {
            return effects.Any(e => e is TrashEffect te && te.IsPreventable && te.mTargets.Any(target => target.Info.Type == CardType.Resource && target != data.SourceCard));
        }

        /// <summary>
        /// Reads the instance IDs of every target of the imminent TrashEffect; these become the
        /// option IDs for the Runner's single-card choice.
        /// </summary>
        private List<int> GetIdsForImminentTrashTargets(AbilityInvocationData data)
        {
            return data.SourceCard.TimingEngine.FindImminentEffect<TrashEffect>().mTargets.Select(ci => ci.InstanceID).ToList();
        }
    }
}
