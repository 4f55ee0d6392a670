/*
 * Lowers by 1 the advance cost of cards in the same server as this card; all other cards get 0.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class SanSanCityGrid : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new ModifyAdvanceCostState(data => data.CardSource.Server == data.CardToModify.Server ? -1 : 0));
        }
    }
}
