/*
 * Playable only if the previous turn had a successful run and the runner holds at least 4 credits;
 * the runner then loses 4 credits.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Kitara
{
    public class EconomicWarfare : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());
            AddPlayCondition(data => data.GameState.RunnerCredits >= 4);

            AddPlayAbility()
                .Instruction()
                .InstructionCondition(data => data.GameState.RunnerCredits >= 4)
                .Effects(data => new LoseCreditsEffect(PlayerSide.Runner, 4));
        }
    }
}
