/*
 * Holds one recurring credit that hosted-credit payments may spend only when SpendingType is Play
 * and the paid-for card's Info.Type is Event.
 */
using Netrunner.Engine;
using System;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class PrepaidVoicePAD : CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Play && pData.CardToPayFor.Info.Type == CardType.Event));
        }
    }
}
