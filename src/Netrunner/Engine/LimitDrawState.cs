/*
 * State effect that caps draws this turn for one side at a fixed limit.
 */
namespace Netrunner.Engine
{
    public class LimitDrawState : StateEffect
    {
        int mLimit;
        PlayerSide mSide;
        public LimitDrawState(int limit, PlayerSide side)
        {
            mLimit = limit;
            mSide = side;
        }

        public override int? GetDrawLimitThisTurn(PlayerSide player)
        {
            // Null means this effect sets no limit, so the other side's draws are unaffected.
            if (player != mSide)
            {
                return null;
            }

            return mLimit;
        }
    }
}
