/*
 * Raises the trash cost of each corp-installed card by 1; cards in any other zone get +0.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class EncryptionProtocol : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyTrashCostState(pData => pData.CardToModify.Zone == CardInstanceZoneType.CorpInstalled ? 1 : 0));
        }
    }
}
