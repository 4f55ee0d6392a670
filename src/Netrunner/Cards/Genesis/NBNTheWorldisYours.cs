/*
 * Static ability raising the Corporation's maximum hand size by 1.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class NBNTheWorldisYours : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(1, PlayerSide.Corporation));
        }
    }
}
