/*
 * One subroutine with two instructions whose IsRunnerTagged conditions are opposites. An untagged
 * Runner loses 1 credit. A tagged Runner loses the whole RunnerCredits amount, and the card
 * trashes itself.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Lunar
{
    public class UniversalConnectivityFee : CardRules
    {
        public override void OnInstantiate()
        {
            // RunnerCredits is read when the tagged branch builds its effects. For example, 7
            // credits produce LoseCreditsEffect(7) alongside the self-trash.
            AddSubroutineAbility(
                "The Runner loses 1 unless the Runner is tagged. If the Runner is tagged, he or she loses all credits in his or her credit pool and the Corp trashes Universal Connectivity Fee.")
                .Instruction()
                .InstructionCondition(data => !data.GameState.IsRunnerTagged())
                .Effects(_ => new LoseCreditsEffect(PlayerSide.Runner, 1))
                .Instruction()
                .InstructionCondition(data => data.GameState.IsRunnerTagged())
                .Effects(data => new RulesEffect[]
                {
                    new LoseCreditsEffect(PlayerSide.Runner, data.GameState.RunnerCredits),
                    new TrashEffect(data.SourceCard)
                });
        }
    }
}
