/*
 * Animates one card between two states over 0.3 seconds by handing an eased progress value to the
 * card on each update.
 */
using UnityEngine;

public class FlipCardSequence : AnimationSequence
{
    private const float InterpolationTime = 0.3f;

    private CardState mStartState;
    private CardState mEndState;
    private float mElapsed;
    private CardObject mCard;
    private bool mDone;

    public FlipCardSequence(CardObject card, CardState startState, CardState endState) {
        mCard = card;
        mStartState = startState;
        mEndState = endState;
    }

    public bool HasCompleted() {
        return mDone;
    }

    public void Update(float dt) {
        mElapsed += dt;
        float t = mElapsed / InterpolationTime;
        t = Interpolation.EaseOutCubic(t);
        // Progress is clamped at 1 and the sequence marks itself done, so the last call draws the
        // end state.
        if (t >= 1) {
            t = 1;
            mDone = true;
        }
        mCard.AnimateCardStateFlip(mStartState, mEndState, t);
    }
}
