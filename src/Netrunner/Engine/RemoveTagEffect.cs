/*
 * Removes tags held in the game state, never more than are currently held, and fires a
 * tags-removed trigger and a history record when any are removed.
 */
using System;

namespace Netrunner.Engine
{

    public class RemoveTagEffect : RulesEffect
    {
        public RemoveTagEffect( int amount )
        {
            // Negative amounts are stored as 0, so they remove nothing.
            mAmount = Math.Max(amount, 0);
        }

        public override void OnActivate()
        {
            //Not removing more than they have
            int amountActual = Math.Min( mGameSession.GameState.Tags, mAmount );

            // Example: with 1 tag held and 3 to remove, 1 is removed.
            if ( amountActual > 0 )
            {
                mGameSession.PlayerLog.TagsLost( amountActual, this );
                // The trigger fires before the tags are subtracted, so PreviousTagCount is the
                // count before removal.
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnTagsRemoved,
                    EffectSource = this,
                    PreviousTagCount = mGameSession.GameState.Tags,
                } );
                mGameSession.GameState.TurnHistory.AddTagsRemovedRecord( amountActual, this );
                mGameSession.GameState.Tags -= amountActual;
            }
        }

        public override bool WillChangeGameState()
        {
            // Uses the requested amount, not the capped one; both it and the current tag count
            // must be positive.
            return ( mAmount > 0 && mGameSession.GameState.Tags > 0 );
        }

        private int mAmount;
    }
}
