/*
 * Registers two subroutines in call order: trash one program, then end the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Rototurret : CardRules
    {
        public override void OnInstantiate()
        {
            Subroutine_TrashOneProgram();
            Subroutine_EndTheRun();
        }
    }
}
