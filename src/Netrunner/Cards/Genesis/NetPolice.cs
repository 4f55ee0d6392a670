/*
 * Hosts recurring credits that can pay only for traces.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class NetPolice : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            // The maximum follows the total base link at the time of the query, so a total of 2
            // allows 2 credits and 0 allows none.
            return cardInstance.GameState.GetTotalBaseLink();
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card =>
                new HostedCreditsCanPayForExpenditureState_TypeOnly(pData =>
                    pData.SpendingType == SpendingType.Trace));
        }
    }
}
