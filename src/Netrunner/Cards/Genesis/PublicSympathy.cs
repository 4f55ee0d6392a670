/*
 * Raises the Runner's maximum hand size by 2 while this card's static ability applies.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class PublicSympathy : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MaxHandSizeModifierStateEffect(2, PlayerSide.Runner));
        }
    }
}
