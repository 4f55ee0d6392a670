/*
 * Registers a bioroid break ability, then a 1 core damage subroutine and an end-the-run
 * subroutine.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Viktor10 : CardRules
    {
        public override void OnInstantiate()
        {
            PaidAbility_BioroidBreak(1);
            Subroutine_Damage(1, DamageType.Core, true);
            Subroutine_EndTheRun();
        }
    }
}
