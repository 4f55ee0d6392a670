/*
 * Holds at most 3 recurring credits, which may be spent only when the spending type is advance,
 * install or rez; any other spending type cannot use them.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class TheRoot : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 3;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.SpendingType == SpendingType.Advance
                                                                                                   || pData.SpendingType == SpendingType.Install
                                                                                                   || pData.SpendingType == SpendingType.Rez));
        }
    }
}
