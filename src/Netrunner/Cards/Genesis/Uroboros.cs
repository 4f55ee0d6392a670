/*
 * Two Trace(4) subroutines. Success on the first creates a turn-scoped state forbidding runs;
 * success on the second ends the run.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class Uroboros : Netrunner.Engine.CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("Trace(4) - If successful, the Runner cannot make another run this turn.").Instruction_Trace(4, data => new StateCreationEffect(new CannotRunState(), RulesScope.Turn, null));
            AddSubroutineAbility("Trace(4) - If successful, end the run.").Instruction_Trace(4, data => new EndTheRunEffect());
        }
    }
}
