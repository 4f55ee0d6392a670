/*
 * Ends the match with the given side winning by card effect.
 */
namespace Netrunner.Engine
{
    public class WinGameEffect : RulesEffect
    {
        private PlayerSide mPlayer;

        public WinGameEffect(PlayerSide player)
        {
            mPlayer = player;
        }

        public override void OnActivate()
        {
            // Any side other than Corporation, including None, is recorded as a Runner win.
            mGameSession.TimingEngine.EndGame(mPlayer, mPlayer == PlayerSide.Corporation ? MatchEndReason.CorpWinViaCardEffect : MatchEndReason.RunnerWinViaCardEffect);
        }
    }
}
