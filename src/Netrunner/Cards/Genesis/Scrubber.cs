using Netrunner.Cards;
using Netrunner.Engine;
using static SpendingType;

namespace Netrunner.Cards.Genesis
{
    public class Scrubber: CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }

        public override void OnInstantiate()
        {
            // Two recurring hosted credits, usable only for trashing Corp cards; TrashCorp is
            // SpendingType.TrashCorp through the using static directive.
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.SpendingType == TrashCorp));
        }
    }
}
