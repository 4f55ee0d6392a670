/*
 * Runs HQ or R&D. On success, the Corporation takes 1 bad publicity if any subroutine resolved
 * during that run. The play ability then removes this card from the game.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.VantagePoint
{
    public class TakeADive : CardRules
    {
        /// <summary>
        /// Compares timestamps against the latest run start in the turn history, so subroutines
        /// from earlier runs this turn don't count; the assert expects a run start record.
        /// </summary>
        private static bool ASubroutineResolvedDuringRun(AbilityInvocationData data)
        {
            var runStart = data.GameState.TurnHistory.LastOfTypeOrNull<RunStartRecord>();
            Asserts.NotNull(runStart);
            return data.GameState.TurnHistory.Any<SubroutineResolvedRecord>((srr) => srr.Timestamp > runStart.Timestamp);
        }

        public override void OnInstantiate()
        {
            AddPlayAbility().Instruction_RunHQorRnD().LinkedTriggeredAbility(EventTrigger.OnSuccessfulRun)
				.Instruction()
                .InstructionCondition((data) => 
                    data.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Successful && 
                    ASubroutineResolvedDuringRun(data))
				.Effects((data) => new BadPublicityEffect(1))
				.EndLinkedTriggeredAbility()
				.Instruction()
				.Effects((data) => MoveCardsEffect.CreateRemoveFromGame(data.SourceCard));
        }
    }
}
