/*
 * Corp event whose play ability gives the Corporation 3 credits, with no condition or target.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class BeanstalkRoyalties : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction().Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 3));
        }
    }
}
