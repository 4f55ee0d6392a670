/*
 * Runs any server and registers a one-time trigger for that run's success, where the runner picks
 * two of four modes: draw 2, install from the grip at 1 credit less, remove a tag, or place 4
 * credits here.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System.Linq;

namespace Netrunner.Cards.Liberation
{
    public class BahiaBands : CardRules
    {
        public override void OnInstantiate()
        {
            // The delayed trigger is scoped to this run and is FireOnce, so a later run does not
            // fire it again.
            CardDefinitionUtilities.Instruction_RunAnyServer(AddPlayAbility().Instruction().RegisterDelayedTrigger(RulesScope.Run, () => 
            CardDefinitionUtilities.Instruction_DrawCards(CreateDelayedTrigger(EventTrigger.OnSuccessfulRun, TriggerPersistence.FireOnce).Instruction()
                .Modes().SelectionCount(2)
                    .Mode("Draw 2 cards."), PlayerSide.Runner, 2)

                    .Mode("Install a card from your grip, paying 1{credit] less")
                    .Instruction().ResolutionTimeActions(data => InstallFromGripPayingOneLessRTA(data), null)

                    .Mode("Remove 1 tag.").Instruction().Effects(data => new RemoveTagEffect(1))

                    .Mode("Place 4{credit} on this event. You can spend hosted credits to pay trash costs for the remainder of this run.")
                    .Instruction().Effects(data => new PlaceCreditsOnCardEffect(4, data.SourceCard))));

            // Hosted credits count toward a payment only when its SpendingType is TrashCorp, which
            // keeps the 4 placed credits limited to trash costs.
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.SpendingType == SpendingType.TrashCorp));
        }

        /// <summary>
        /// Offers one InstallRunner action per grip card with CreditCostModifier -1, plus a
        /// PassPriority action so the runner can decline; an empty grip leaves only the pass.
        /// </summary>
        internal static AvailableAction[] InstallFromGripPayingOneLessRTA(AbilityInvocationData data)
        {
            return data.GameState.GetGripForPlayOrInstall().Select(ci => new AvailableAction()
            { Type = PlayerActionType.InstallRunner, Card1 = ci, CreditCostModifier = -1 })
                .Append(new AvailableAction() { Type = PlayerActionType.PassPriority }).ToArray();
        }
    }

}
