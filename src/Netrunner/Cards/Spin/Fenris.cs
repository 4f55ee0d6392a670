/*
 * Illicit ice with bad publicity and two subroutines, added in this order: 1 core damage, then end
 * the run.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Fenris : CardRules
    {
        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();

            Subroutine_Damage(1, DamageType.Core, true);
            Subroutine_EndTheRun();
        }
    }
}
