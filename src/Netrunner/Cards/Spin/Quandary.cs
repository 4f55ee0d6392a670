/*
 * Ice whose only rule is a single end-the-run subroutine.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Quandary : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_EndTheRun();
        }
    }
}
