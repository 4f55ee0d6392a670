/*
 * Advanceable ice whose strength follows advancement through the shared helper, with one
 * end-the-run subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class IceWall : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            StaticAbility_StrengthPerAdvancement();
            Subroutine_EndTheRun();
        }
    }
}
