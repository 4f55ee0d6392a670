/*
 * Redirects the active run to a different server.
 */
namespace Netrunner.Engine
{
    public class ChangeRunTargetEffect : RulesEffect
    {
        private readonly Server mNewTarget;

        public ChangeRunTargetEffect(Server newTarget)
        {
            mNewTarget = newTarget;
        }

        public override void OnActivate()
        {
            mGameSession.TimingEngine.SetRunTarget(mNewTarget);
        }

        /// <summary>
        /// This effect counts as changing game state only while a run is in progress; outside a run
        /// there is nothing to redirect.
        /// </summary>
        public override bool WillChangeGameState()
        {
            return mGameSession.GameState.RunState != RunState.None;
        }
    }
}
