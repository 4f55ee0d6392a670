using System.Linq;

namespace Netrunner.Engine
{
    public class EndTheRunEffect : RulesEffect
    {
        public EndTheRunEffect()
        {
            Text = "End the run.";
        }

        public override void OnActivate()
        {
            // The ETR was activated where we didn't have a run.
            if ( mGameSession.GameState.RunState == RunState.None )
            {
                return;
            }

            // Make sure nothing is preventing an ETR effects from occurring
            if (AbilitySource?.Ability?.AbilityType == AbilityType.Subroutine && mGameSession.GameState.GetStateEffects().Any(se => !se.CanEndTheRun(Source)) )
                return;

            // Logged before EndRun so the entry is written while the run is still in progress.
            mGameSession.PlayerLog.RunEndedByEffect( this );
            mGameSession.TimingEngine.EndRun();
        }

        public override bool WillChangeGameState()
        {
            return mGameSession.GameState.RunState != RunState.None;
        }
    }
}
