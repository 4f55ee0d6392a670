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
            mGameSession.TimingEngine.EndGame(PlayerSide.Corporation, MatchEndReason.CorpWinViaCardEffect);
        }
    }
}
