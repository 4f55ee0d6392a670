/*
 * Gives the Corp bad publicity when activated. It logs the gain, applies the actual amount through
 * the rules interface and records both the expected and actual amounts in the turn history.
 */
namespace Netrunner.Engine
{
    public class BadPublicityEffect : RulesEffect
    {
        public BadPublicityEffect(int amount)
        {
            mExpectedAmount = amount;
            mActualAmount = amount;
        }

        public override void OnActivate()
        {
            if (mExpectedAmount > 0)
            {
                mGameSession.PlayerLog.BadPublicityGained( mActualAmount, this );
                mGameSession.RulesInterface.AddBadPublicity(mActualAmount);
                mGameSession.GameState.TurnHistory.AddBadPublicityRecord( mExpectedAmount, mActualAmount );
            }
        }

        public int mExpectedAmount;

        public int mActualAmount;
    }
}
