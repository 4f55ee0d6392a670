/*
 * Per-turn state with a fixed active player and a flag for a pending discard.
 */
namespace Netrunner.Engine
{
	public class Turn : RulesStateMachine
	{
		public TurnState State;

		public readonly PlayerSide ActivePlayer;

		public bool AwaitingDiscard = false;

		/// <summary>
		/// Corporation starts at CorpTurnInitialize; any other side, None included, starts at
		/// RunnerTurnInitialize.
		/// </summary>
		public Turn(PlayerSide playerSide)
		{
			ActivePlayer = playerSide;
			State = (ActivePlayer == PlayerSide.Corporation ? TurnState.CorpTurnInitialize : TurnState.RunnerTurnInitialize);
		}

		public override string ToString()
		{
			return string.Format("Turn ({0})", ActivePlayer);
		}

	}
}
