/*
 * Exposes the unrezzed cards in a target list. Each such card is reported to the AI knowledge
 * stream, logged, fires its own exposed trigger and becomes visible to the Runner. A single
 * revealed trigger follows if at least one card was exposed. The expose and reveal history records
 * are added on every activation, even when nothing was exposed.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
    // The condition here is "when the runner chooses to expose a card"
    public class ExposeEffect : RulesEffect
    {
        /// <summary>
        /// Rebuilds the target list for the converted copy through the conversion context.
        /// </summary>
        protected override void PostConvert( RulesEffect converted, ConversionContext context )
        {
            ( converted as ExposeEffect ).mTargets = context.GetCardInstanceList( mTargets );
        }

        public ExposeEffect( CardInstance target ) : this( new List<CardInstance> { target } )
        {
        }

        public ExposeEffect( List<CardInstance> targets )
        {
            mTargets = targets;
        }

        public override void OnActivate()
        {
            bool anyExposed = false;
            // Targets removed before activation, such as by the random-expose prevention, are not
            // exposed.
            foreach (var t in mTargets)
            {
                if ( t.CardState == CardState.Unrezzed )
                {
                    mGameSession.AiKnowledgeEventStreams?.CardSeen( t, t.Zone, t.Server, t.GetIndexInZone() );

                    mGameSession.PlayerLog.CardExposed( Instigator, t, this );

                    mGameSession.TimingEngine.FireTrigger( EventTrigger.OnExposed, t );
                    anyExposed = true;
                    t.RunnerVisibilityOverride = true;
                }
            }

            if ( anyExposed )
            {
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters { TriggerType = EventTrigger.OnCardsRevealed, SubjectCardList = new List<CardInstance>( mTargets ), EffectSource = this } );
            }

            mGameSession.GameState.TurnHistory.AddExposeRecord( mTargets, this );
            mGameSession.GameState.TurnHistory.AddCardsRevealedRecord( PlayerSide.Runner, mTargets, this );
        }

        public List<CardInstance> mTargets;
    }
}
