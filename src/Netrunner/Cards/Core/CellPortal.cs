/*
 * One subroutine chains three instructions in order: it moves the Runner to the outermost position
 * of the current server, then offers a jack-out, then derezzes the source card.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class CellPortal : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility(
                    "The Runner moves to the outermost position of the attacked server. They may jack out. Derez this ice.")
                .Instruction()
                .Effects(data => new MoveToOutermostPositionOfServerEffect(data.GameState.CurrentServer))
                .Instruction_RunnerMayJackOut()
                .Instruction()
                .Effects(data => new DerezEffect(data.SourceCard));
        }
    }
}
