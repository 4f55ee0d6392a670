/*
 * Runner rules with two parts. When the Runner goes from zero tags to some, they may install a
 * connection from the grip for 2 credits less. While the static ability is active, the Corp's
 * basic action to trash a connection costs an extra card trashed from HQ.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class SebastiaoSouzaPessoaActivistOrganizer : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(
                EventTrigger.OnTagsGained
                )
                .Optional()
                .TriggerCondition(data => data.TriggerParameters.PreviousTagCount == 0)
                .Instruction()
                .ResolutionTimeActions(SebastionRTA);
            AddStaticAbility(
                card => new AddAdditionalCostState(
                    ExtraCostToTrashConnection
                )
            );
        }

        /// <summary>
        /// No pass action is appended, so the only choices are connections in the grip, and the
        /// list may be empty.
        /// </summary>
        AvailableAction[] SebastionRTA(AbilityInvocationData data) =>
            data.GameState
                .GetGripForPlayOrInstall()
                .Where(ci => ci.GetFinalSubtypes().Contains(Subtype.Connection))
                .Select(ci => new AvailableAction {
                    Type = PlayerActionType.InstallRunner,
                    Card1 = ci,
                    CreditCostModifier = -2
                }).ToArray();

        AdditionalCost ExtraCostToTrashConnection(AddAdditionalCostState.PredicateData pData)
        {
            // Stays null for a null card or a non-connection, which adds no cost.
            AdditionalCost result = null;
            if (pData.CardToModify != null && pData.CardToModify.GetFinalSubtypes().Contains(Subtype.Connection))
            {
                result = new AdditionalCost(
                    "As an additional cost to trash a connection resource with the basic action, the Corp must trash 1 card from HQ.",
                    SpendingType.TrashRunner,
                    Costs.EffectCost.Trash(
                        1,
                        gs => gs.HQ.Hand,
                        "Trash 1 card from HQ"
                    ).AsCosts()
                );
            }
            return result;
        }
    }

}
