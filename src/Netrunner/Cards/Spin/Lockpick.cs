/*
 * Holds one recurring credit, set by MaxRecurringCredits. Hosted-credit payments may spend it only
 * when SpendingType is Use and the paid-for card has the Decoder subtype.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using System.Text;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Lockpick : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Use && pData.CardToPayFor.GetFinalSubtypes().Contains(Subtype.Decoder)));
        }
    }
}
