/*
 * Holds one recurring credit that may only be spent to use a program or a piece of hardware.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Mantle : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            // Spending to install or play does not match SpendingType.Use and so cannot draw on
            // this credit.
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData =>
                pData.SpendingType == SpendingType.Use && pData.CardToPayFor.IsProgramOrHardware));

        }
    }
}
