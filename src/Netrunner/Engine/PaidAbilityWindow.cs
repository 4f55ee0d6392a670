/*
 * Priority state of a paid ability window, moving between active and inactive open and closed
 * states. PassPriority and RefreshTimingWindow set DestinationState, and Step then applies it. A
 * pass in a closed state ends the window at once.
 */
namespace Netrunner.Engine
{
	internal class PaidAbilityWindow : RulesStateMachine
	{
		public PriorityState State;
		public PriorityState DestinationState = PriorityState.ActiveOpen;
		public bool NeedsCheckpoint = true;

		public void Step()
		{
			State = DestinationState;
		}

		/// <summary>
		/// Only a closed state is reopened, for the same player; an open state keeps its
		/// destination.
		/// </summary>
		public void RefreshTimingWindow()
		{
			NeedsCheckpoint = true;
			if (State ==  PriorityState.ActiveClosed)
			{
				DestinationState = PriorityState.ActiveOpen;
			}
			if (State == PriorityState.InactiveClosed)
			{
				DestinationState = PriorityState.InactiveOpen;
			}
		}

		/// <summary>
		/// Passing in ActiveOpen and then calling Step gives InactiveClosed, and a pass there ends
		/// the window with None. Passing in InactiveOpen leads to ActiveClosed instead. Passing in
		/// None changes nothing.
		/// </summary>
		public void PassPriority()
		{
			switch (State)
			{
				case PriorityState.ActiveOpen:
					NeedsCheckpoint = true;
					DestinationState = PriorityState.InactiveClosed;
					return;

				case PriorityState.ActiveClosed:
					State = PriorityState.None;
					DestinationState = PriorityState.None;
					return;

				case PriorityState.InactiveOpen:
					NeedsCheckpoint = true;
					DestinationState = PriorityState.ActiveClosed;
					return;

				case PriorityState.InactiveClosed:
					State = PriorityState.None;
					DestinationState = PriorityState.None;
					return;
			}

		}

		public override string ToString()
		{
			PlayerSide priorityPlayer = GameSessionForDiagnostics.TimingEngine.GetActivePlayer();
			switch(State)
			{
				case PriorityState.ActiveClosed:
					return string.Format("Paid Ability Window (Pri:{0} -- Closed)", priorityPlayer);
				case PriorityState.ActiveOpen:
					return string.Format("Paid Ability Window (Pri:{0} -- Open)", priorityPlayer);
				case PriorityState.InactiveClosed:
					return string.Format("Paid Ability Window (Pri:{0} -- Closed)", priorityPlayer.GetOpponent());
				case PriorityState.InactiveOpen:
					return string.Format("Paid Ability Window (Pri:{0} -- Open)", priorityPlayer.GetOpponent());
				default:
					return "Paid Ability Window (Ended)";
			}

		}
		}
}
