/*
 * Reveals cards to both sides on behalf of a given instigator. Each card is reported to the AI
 * knowledge stream, logged and made visible to Corp and Runner. A single revealed trigger and a
 * history record follow only when the list is non-empty.
 */
using System.Linq;
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class RevealEffect : RulesEffect
    {
        public RevealEffect( PlayerSide instigator, CardInstance target )
        {
            InstigatorOverride = instigator;
            mTargets = new List<CardInstance> { target };
        }

        public RevealEffect( PlayerSide instigator, List<CardInstance> targets )
        {
            InstigatorOverride = instigator;
            // The caller's list is kept, not copied, so later changes to it change what is
            // revealed.
            mTargets = targets;
        }

        public override void OnActivate()
        {
            foreach (var t in mTargets)
            {
                mGameSession.AiKnowledgeEventStreams?.CardSeen( t, t.Zone, t.Server, t.GetIndexInZone() );
                mGameSession.PlayerLog.CardRevealed( Instigator, t, this );
                t.CorpVisibilityOverride = true;
                t.RunnerVisibilityOverride = true;
            }

            if ( mTargets.Any() )
            {
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters { TriggerType = EventTrigger.OnCardsRevealed, SubjectCardList = new List<CardInstance>( mTargets ), EffectSource = this } );
                mGameSession.GameState.TurnHistory.AddCardsRevealedRecord( Instigator, mTargets, this );
            }
        }

        private List<CardInstance> mTargets;
    }
}
