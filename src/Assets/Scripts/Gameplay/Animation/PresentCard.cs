/*
 * Moves, scales and turns a hand card to a fixed presenting pose, holds it there, then passes the
 * card to a callback.
 */
using System;
using UnityEngine;

public class PresentCard : AnimationSequence
{
    private const float InterpolationTime = 0.35f;
    private const float PresentTime = 0.35f; 

    private HandCardObject mCard;
    private float mElapsed;
    private readonly float mPresentScale;
    private readonly Vector3 mPresentPos;
    private readonly Action<HandCardObject> mOnFinished;
    private bool mDone;
    private Vector3 mStartPos;
    private float mStartScale;

    public PresentCard(HandCardObject card, float presentScale, Vector3 presentPos, Action<HandCardObject> onFinished) {
        mCard = card;
        mPresentScale = presentScale;
        mPresentPos = presentPos;
        mOnFinished = onFinished;
        // The start pose is captured when the sequence is built, not when it starts playing, and
        // only the x scale is read, so uniform scale is assumed.
        mStartPos = card.transform.position;
        mStartScale = card.transform.localScale.x;
    }

    public void Update(float dt) {
        mElapsed += dt;
        float t = mElapsed / (PresentTime);
        t = Interpolation.EaseOutCubic(t);
        if (t >= 1) {
            // Done interpolating.
            t = 1;
        }
        
        // After the card has been presented, break free for a while.
        if (mElapsed > PresentTime + PresentTime) { 
            mDone = true;
        }

        mCard.transform.position = Vector3.Lerp(mStartPos, mPresentPos, t);
        mCard.transform.localScale = Vector3.one * Mathf.Lerp(mStartScale, mPresentScale, t);
        // The Y rotation turns from 180 degrees at t 0 to 0 at t 1, with a fixed 10 degree tilt.
        mCard.transform.rotation = Quaternion.Euler(-10, 180 - t * 180, 0);
    }

    public bool HasCompleted() {
        return mDone;
    }

    public void OnFinished() {
        mOnFinished(mCard);
    }
}
