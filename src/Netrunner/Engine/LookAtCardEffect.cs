/*
 * Lets one side look at cards. It optionally logs this, stores a copy of the target list in that
 * side's looked-at collection keyed by the ability activation id, and updates each card's
 * visibility overrides and the AI knowledge stream.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    public class LookAtCardEffect : RulesEffect
    {
        public LookAtCardEffect( CardInstance target, PlayerSide playerside, bool log = false ) : this( new List<CardInstance> { target }, playerside, log )
        {
        }

        public LookAtCardEffect( List<CardInstance> targets, PlayerSide playerside , bool log = false)
        {
            mPlayerSide = playerside;
            mTargets = targets;
            mLog = log;
        }

        public override void OnActivate()
        {
            if (mLog)
            {
                mGameSession.PlayerLog.CardsLookedAt( mPlayerSide, mTargets, this );
            }

            var dict = ( mPlayerSide == PlayerSide.Corporation ) ? mGameSession.GameState.CorpLookedAt : mGameSession.GameState.RunnerLookedAt;
            dict.Add( AbilitySource.AbilityActivationId, mTargets.ToList() );

            foreach (var target in mTargets)
            {
                mGameSession.AiKnowledgeEventStreams?.CardSeen( target, target.Zone, target.Server, target.GetIndexInZone() );
                // Looking as one side also clears the other side's override, so a card looked at
                // by the Corp has its Runner override set to false.
                target.CorpVisibilityOverride = mPlayerSide == PlayerSide.Corporation;
                target.RunnerVisibilityOverride = mPlayerSide == PlayerSide.Runner;
            }
        }

        private List<CardInstance> mTargets;
        private PlayerSide mPlayerSide;
        private bool mLog;
    }
}
