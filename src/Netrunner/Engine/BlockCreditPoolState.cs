namespace Netrunner.Engine
{
    /// <summary>
    /// The player cannot spend credits from their credit pool (except to play events)
    /// </summary>
    public class BlockCreditPoolState : StateEffect
    {
        /// <summary>
        /// The side whose pool is blocked. This class only records it and overrides nothing.
        /// </summary>
        public PlayerSide Player;

        public BlockCreditPoolState(PlayerSide player)
            : base()
        {
            Player = player;
        }
    }
}
