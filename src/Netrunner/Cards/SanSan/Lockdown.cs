/*
 * Adds one subroutine that creates a turn-scoped draw limit of 0 for the Runner, so no cards are
 * drawn for the rest of that turn.
 */
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class Lockdown : CardRules
    {
        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner cannot draw cards for the remainder of this turn.")
                .Instruction()
                .Effects(data => new StateCreationEffect(new LimitDrawState(0, PlayerSide.Runner), RulesScope.Turn));
        }
    }
}
