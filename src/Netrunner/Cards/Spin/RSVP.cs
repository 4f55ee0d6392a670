/*
 * Ice whose subroutine creates an RSVPState for the rest of the run. The state stops the Runner
 * from spending credits and leaves the Corp unaffected.
 */
using Netrunner.Engine;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Spin
{
    public class RSVP : CardRules
    {
        public class RSVPState : StateEffect
        {
            public override bool CanSpendAmountOfCredits(PlayerSide side, int amount)
            {
                if (side != PlayerSide.Runner)
                    return true;

                // A Runner spend of 0 passes, so zero-cost payments still go through, while any
                // amount of 1 or more is refused.
                return amount == 0;
            }
        }

        public override void OnInstantiate()
        {
            AddSubroutineAbility("The Runner cannot spend more than 0 for the remainder of this run.").Instruction().Effects(data => new StateCreationEffect(new RSVPState
            {

            }, RulesScope.Run));
        }
    }
}
