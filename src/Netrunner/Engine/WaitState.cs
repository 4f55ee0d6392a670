/*
 * Pairs a wait reason with the player being waited on; ToString renders "Player: Reason".
 */
namespace Netrunner.Engine
{
	public class WaitState
	{
		public WaitState(WaitReason reason, PlayerSide player)
		{
			Reason = reason;
			Player = player;
		}
		public WaitReason Reason;
		public PlayerSide Player;

		public override string ToString()
		{
			return Player.ToString() + ": " + Reason.ToString();
		}

	}
}
