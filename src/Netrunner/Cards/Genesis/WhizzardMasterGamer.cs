/*
 * Holds up to 3 recurring credits. A static ability lets hosted credits be spent only on the
 * trash-corp spending type.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class WhizzardMasterGamer : Netrunner.Engine.CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 3;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_TypeOnly(pData => pData.SpendingType == SpendingType.TrashCorp));
        }
    }
}
