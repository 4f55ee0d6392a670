/*
 * Registers a reaction to another card being trashed. When the condition holds, the Runner faces a
 * nested one-click cost. If the Runner does not pay it, the Corporation is allotted one extra
 * click next turn. The condition accepts only the Runner's first trash of an installed Corporation
 * card during the Runner's turn.
 */
using Netrunner.Engine;
using System.Linq;

namespace Netrunner.Cards.Elevation
{
    public class AggressiveTrendsetting : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_NestedCost(
                AddTriggeredAbility(new[] { EventTrigger.OnOtherTrashed }).TriggerCondition(FirstTimeRunnerTrashesInstalledCorpCardOnRunnerTurn),
                PlayerSide.Runner, data => Costs.ONE_CLICK)
            .IfNotPaid().Instruction().Effects(data => new ModifyClicksAllottedNextTurnEffect(PlayerSide.Corporation, 1));
        }

        private bool FirstTimeRunnerTrashesInstalledCorpCardOnRunnerTurn(AbilityInvocationData data)
        {
            if(data.GameState.GetActivePlayer() != PlayerSide.Runner)
            {
                return false;
            }

            if(data.TriggerParameters.SubjectCard.Info.Side != PlayerSide.Corporation)
            {
                return false;
            }

            if(data.TriggerParameters.OriginalCard.Zone != CardInstanceZoneType.CorpInstalled)
            {
                return false;
            }

            if(!data.TriggerParameters.IsTrashBySide(PlayerSide.Runner))
            {
                return false;
            }

            // Any earlier record this turn of the Runner trashing an installed Corporation card
            // means this trash is not the first, so the trigger is declined.
            if (data.GameState.TurnHistory.Any<TrashRecord>(tr => tr.IsAttributedToPlayer(PlayerSide.Runner) 
                && tr.TrashedCard.Info.Side == PlayerSide.Corporation 
                && tr.TrashedCard.LastZone == CardInstanceZoneType.CorpInstalled))
            {
                return false;
            }

            return true;
        }
    }
}
