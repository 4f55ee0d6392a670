/*
 * Gives the card two recurring hosted credits that can pay only to install Hardware; the _Card
 * predicate checks the card being paid for.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class InsideMan : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(
                card => new HostedCreditsCanPayForExpenditureState_Card(
                    pData => pData.SpendingType == SpendingType.Install &&
                             pData.CardToPayFor.Info.Type == CardType.Hardware
                )
            );
        }
    }
}
