/*
 * A static ability adds 1 strength to every card whose IsIce is true and 0 to every other card.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class LagTime : CardRules
    {
        public override void OnInstantiate()
        {
            // All ice gets +1 strength.
            AddStaticAbility(card => new ModifyCardStrengthState(
                pData => pData.CardToModify.IsIce ? 1 : 0));
        }
    }
}
