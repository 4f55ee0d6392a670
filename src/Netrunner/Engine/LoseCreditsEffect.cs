/*
 * Takes credits from one side by delegating to the rules interface's lose-credits call. The amount
 * is passed through unchanged.
 */
namespace Netrunner.Engine
{
    public class LoseCreditsEffect : RulesEffect
    {
        public LoseCreditsEffect( PlayerSide player, int amount )
        {
            mPlayer = player;
            mAmount = amount;
        }

        public override void OnActivate()
        {
            mGameSession.RulesInterface.LoseCredits( mPlayer, mAmount, this );
        }

        private int mAmount;
        private PlayerSide mPlayer;
    }
}
