/*
 * Corp event, playable only while the Runner is tagged, that makes the Runner lose credits equal
 * to their current credit total.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class ClosedAccounts : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.IsRunnerTagged());
            AddPlayAbility().Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Runner, data.GameState.RunnerCredits));
        }
    }
}
