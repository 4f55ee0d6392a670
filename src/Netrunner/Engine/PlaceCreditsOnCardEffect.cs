/*
 * Two effects for credits stored on a card. One adds credits to a card. The other moves up to a
 * set amount from a card into a side's credit pool through the rules interface.
 */
namespace Netrunner.Engine
{
    public class PlaceCreditsOnCardEffect : RulesEffect
    {
        public PlaceCreditsOnCardEffect( int amount, CardInstance destination )
        {
            mAmount = amount;
            mDestination = destination;
        }

        public override void OnActivate()
        {
            mDestination.Credits += mAmount;
        }

        private int mAmount;
        private CardInstance mDestination;
    }

    public class TakeCreditsFromCardEffect : RulesEffect
    {
        public TakeCreditsFromCardEffect( PlayerSide target, int amount, CardInstance source )
        {
            mAmount = amount;
            mSource = source;
            mTarget = target;
        }

        public override void OnActivate()
        {
            // Capped at what the card holds: taking 3 from a card with 2 removes 2, and only 2 go
            // to the pool.
            int creditsToTake = System.Math.Min( mAmount, mSource.Credits );

            mSource.Credits -= creditsToTake;
            mGameSession.PlayerLog.TakeCreditsFromCard( mTarget, mAmount, mSource, this );
            mGameSession.RulesInterface.AddCreditsToPool( mTarget, creditsToTake, this );
        }

        public override bool WillChangeGameState()
        {
            // False when the card is empty or the amount is zero or less.
            return ( System.Math.Min( mAmount, mSource.Credits ) > 0 );
        }

        public override string ToString()
        {
            return "TakeCreditsFromCardEffect (" + mSource + "," + mAmount + "," + mTarget + ")";
        }

        private int mAmount;
        private CardInstance mSource;
        private PlayerSide mTarget;
    }
}
