/*
 * Displays one deck as a stack of three card meshes. The cards slide toward hover positions while
 * the pointer is over the widget, and clicks are reported through the Clicked callback. Start
 * captures the rest and hover local positions once, so moving the marker transforms later has no
 * effect. Update then eases all three cards between those captured positions every frame. SetDeck
 * chooses the art: the identity goes on the middle card, and one highest-ranked card per side goes
 * on each of the other two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeckWidget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [SerializeField]
    private Transform mId;
    [SerializeField]
    private Transform mLeftCard;
    [SerializeField]
    private Transform mRightCard;

    [SerializeField]
    private Transform mIdHoverPos;
    [SerializeField]
    private Transform mLeftCardHoverPos;
    [SerializeField]
    private Transform mRightCardHoverPos;

    [SerializeField]
    private Transform mInvalidDeckBadge;

    [SerializeField]
    private TextMeshPro mDeckName;

    public Action<DeckWidget> Clicked;

    private Vector3 mIdInitialPos;
    private Vector3 mLeftInitialPos;
    private Vector3 mRightInitialPos;

    private Vector3 mIdHoverPosVec;
    private Vector3 mLeftHoverPosVec;
    private Vector3 mRightHoverPosVec;

    private bool mHovered = false;
    /// <summary>
    /// Hover progress, clamped to the range 0 to 1 and eased before use; it is the shared blend
    /// factor for all three cards.
    /// </summary>
    private float mT = 0;

    private Deck mDeck;

    // Start is called before the first frame update
    void Start()
    {
        mIdInitialPos = mId.localPosition;
        mLeftInitialPos = mLeftCard.localPosition;
        mRightInitialPos = mRightCard.localPosition;
        mIdHoverPosVec = mIdHoverPos.localPosition;
        mLeftHoverPosVec = mLeftCardHoverPos.localPosition;
        mRightHoverPosVec = mRightCardHoverPos.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Transition between hover states
        if (mHovered)
        {
            // Progress changes by four units per second, so a full transition takes a quarter of a
            // second; at 60 fps that is about 0.067 per frame, or 15 frames.
            mT += Time.deltaTime * 4;
        }
        else
        {
            mT -= Time.deltaTime * 4;
        }
        mT = Mathf.Clamp01(mT);
        float t = Interpolation.EaseOutCubic(mT);

        mId.localPosition = Vector3.Lerp(mIdInitialPos, mIdHoverPosVec, t);
        mLeftCard.localPosition = Vector3.Lerp(mLeftInitialPos, mLeftHoverPosVec, t);
        mRightCard.localPosition = Vector3.Lerp(mRightInitialPos, mRightHoverPosVec, t);
    }

    public void SetIsSelected(bool selected)
    {
        // Handle bg colour
        mId.Find("Selected").gameObject.SetActive(selected);
    }

    public void SetDeck(Deck deck, ImageCache imageCache)
    {
        mDeck = deck;
        mDeckName.text = deck.Name;

        // The invalid-deck badge is visible exactly when the deck is not supported.
        mInvalidDeckBadge.gameObject.SetActive(!deck.IsSupported);

        List<CardInfo> cards = deck.NonIdCards.ToList();
        // The identity is appended so that it takes part in side detection and in the copy-count
        // table used for ranking.
        cards.Add(deck.Identity);

        // Get materials
        Material artMat = mId.Find("Art").GetComponentsInChildren<MeshRenderer>().Single().material;
        // Single throws unless each card holds exactly one MeshRenderer. Renderer.material returns
        // a per-renderer material instance, so texturing it does not alter other widgets sharing
        // the same material.
        Material leftMat = mLeftCard.GetComponentsInChildren<MeshRenderer>().Single().material;
        Material rightMat = mRightCard.GetComponentsInChildren<MeshRenderer>().Single().material;

        // Get interesting cards
        CardInfo idCard = null;
        CardInfo factionCard = null;
        CardInfo otherCard = null;

        // Get card count table
        Dictionary<CardInfo, int> cardCounts = cards.Distinct().ToDictionary(c => c, c => cards.Count(d => c == d));

        // Get deck Side and assert all cards have that side
        PlayerSide side = cards.First().Side;
        Asserts.True(cards.All(c => c.Side == side));

        // Get faction card
        idCard = cards.SingleOrDefault(c => c.Type == CardType.Identity);
        // Without an identity card, the faction falls back to the side's neutral faction. It is
        // used only as the last tie-breaker.
        Faction faction = idCard?.Faction ?? (side == PlayerSide.Runner ? Faction.NeutralRunner : Faction.NeutralCorp);

        // Find interesting side specific cards
        if (side == PlayerSide.Corporation)
        {
            // OrderByDescending on a bool puts true first. The ranking is ICE, then most copies,
            // then matching faction, so an ICE with three copies beats one with two. If the deck
            // has no ICE, the ordering still yields a non-ICE card rather than null.
            factionCard = cards.OrderByDescending(c => c.Type == CardType.ICE)
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == faction)
                .FirstOrDefault();
            otherCard = cards.OrderByDescending(c => c.Type == CardType.Agenda)
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == faction)
                .FirstOrDefault();
        }
        if (side == PlayerSide.Runner)
        {
            // Runner decks rank Hardware first, preferring Consoles, then copy count, then
            // faction. The right card ranks Programs the same way, preferring Icebreakers.
            factionCard = cards.OrderByDescending(c => c.Type == CardType.Hardware)
                .ThenByDescending(c => c.SubTypes.Contains(Subtype.Console))
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == faction)
                .FirstOrDefault();
            otherCard = cards.OrderByDescending(c => c.Type == CardType.Program)
                .ThenByDescending(c => c.SubTypes.Contains(Subtype.Icebreaker))
                .ThenByDescending(c => cardCounts[c])
                .ThenByDescending(c => c.Faction == faction)
                .FirstOrDefault();
        }

        // Get images for cards
        Texture2D artTex = idCard != null ? imageCache.GetCardImageOrNull(idCard) : imageCache.GetCardBackForSide(side);
        // The side's card back is used only when no card was picked.
        Texture2D leftTex = factionCard != null ? imageCache.GetCardImageOrNull(factionCard) : imageCache.GetCardBackForSide(side);
        Texture2D rightTex = otherCard != null ? imageCache.GetCardImageOrNull(otherCard) : imageCache.GetCardBackForSide(side);

        // Assign to cards
        artMat.mainTexture = artTex;
        leftMat.mainTexture = leftTex;
        rightMat.mainTexture = rightTex;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mHovered = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Listeners are optional, so a click with none attached does nothing.
        Clicked?.Invoke(this);
    }

    public Deck GetDeck()
    {
        return mDeck;
    }
}
