/*
 * Defines a paid ability that costs 3 clicks and gives the Corporation 7 credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class MelangeMiningCorp : CardRules
    {
        public override void OnInstantiate()
        {
            var costs = new Costs()
            {
                Clicks = 3
            };

            SimpleEffectPaidAbility(costs, () => new GainCreditsEffect(PlayerSide.Corporation, 7));
        }
    }
}
