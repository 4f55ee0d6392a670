/*
 * Interrupt effects that change or cancel an effect already waiting to resolve in the timing
 * engine. Each looks up the imminent effect of the kind it targets, then lowers its amount, raises
 * it, trims its target list or removes it. The targeted effects shown here read these fields when
 * they activate, so the change applies when they resolve.
 */
using System.Linq;
using System.Collections.Generic;
using System;

namespace Netrunner.Engine
{
    /** Effect interrupts that modify imminent effects **/

    public class PreventTagsEffect : RulesEffect
    {
        private int mAmount;

        public PreventTagsEffect( int amount )
        {
            mAmount = amount;
        }

        public override void OnActivate()
        {
            var preventableAmount = mAmount;

            var tagEffect = mGameSession.TimingEngine.FindImminentEffect<TagsEffect>();
            // Prevents up to the amount: 3 incoming tags with an amount of 2 leaves 1. TagsEffect
            // still records the original expected amount.
            var tagAmount = Math.Min( tagEffect.ActualAmount, preventableAmount );
            preventableAmount -= tagAmount;
            tagEffect.ActualAmount = tagEffect.ActualAmount - tagAmount;
        }
    }

    public class ModifyDrawAmountEffect : RulesEffect
    {
        private int mModification;

        public ModifyDrawAmountEffect( int modification )
        {
            mModification = modification;
        }

        public override void OnActivate()
        {
            Asserts.True( mModification > 0, "Negative card draw requires some extra work (min check, removing whole effect, etc...)" );
            var drawEffect = mGameSession.TimingEngine.FindImminentEffect<DrawCardsEffect>();
            // The per-turn draw limit in DrawCardsEffect is applied afterwards, so the raised
            // amount can still be cut back.
            drawEffect.mDrawAmount += mModification;
        }
    }

    public class PreventEtrEffect : RulesEffect
    {
        public override void OnActivate()
        {
            var etrEffect = mGameSession.TimingEngine.FindImminentEffect<EndTheRunEffect>();
            // Removing the imminent end-the-run effect cancels it outright, and the prevention is
            // recorded in the turn history.
            mGameSession.TimingEngine.RemoveImminentEffect( etrEffect );
            mGameSession.GameState.TurnHistory.AddRunEndPreventedRecord( this );
        }
    }

    public class PreventAllBadPublicityEffect : RulesEffect
    {
        public override void OnActivate()
        {
            var bpEffect = mGameSession.TimingEngine.FindImminentEffect<BadPublicityEffect>();
            // The whole bad publicity effect is removed rather than reduced to zero.
            mGameSession.TimingEngine.RemoveImminentEffect( bpEffect );
        }
    }

    public class PreventDamageEffect : RulesEffect
    {
        private DamageType[] mPreventableTypes;
        /// <summary>
        /// -1 means prevent all damage of the matching types.
        /// </summary>
        private int mAmount = -1;

        public PreventDamageEffect(int amount, params DamageType[] preventableTypes)
        {
            mAmount = amount;
            mPreventableTypes = preventableTypes;
        }

        public PreventDamageEffect(params DamageType[] preventableTypes)
        {
            mAmount = -1;
            mPreventableTypes = preventableTypes;
        }

        public override void OnActivate()
        {
            var preventableAmount = mAmount;

            // Only the first imminent damage effect that is preventable and of one of the listed
            // types is affected.
            var damageEffect = mGameSession.TimingEngine.GetImminentEffects().FirstOrDefault( e => { var de = e as DamageEffect; return de != null && mPreventableTypes.Contains( de.mType ) && de.mIsPreventable; } ) as DamageEffect;
            var damageAmount = Math.Min( damageEffect.ActualAmount, preventableAmount );
            // With -1, the Math.Min above yields -1, so the full amount is taken instead.
            // Otherwise, preventing 2 of 3 damage leaves 1.
            if ( mAmount == -1 )
            {
                damageAmount = damageEffect.ActualAmount;
            }
            preventableAmount -= damageAmount;
            damageEffect.ActualAmount -= damageAmount;
        }
    }

    public class PreventTrashEffect : RulesEffect
    {
        private List<CardInstance> mCardsToPreventFromBeingTrashed;

        public PreventTrashEffect(List<CardInstance> cardsToPreventFromBeingTrashed)
        {
            mCardsToPreventFromBeingTrashed = cardsToPreventFromBeingTrashed;
        }

        public override void OnActivate()
        {
            var trashEffect = mGameSession.TimingEngine.GetImminentEffects().FirstOrDefault(e => e is TrashEffect) as TrashEffect;
            foreach (var cardToPreventBeingTrashed in mCardsToPreventFromBeingTrashed)
            {
                // Removes every occurrence of each listed card from the pending trash targets.
                trashEffect.mTargets.RemoveAll(ci => ci == cardToPreventBeingTrashed);
            }
        }
    }

    public class PreventRandomExposeEffect : RulesEffect
    {
        public override void OnActivate()
        {
            var exposeEffect = mGameSession.TimingEngine.GetImminentEffects().FirstOrDefault( e => e is ExposeEffect ) as ExposeEffect;

            if ( exposeEffect.mTargets.Any() )
            {
                // Drops the first target, which ExposeEffect then never sees.
                exposeEffect.mTargets.RemoveAt( 0 );
            }
        }
    }

    public class ReduceTraceStrengthTo0Effect : RulesEffect
    {
        public override void OnActivate()
        {
            // Acts only when the instruction being interrupted is a trace; anything else is left
            // alone.
            var traceEffect = mGameSession.TimingEngine.GetImminentInstructionForInterruption() as TraceEffect;
            if (traceEffect != null)
            {
                traceEffect.InitialTraceStrength = 0;
            }
        }
    }
}
