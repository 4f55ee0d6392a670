/*
 * Lowers by 2 the cost of ice in the same server as this card, and leaves the cost of every other
 * card unchanged.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AkitaroWatanabe : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyCardCostState(pData => pData.CardToModify.IsIce && pData.CardToModify.Server == pData.CardSource.Server ? -2 : 0));
        }
    }
}
