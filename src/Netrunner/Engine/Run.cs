/*
 * Holds the state of one run: the initial and current target servers, the current step with its
 * sub-state, and the success state. Flags cover reaching the server, a pending jack-out decision
 * and ending because the server was destroyed. GetPhase folds the fine-grained steps into run
 * phases. PostConvert remaps the source ability and both targets.
 */
namespace Netrunner.Engine
{
	public class Run : RulesStateMachine
	{
		public enum RunStepState
		{
			Waiting,
			Executing,
			Checkpoint
		};

		public AbilityActivation AbilitySource;

		public Server InitialTarget;
		/// <summary>
		/// CurrentTarget is kept apart from InitialTarget, and it is the one ToString reports.
		/// </summary>
		public Server CurrentTarget;
		public RunState CurrentStep = RunState.Initiation_Announce;
		public RunSuccessState SuccessState = RunSuccessState.Undetermined;
		public bool ReachedServer = false;

		public bool AwaitingJackOutDecision = false;

		public bool EndOnNextUpdateBecauseServerIsDestroyed = false;

		public ulong Timestamp;

		public RunStepState StepState = RunStepState.Waiting;

		public bool HasApproachedFirstIce = false;

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as Run).AbilitySource = context.GetAbilityActivation(AbilitySource);
			(converted as Run).InitialTarget = context.GetServer<Server>(InitialTarget);
			(converted as Run).CurrentTarget = context.GetServer<Server>(CurrentTarget);
		}

		/// <summary>
		/// Several steps map to one phase: Movement_JackOut and Movement_PaidAbility2 both give
		/// Movement. A step missing from the switch hits Asserts.Unreachable and then falls back to
		/// None.
		/// </summary>
		public RunPhase GetPhase()
		{
			switch (CurrentStep)
			{
				case RunState.None:
					return RunPhase.None;

				case RunState.Initiation_Announce:
				case RunState.Initiation_PaidAbility:
					return RunPhase.Initiation;

				case RunState.ApproachIce_Trigger_ApproachIce:
				case RunState.ApproachIce_Window_RezIce:
					return RunPhase.ApproachIce;

				case RunState.RunnerEncountersIce:
					return RunPhase.EncounterIce;

				case RunState.Movement_Trigger_PassIce:
				case RunState.Movement_PaidAbility1:
				case RunState.Movement_JackOut:
				case RunState.Movement_MoveToNextPosition:
				case RunState.Movement_PaidAbility2:
				case RunState.Movement_Trigger_ApproachServer:
					return RunPhase.Movement;

				case RunState.Success_DeclareSuccessfulRun:
				case RunState.Success_Breach:
				case RunState.Success_BreachReplacement:
					return RunPhase.Success;

				case RunState.RunEnds_CloseWindows:
				case RunState.RunEnds_LoseUnspentBadPubCredits:
				case RunState.RunEnds_UnsuccessfulIfNecessary:
				case RunState.RunEnds_Complete:
					return RunPhase.RunEnds;
			}
			Asserts.Unreachable();
			return RunPhase.None;
		}

		public override string ToString()
		{
			return string.Format("Run: {0} - {1}", CurrentTarget,CurrentStep);
		}
	}
}
