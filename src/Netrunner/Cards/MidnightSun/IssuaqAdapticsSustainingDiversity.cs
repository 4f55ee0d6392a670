/*
 * Places a power counter on this card whenever another card is scored that was neither installed
 * nor advanced this turn. While the card is in play, the Corporation's winning agenda point amount
 * is lowered by its power counter count.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class IssuaqAdapticsSustainingDiversity : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_PlaceCountersOnThis(AddTriggeredAbility(EventTrigger.OnOtherScored).TriggerCondition(DidNotInstallOrAdvanceThisTurn), CounterType.Power, 1);
            // Example: with 3 power counters, the Corporation's amount changes by -3 and the
            // Runner's by 0.
            AddStaticAbility(card => new ModifyWinningAgendaPointAmountState(pData => pData.SideToModify == PlayerSide.Corporation ? -pData.CardSource.PowerCounters : 0));
        }

        /// <summary>
        /// Reads the scored card from the trigger parameters and scans this turn's history for
        /// install or advance records of that card.
        /// </summary>
        private bool DidNotInstallOrAdvanceThisTurn(AbilityInvocationData data)
        {
            CardInstance agenda = data.TriggerParameters.OriginalCard;
            bool installedThisTurn = data.GameState.TurnHistory.Any<InstallRecord>(r => r.InstalledCard == agenda);
            bool advancedThisTurn = data.GameState.TurnHistory.Any<AdvanceRecord>(r => r.AdvancedCard == agenda);
            return !installedThisTurn && !advancedThisTurn;
        }
    }
}
