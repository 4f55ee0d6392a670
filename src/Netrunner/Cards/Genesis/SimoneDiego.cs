/*
 * Hosts up to 2 recurring credits, which can pay only for advancing cards in the same server as
 * this card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class SimoneDiego : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance) => 2;

        public override void OnInstantiate()
        {
            AddStaticAbility(card =>
                { return new HostedCreditsCanPayForExpenditureState_Card(pData => { return pData.SpendingType == SpendingType.Advance && pData.CardSource.Server == pData.CardToPayFor.Server; }); });
        }
    }
}
