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
        for (int i = mMovingCards.Count - 1; i >= 0; i--)
        {
            var card = mMovingCards[i];
            card.T += dt / InterpolationTime;
            if (card.T >= 1 || (card.End - card.Start).magnitude < 0.001f) {
                card.T = 1;
                mMovingCards.Remove(card);
            }

            var ease = Interpolation.EaseOutQuintic(card.T);
            var newPos = card.Start + ease * (card.End - card.Start);
            card.Card.HomePosition = newPos;
        }
    }

    public bool HasCompleted() 
    {
        return !mMovingCards.Any();
    }
}
