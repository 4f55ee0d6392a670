/*
 * Two effects against the Runner: giving tags and dealing damage. Each keeps an expected amount
 * fixed at construction and an actual amount that interrupt effects may lower before it resolves.
 * The turn history stores both amounts, so prevented amounts stay visible. Damage can be cancelled
 * by state effects that prevent all damage of its type. Otherwise it trashes random cards from the
 * grip, or ends the game if too few cards remain.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    public class TagsEffect : RulesEffect
    {
        public TagsEffect( int amount)
        {
            ExpectedAmount = amount;
            ActualAmount = amount;
        }

        public override void OnActivate()
        {
            // Fully prevented tags add nothing and fire no trigger.
            if (ActualAmount > 0)
            {
                mGameSession.PlayerLog.TagsGained( ActualAmount, this );
                // The trigger fires before Tags is increased, so PreviousTagCount holds the count
                // before the gain.
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnTagsGained,
                    EffectSource = this,
                    PreviousTagCount = mGameSession.GameState.Tags,
                } );
                mGameSession.GameState.Tags += ActualAmount;
            }

            // Recorded even when ActualAmount was cut to zero, so a fully prevented tag still
            // leaves a record.
            if (ExpectedAmount > 0)
            {
                mGameSession.GameState.TurnHistory.AddTagRecord( ExpectedAmount, ActualAmount );
            }
        }

        public int ExpectedAmount;
        public int ActualAmount;
    }

    public class DamageEffect : RulesEffect
    {
        public PlayerSide ResponsiblePlayer { get; private set; } // The player responsible for dealing the damage

        public DamageEffect( int amount, DamageType type ): this( amount, type, true )
        {
        }

        public DamageEffect(int amount, DamageType type, bool isPreventable)
        {
            mType = type;
            ExpectedAmount = amount;
            ActualAmount = amount;
            mIsPreventable = isPreventable;
            if ( isPreventable )
            {
                Text = $"Deal {amount} {type} damage.";
            }
            else
            {
                Text = $"Deal {amount} {type} damage. This damage cannot be prevented.";
            }
        }

        public DamageEffect WithRunnerResponsible()
        {
            mResponsiblePlayerOverride = PlayerSide.Runner;
            return this;
        }

        protected override void OnInitialize()
        {
            // Resolved once at initialization: the Runner if WithRunnerResponsible was called,
            // otherwise the instigator.
            ResponsiblePlayer = (mResponsiblePlayerOverride != PlayerSide.None) ? mResponsiblePlayerOverride : Instigator;
        }

        public override void OnActivate()
        {
            // Unpreventable damage skips the state-effect check entirely.
            if (mIsPreventable)
            {
                // Prevention effects come first
                var stateEffects = mGameSession.GameState.GetStateEffects();
                foreach ( var se in stateEffects )
                {
                    if ( se.PreventAllDamage( mType ) )
                    {
                        // A fully prevented hit is still recorded, with an actual amount of 0 and
                        // no trashed cards, and nothing is logged or triggered.
                        mGameSession.GameState.TurnHistory.AddDamageRecord( mType, ExpectedAmount, 0, this, new List<CardInstance>() );
                        return;
                    }
                }
            }

            // Not prevented, deal damage

            mGameSession.PlayerLog.Damage( ActualAmount, mType, this );
            List<CardInstance> trashedCards = new List<CardInstance>();
            // grip, or in play for distortion and other interrupts...
            var gripCards = mGameSession.GameState.GetGripForRevealOrTrash( );
            // Example: 3 damage with 2 cards in the grip ends the game; 2 damage with 2 cards
            // trashes both and play continues.
            if ( ActualAmount > gripCards.Count )
            {
                // this timing can't be overridden or interrupted, we need to STOP THE GAME NOW
                mGameSession.TimingEngine.EndGame( PlayerSide.Corporation, MatchEndReason.CorpWinViaFlatline );
                return;
            }
            for ( int i = 0; i < ActualAmount; ++i )
            {
                // Next's upper bound is exclusive and each pick is removed from the list, so no
                // card is chosen twice.
                var cardIndex = mGameSession.GameState.RNG.Next( 0, gripCards.Count );
                trashedCards.Add(gripCards[cardIndex]);
                gripCards.RemoveAt(cardIndex);
            }

            mGameSession.PlayerLog.TrashCardsForDamage( trashedCards, mType );

            mGameSession.RulesInterface.TrashCardsDirect( trashedCards, this, TrashReason.Damage );
            // Only core damage adds to the running core damage total.
            if (mType == DamageType.Core && ActualAmount > 0)
            {
                mGameSession.GameState.CoreDamage += ActualAmount;
            }
            if (ActualAmount > 0)
            {
                mGameSession.TimingEngine.FireTrigger( new TriggerParameters()
                {
                    TriggerType = EventTrigger.OnDamage,
                    DamageType = mType,
                    DamageAmount = ActualAmount,
                } );
            }
            // The record is added even when ActualAmount is 0.
            mGameSession.GameState.TurnHistory.AddDamageRecord( mType, ExpectedAmount, ActualAmount, this, trashedCards );
        }

        public override bool WillChangeGameState()
        {
            if ( mIsPreventable )
            {
                // Prevention effects come first
                var stateEffects = mGameSession.GameState.GetStateEffects();
                foreach (var se in stateEffects)
                {
                    if (se.PreventAllDamage( mType ))
                    {
                        return false;
                    }
                }
            }

            // Uses the expected amount, so damage whose actual amount was lowered to 0 by an
            // interrupt still counts as a change.
            if ( ExpectedAmount <= 0 ) return false;

            return true;
        }

        public int ExpectedAmount;
        public int ActualAmount;

        public DamageType mType;
        /// <summary>
        /// PreventDamageEffect only targets damage effects with this flag set.
        /// </summary>
        public bool mIsPreventable = true;

        private PlayerSide mResponsiblePlayerOverride;
    }
}
