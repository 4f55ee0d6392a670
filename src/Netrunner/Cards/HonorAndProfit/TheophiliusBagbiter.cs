/*
 * On install the Runner loses all current credits, and while active the Runner's maximum hand size
 * changes by credits minus 5.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.HonorAndProfit
{
    public class TheophiliusBagbiter : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnInstall).Instruction().Effects((data) => new LoseCreditsEffect(PlayerSide.Runner, data.GameState.RunnerCredits));
            AddStaticAbility((data) => new TheophiliusBagbiterState());
        }

        public class TheophiliusBagbiterState : StateEffect
        {
            public override int GetMaxHandSizeModifier(PlayerSide side)
            {
                // Example: 8 credits gives +3 and 2 credits gives -3, while the Corporation always
                // gets 0.
                return side == PlayerSide.Runner ? Owner.GameState.RunnerCredits - 5 : 0;
            }
        }
    }
}
