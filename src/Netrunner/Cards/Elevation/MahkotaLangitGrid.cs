/*
 * Lets this card's hosted credits pay to rez ICE or assets in its own server, and raises the trash
 * cost of installed assets in that server.
 */
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Elevation
    {
        public class MahkotaLangitGrid : CardRules
        {
            /// <summary>
            /// Caps the recurring credits this card holds at 2.
            /// </summary>
            public override int MaxRecurringCredits(CardInstance cardInstance)
            {
                return 2;
            }

            public override void OnInstantiate()
            {
                // Spending applies only to rez payments for cards in the same server as this card,
                // and only when the card is ICE or an asset.
                AddStaticAbility(card => new HostedCreditsCanPayForExpenditureState_Card(pData => pData.SpendingType == SpendingType.Rez
                    && pData.CardToPayFor.Server == pData.CardSource.Server && (pData.CardToPayFor.IsIce || pData.CardToPayFor.Info.Type == CardType.Asset)));
                // Adds 2 to the trash cost of a Corporation-installed asset in this server and 0
                // to anything else; Persistent keeps the state applied.
                AddStaticAbility(card => new ModifyTrashCostState(pData => pData.CardToModify.Zone == CardInstanceZoneType.CorpInstalled 
                    && pData.CardToModify.Server == pData.CardSource.Server && pData.CardToModify.Info.Type == CardType.Asset ? 2 : 0))
                    .Persistent();
            }
        }
    }
}
