/*
 * Gives the card up to 2 recurring credits that can pay only for rezzing ICE.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class DedicatedServer : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }

        public override void OnInstantiate()
        {
            // The predicate needs both a Rez spending type and ICE as the card being paid for, so
            // other rezzes or spending types cannot use the hosted credits.
            AddStaticAbility(card =>
                new HostedCreditsCanPayForExpenditureState_Card(pData =>
                    pData.SpendingType == SpendingType.Rez && pData.CardToPayFor.Info.Type == CardType.ICE));
        }
    }
}
