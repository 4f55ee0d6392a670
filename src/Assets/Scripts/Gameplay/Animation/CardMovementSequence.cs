/*
 * Moves cards toward target positions by advancing each entry's T from 0 to 1 over 0.25 seconds
 * and writing the eased point into the card's HomePosition. The sequence counts as complete once
 * every entry has finished.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CardMovementSequenceEntry
{
    public CardObject Card;
    public Vector3 Start; 
    public Vector3 End;
    public float T;
}

public class CardMovementSequence : AnimationSequence
{
    // All cards interpolate this fast.
    private const float InterpolationTime = 0.25f; 
    
    List<CardMovementSequenceEntry> mMovingCards = new List<CardMovementSequenceEntry>();

    public void AddEntry(CardMovementSequenceEntry entry)
    {
        mMovingCards.Add(entry);
    }

    public void Update(float dt)
    {
        // Iterating backwards lets the current entry be removed without skipping entries not yet
        // visited.
        for (int i = mMovingCards.Count - 1; i >= 0; i--)
        {
            var entry = mMovingCards[i];
            entry.T += dt / InterpolationTime;
            // Example: with dt 0.05, T rises by 0.2 each frame, so the move ends on the fifth.
            // Near-zero moves end at once, and the final position is still written with T set to
            // 1.
            if (entry.T >= 1 || (entry.End - entry.Start).magnitude < 0.001f) {
                entry.T = 1;
                mMovingCards.Remove(entry);
            }

            var ease = Interpolation.EaseOutQuintic(entry.T);
            var newPos = entry.Start + ease * (entry.End - entry.Start);
            entry.Card.HomePosition = newPos;
        }
    }

    public bool HasCompleted() 
    {
        return !mMovingCards.Any();
    }
}
