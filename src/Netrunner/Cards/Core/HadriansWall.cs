/*
 * Advanceable ice whose strength scales with advancement through a static state, followed by two
 * end-the-run subroutines.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class HadriansWall : CardRules
    {
        public override void OnInstantiate()
        {
            StaticAbility_CanBeAdvanced();
            AddStaticAbility(card => new StrengthPerAdvancementState());
            Subroutine_EndTheRun();
            Subroutine_EndTheRun();
        }
    }
}
