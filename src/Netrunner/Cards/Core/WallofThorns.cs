/*
 * Registers two subroutines in call order: 2 net damage, then end the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class WallofThorns : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_Damage(2, DamageType.Net, true);
            Subroutine_EndTheRun();
        }
    }
}
