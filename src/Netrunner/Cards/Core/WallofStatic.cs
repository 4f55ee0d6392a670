/*
 * Ice with a single end-the-run subroutine and no other abilities.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class WallofStatic : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_EndTheRun();
        }
    }
}
