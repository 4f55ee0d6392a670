/*
 * Lays out a list of card objects along a fan of thirteen fixed slots, scrolled by a scrollbar. A
 * caller hands over the list with SetCards, then Show sizes and places the browser, refreshes each
 * card and lays the cards out once. ManualUpdate recomputes every card's transform from the
 * scrollbar value, so the caller must call it again after scrolling. Hide deactivates the browser
 * and drops its reference to the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardBrowser : MonoBehaviour
{
    [SerializeField] private Scrollbar mScrollbar;
    [SerializeField] private Button mCloseButton;
    private List<CardObject> mCards = new();
    private float mPlayAreaWidth;
    private float mPlayAreaHeight;
    private RectTransform mRectTransform;
    /// <summary>
    /// Slots 0–2 and 10–12 stack at the edges; slots 3–9 form the visible arc. Each slot pairs with
    /// the entry at the same index in mRotations.
    /// </summary>
    private List<Vector3> mPositions = new()
    {
        new Vector3(0.36f, 0.0f, -0.5f),
        new Vector3(0.35f, 0.0f, -0.6f),
        new Vector3(0.34f, 0.0f, -0.7f),
        new Vector3(0.33f, 0.0f, -1.4f),
        new Vector3(0.22f, 0.04f, -1.3f),
        new Vector3(0.11f, 0.053f, -1.2f),
        new Vector3(0.0f, 0.06f, -1.1f),
        new Vector3(-0.11f, 0.053f, -1.0f),
        new Vector3(-0.22f, 0.04f, -0.9f),
        new Vector3(-0.33f, 0.0f, -0.8f),
        new Vector3(-0.34f, 0.0f, -0.7f),
        new Vector3(-0.35f, 0.0f, -0.6f),
        new Vector3(-0.36f, 0.0f, -0.5f),
    };
    private List<float> mRotations = new()
    {
        -30.0f, -30.0f, -30.0f, -21.0f, -14.0f, -7.0f, 0.0f, 7.0f, 14.0f, 21.0f, 30.0f, 30.0f, 30.0f,
    };


    /// <summary>
    /// Includes cards that ManualUpdate has deactivated for falling outside the slots.
    /// </summary>
    public IReadOnlyList<CardObject> GetCardsShown()
    {
        return mCards;
    }

    public event System.Action CloseButtonClicked;

    private void Awake()
    {
        mRectTransform = this.transform as RectTransform;
    }

    private void Start()
    {
        mCloseButton.onClick.AddListener(() => { CloseButtonClicked?.Invoke(); });
    }

    private void OnDestroy()
    {
        mCloseButton.onClick.RemoveAllListeners();
    }

    public void ManualUpdate()
    {
        // With 10 cards and the scrollbar at 1, x is 0, so cards map to slots 3–12. With the
        // scrollbar at 0, x is 3 and they map to slots 0–9.
        var index = mCards.Count - 7;
        var x = (1.0f - mScrollbar.value) * index;
        // The 0.01 keeps a value such as 2.9999 from truncating to 2, so fraction can be very
        // slightly negative.
        var baseIndex = (int)(x + 0.01f);
        var fraction = x - baseIndex;
        for (int i = 0; i < mCards.Count; i++)
        {
            int cardPosIndex = i - baseIndex + 3;
            if (mCards.Count < 7)
            {
                // Centres a short hand with no scrolling. For 4 cards, the start slot is 6 − 2 =
                // 4, so they fill slots 4–7.
                cardPosIndex = 6 - mCards.Count / 2;
                cardPosIndex += i;
                fraction = 0;
            }
            mScrollbar.gameObject.SetActive(mCards.Count > 7);
            var reverseIndex = mCards.Count - 1 - i;
            // Cards are placed in reverse, so the list's last card takes the lowest slot.
            var card = mCards[reverseIndex];

            if (cardPosIndex >= 0 && cardPosIndex < mPositions.Count)
            {
                var pos = mPositions[cardPosIndex];
                var rot = mRotations[cardPosIndex];
                if (cardPosIndex > 0)
                {
                    // Moves the card part way toward the previous slot. Depth is not blended but
                    // snaps at the halfway point, so overlap order flips there.
                    pos += (mPositions[cardPosIndex - 1] - pos) * fraction;
                    pos.z = mPositions[cardPosIndex - (fraction > 0.5f ? 1 : 0)].z;
                    rot += (mRotations[cardPosIndex - 1] - rot) * fraction;
                }
                // Both x and y are scaled by the play-area width, and z stays unscaled. The
                // browser's world x and y are then added as an offset.
                card.transform.localPosition = new Vector3(pos.x * mPlayAreaWidth, pos.y * mPlayAreaWidth, pos.z) +
                                               new Vector3(this.transform.position.x, this.transform.position.y, 0);
                card.transform.localRotation = Quaternion.Euler(Vector3.forward * rot);
                card.transform.localScale = Vector3.one * mPlayAreaWidth * 0.15f;
                card.gameObject.SetActive(true);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
    }

    public void Show(Vector3 position, Vector2 size)
    {
        this.gameObject.SetActive(true);
        mPlayAreaWidth = size.x;
        mPlayAreaHeight = size.y;
        foreach (var card in mCards)
        {
            card.gameObject.SetActive(true);
            card.Refresh(card.CardInstance);
        }
        this.gameObject.SetActive(true);

        mRectTransform.position = position;
        mRectTransform.SetWidth(size.x);
        mRectTransform.SetHeight(size.y);
        // A value of 1 gives x = 0, the starting end of the scroll range.
        mScrollbar.value = 1f;
        ManualUpdate();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        // Replaces the list rather than clearing it, so the list passed to SetCards is left
        // untouched.
        mCards = new List<CardObject>();
    }

    public void SetCards(List<CardObject> cards)
    {
        mCards = cards;
    }
}
