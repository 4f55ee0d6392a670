/*
 * Card with a one-click paid ability that gains the Runner 2 credits on each use.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class MagnumOpus : CardRules
    {
        public override void OnInstantiate()
        {
            SimpleEffectPaidAbility(Costs.ONE_CLICK, () => new GainCreditsEffect(PlayerSide.Runner, 2));
        }
    }
}
