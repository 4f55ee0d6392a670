/*
 * Gives one side a number of credits: it logs the gain and adds it to that side's pool through the
 * rules interface. It reports no state change when the amount is zero, and prints as a short gain
 * string.
 */
namespace Netrunner.Engine
{
    public class GainCreditsEffect : RulesEffect
    {
        public GainCreditsEffect( PlayerSide player, int amount )
        {
            mPlayer = player;
            mAmount = amount;
        }

        public override void OnActivate()
        {
            mGameSession.PlayerLog.GainCredits( mPlayer, mAmount, this );
            mGameSession.RulesInterface.AddCreditsToPool( mPlayer , mAmount, this );
        }

        public override bool WillChangeGameState()
        {
            return mAmount != 0;
        }

        public override string ToString()
        {
            return $"Gain {mAmount}{Strings.CreditSymbol}";
        }

        private int mAmount;
        private PlayerSide mPlayer;
    }
}
