/*
 * Subroutine that first creates a run-scoped state blocking jack-out, then, as a second
 * instruction, trashes the card itself.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Whirlpool : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner cannot jack out for the remainder of this run. Trash Whirlpool.").Instruction().Effects(data => new StateCreationEffect(new CannotJackOutState(null), RulesScope.Run, null)).Instruction().Effects(data => new TrashEffect(data.SourceCard));
        }
    }
}
