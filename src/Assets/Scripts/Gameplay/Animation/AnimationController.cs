/*
 * Plays queued card animations one at a time, driven by ManualUpdate each frame. The move, flip
 * and present methods only enqueue AnimationSequence objects. ManualUpdate advances the front
 * sequence, calls its OnFinished once it reports completion and removes it, so the next one starts
 * on the following call. IsPlaying reports whether anything is still queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using UnityEngine;

public class AnimationController
{
    private Camera mLayoutCamera;
    private List<AnimationSequence> mQueue = new List<AnimationSequence>();

    public void Inject(Camera layoutCamera)
    {
        mLayoutCamera = layoutCamera;
    }

    public void MoveCardsToDisplayState(
        DisplayState displayState, CardObjectCache cardObjectCache, ClientGameState gameState)
    {
        var cardPositions = displayState.CardPositions;
        var seq = new CardMovementSequence();

        bool anyEntries = false;

        // Every card id in the display state must have a cached object, since the result is used
        // without a null check.
        foreach (var cardId in cardPositions.Keys) {
            var cardObject = cardObjectCache.GetCardObjectOrNull(cardId);
            var nextPosition = cardPositions[cardId].Position;
            
            // Apply the scale to the card immediately.
            cardObject.transform.localScale = cardPositions[cardId].Scale * Vector3.one;
            cardObject.gameObject.SetActive(true);

            // All moved cards share one sequence, so they animate together as a single queued
            // step.
            var entry = new CardMovementSequenceEntry {
                Card = cardObject, Start = cardObject.GetBottomLeftPosition(), End = nextPosition, T = 0
            };

            // If we're already in this situation do not animate.
            if (entry.End != entry.Start) {
                seq.AddEntry(entry);
                anyEntries = true;
            }
        }

        // If every card is already in place nothing is queued, so no empty step holds up the
        // queue.
        if (anyEntries)
            mQueue.Add(seq);
    }
    
    public void MoveCardsToDisplayState_Immediate(
        DisplayState displayState, CardObjectCache cardObjectCache, ClientGameState gameState)
    {
        var cardPositions = displayState.CardPositions;
      
        foreach (var cardId in cardPositions.Keys) {
            var cardObject = cardObjectCache.GetCardObjectOrNull(cardId);
            var nextPosition = cardPositions[cardId].Position;
            
            // Apply the scale to the card immediately.
            cardObject.transform.localScale = cardPositions[cardId].Scale * Vector3.one;
            cardObject.gameObject.SetActive(true);

            // No animation here: only HomePosition is set, and nothing is added to the queue.
            cardObject.HomePosition = nextPosition;
        }
    }

    public void PlayCardFlip(CardObject card, CardState startState, CardState endState) {
        mQueue.Add(new FlipCardSequence(card, startState, endState));
    }

    public void PlayPresentCard(HandCardObject card, Action<HandCardObject> onFinished) {
        float presentScale = 1.5f;
        Vector3 presentPos = new Vector3(10, 2, -3.5f);
        mQueue.Add(new PresentCard(card, presentScale, presentPos, onFinished));
    }

    public void ManualUpdate(float deltaTime)
    {
        // This is a queue system so there can only be one at a time, so this locks the game.
        if (!mQueue.Any())
            return;

        var animation = mQueue.First();
        animation.Update(deltaTime);
        if (animation.HasCompleted()) {
            // Called through the interface, OnFinished runs the class's own method where one
            // exists and the empty default otherwise; it fires on the same call that completes the
            // sequence.
            animation.OnFinished();
            mQueue.RemoveAt(0);
        }
    }

    internal bool IsPlaying() {
        return mQueue.Any();
    }
}
