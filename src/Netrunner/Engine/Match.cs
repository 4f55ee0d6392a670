/*
 * Whole-game state starting at StartOfTheGame. Once Ended, its label adds the end reason and the
 * winner.
 */
namespace Netrunner.Engine
{
	internal class Match : RulesStateMachine
	{
		public MatchState State = MatchState.StartOfTheGame;

		public MatchEndReason MatchEndReason;

		public PlayerSide Winner;

		public override string ToString()
		{
			string ret = string.Format("Match - {0}", State);
			if (State == MatchState.Ended)
			{
				ret += string.Format("({0}|{1})", MatchEndReason, Winner);
			}
			return ret;
		}

	}
}
