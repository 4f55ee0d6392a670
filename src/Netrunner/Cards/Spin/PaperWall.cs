/*
 * Ice with one end-the-run subroutine that trashes itself when it is the ice being encountered and
 * all of its subroutines are broken.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class PaperWall : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticTrigger().TriggerCondition(data => data.GameState.EncounteredIce == data.SourceCard && data.GameState.AllSubroutinesBroken())
                .Instruction().Effects(data => new TrashEffect(data.SourceCard, false));

            Subroutine_EndTheRun();
        }
    }
}
