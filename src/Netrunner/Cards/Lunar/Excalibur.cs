/*
 * Its single subroutine creates a state that bars the Runner from running, scoped to the turn so
 * it lapses when the turn ends.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Lunar
{
    public class Excalibur : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner cannot run for the rest of the turn.")
                .Instruction()
                .Effects(data => new StateCreationEffect(new CannotRunState(), RulesScope.Turn));
        }
    }
}
