/*
 * Illicit ice with bad publicity and one subroutine that trashes one program.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class Grim : CardRules
    {
        public override void OnInstantiate()
        {
            IllicitICE_BadPublicity();

            Subroutine_TrashOneProgram();
        }
    }
}
