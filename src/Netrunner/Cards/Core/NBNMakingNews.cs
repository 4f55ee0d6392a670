/*
 * Holds up to 2 recurring credits. A static state lets those hosted credits pay only when the
 * spending type is Trace.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class NBNMakingNews : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 2;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData =>
                pData.SpendingType == SpendingType.Trace));
        }
    }
}
