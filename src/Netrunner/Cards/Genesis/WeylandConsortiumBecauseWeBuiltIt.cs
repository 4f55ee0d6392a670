/*
 * Holds at most 1 recurring credit. A static ability lets hosted credits pay only for advancing
 * cards of type ICE.
 */
using System;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class WeylandConsortiumBecauseWeBuiltIt : Netrunner.Engine.CardRules
    {
        public override int MaxRecurringCredits(CardInstance cardInstance)
        {
            return 1;
        }

        public override void OnInstantiate()
        {
            AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Advance && pData.CardToPayFor.Info.Type == CardType.ICE));
        }
    }
}
