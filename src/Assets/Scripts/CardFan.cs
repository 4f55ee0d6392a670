/*
 * Lays out one player's hand as a fan of cards arcing around a circle in front of a camera, either
 * for the local player or, turned by 180 degrees, for the opponent. Callers push hand state
 * through SetCards and the selection and interactable setters, and must call ManualUpdate every
 * frame. ManualUpdate keeps one collider per card in a list parallel to the card list, raycasts
 * the mouse against those colliders for hover and drag, then computes each card's home and zoomed
 * pose before running the card's own update. An animated draw goes through ReserveSlot, SpawnCard
 * and FillReservedSlot, so the fan makes room before the card joins it.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using UnityEngine;

public class CardFan : MonoBehaviour
{
    public PlayerSide Side;
    /// <summary>
    /// When true, hover and drag are skipped and the fan is mirrored to the other edge of the view.
    /// </summary>
    public bool IsOpponent;

    [Header("Arrangement")]
    public float Radius;
    public float FanAngle;
    /// <summary>
    /// Minimum number of slots the fan is spread over, so a small hand stays centred with narrow
    /// spacing instead of spanning the whole FanAngle.
    /// </summary>
    public int FillToMinCardCount;
    public float BaseCardHeightRelativeToScreen;
    public float BaseCardPercentage;
    public float BaseCameraDistance;
    public float XOffset;

    [Header("Animation")]
    public float InterpolationTime;
    public float AnimateAngleInterpolationTime;

    [Header("References")]
    public Camera RaycastCamera;
    public GameObject ColliderPrefab;
    public HandCardObject CardPrefab;

    [Header("Hover")]
    public float HoverScreenPercent;
    public float HoverCameraDistance;
    public HandCardObject DraggedCard { get; private set; }

    public HandCardObject HoveredCard { get; private set; }
    /// <summary>
    /// Seconds since the target angles last changed; SetCards and ReserveSlot reset it to restart
    /// the eased slide to new angles.
    /// </summary>
    private float mAnimateAngleTime;

    /// <summary>
    /// mCards and mColliders are parallel: the collider at index i belongs to the card at index i,
    /// so both must be removed at the same index.
    /// </summary>
    private List<HandCardObject> mCards = new List<HandCardObject>();
    private List<GameObject> mColliders = new List<GameObject>();
    private bool mInteractable = true;
    /// <summary>
    /// Slots counted in the layout that have no card yet, so the other cards move aside before a
    /// spawned card arrives.
    /// </summary>
    private int mNumReservedSlots;

    public void SetCards(List<ClientCardInstance> handCards, ImageCache imageCache)
    {
        // Remove cards.
        foreach (HandCardObject obj in mCards.Where(hco => !handCards.Any(cci => cci.InstanceId == hco.CardInstance.InstanceId)).ToList())
        {
            RemoveCard(obj);
        }
        mAnimateAngleTime = 0;
        foreach (ClientCardInstance cci in handCards)
        {
            // SingleOrDefault throws if two fan cards share an instance id, so mCards must hold
            // each id once; an existing card keeps its list position and new cards are appended at
            // the end.
            HandCardObject hco = mCards.SingleOrDefault(existing => existing.CardInstance.InstanceId == cci.InstanceId);
            if (hco == null)
            {
                hco = Instantiate(CardPrefab);
                hco.transform.parent = transform;
                mCards.Add(hco);
            }

            hco.CardInstance = cci;
            // The current angle becomes the start of the eased slide, so the card moves from where
            // it is now to its new slot.
            hco.StartingCircleAngle = hco.CircleAngle;
            UpdateImagesForCard(hco, imageCache);
        }
    }

    public void SetInteractable(bool interactable)
    {
        mInteractable = interactable;
    }

    private void UpdateImagesForCard(HandCardObject card, ImageCache imageCache)
    {
        Texture2D cardBack = imageCache.GetCardBackForSide(Side);
        Texture2D cardTexture = imageCache.GetCardImage(card.CardInstance.Info);

        Material frontMat = card.transform.Find("Art").GetComponentsInChildren<MeshRenderer>().Single().material;
        Material backMat = card.transform.Find("BackArt").GetComponentsInChildren<MeshRenderer>().Single().material;

        // The override checked is the other side's, because it decides whether the opponent may
        // see this hand's card faces.
        var visibilityOverride = Side == PlayerSide.Corporation ? card.CardInstance.RunnerVisibilityOverride : card.CardInstance.CorpVisibilityOverride;

        // In an opponent's hand the front face shows the card back, unless the override reveals
        // it.
        if (IsOpponent && !visibilityOverride)
        {
            frontMat.mainTexture = cardBack;
        }
        else
        {
            frontMat.mainTexture = cardTexture;
        }
        backMat.mainTexture = cardBack;
    }

    /// <summary>
    /// Builds a card with its images but leaves it out of mCards and gets no collider;
    /// FillReservedSlot adds it to the fan later.
    /// </summary>
    public HandCardObject SpawnCard(ClientCardInstance cci, ImageCache imageCache)
    {
        HandCardObject card = Instantiate(CardPrefab);
        card.transform.parent = transform;
        card.CardInstance = cci;
        UpdateImagesForCard(card, imageCache);
        return card;
    }

    public void SetSelectedIds(List<int> ids)
    {
        foreach (HandCardObject hco in mCards)
        {
            int id = hco.CardInstance.InstanceId;
            bool selected = ids.Contains(id);
            hco.SetIsSelected(selected);
        }
    }

    public void RemoveCard(HandCardObject cardToRemove)
    {
        int index = mCards.IndexOf(cardToRemove);
        // Read before RemoveAt, while the index still points at the matching collider.
        GameObject colliderToDestroy = mColliders[index];
        mCards.RemoveAt(index);
        mColliders.RemoveAt(index);
        Destroy(cardToRemove.gameObject);
        Destroy(colliderToDestroy);
    }

    public void Borrow(HandCardObject cardToBorrow)
    {
        cardToBorrow.StartBorrow();
    }

    public void Return(HandCardObject cardToReturn)
    {
        cardToReturn.StartTileCrossfadeAndReturn();
    }

    internal void SetInteractableCards(List<ClientCardInstance> interactable, bool targets)
    {
        foreach (HandCardObject card in mCards)
        {
            // A null list disables every card. When targets is true, matching cards get only the
            // target highlight and cannot be dragged; otherwise they get the action highlight and
            // can be dragged.
            if (interactable != null && interactable.Any(cci => card.CardInstance.InstanceId == cci.InstanceId))
            {
                card.Draggable = !targets;
                card.EnableActionHighlight(!targets);
                card.EnableTargetHighlight(targets);
            }
            else
            {
                card.Draggable = false;
                card.EnableActionHighlight(false);
                card.EnableTargetHighlight(false);
            }
        }
    }

    public void ManualUpdate(float deltaTime)
    {
        // Check collider amount.
        while (mColliders.Count < mCards.Count)
        {
            GameObject collider = Instantiate(ColliderPrefab);
            collider.transform.parent = transform;
            mColliders.Add(collider);
        }
        while (mColliders.Count > mCards.Count)
        {
            Destroy(mColliders.Last());
            mColliders.RemoveAt(mColliders.Count - 1);
        }

        // Cleared every frame, so an opponent fan or a non-interactable fan never reports a
        // hovered card.
        HoveredCard = null;

        // Check mouse hover.
        if (!IsOpponent)
        {
            // Hover
            if (mInteractable)
            {
                GameObject go = null;
                RaycastHit[] hits = Physics.RaycastAll(RaycastCamera.ScreenPointToRay(Input.mousePosition));
                float min = float.MaxValue;
                foreach (RaycastHit hit in hits)
                {
                    // The nearest hit that belongs to this fan wins, so overlapping cards resolve
                    // to the front one and hits on other objects are ignored.
                    if (hit.distance < min && mColliders.Contains(hit.collider.gameObject))
                    {
                        min = hit.distance;
                        go = hit.collider.gameObject;
                    }
                }
                if (go != null)
                {
                    // First detect what card is being hovered since dragging is only possible for what's being hovered.
                    int i = mColliders.IndexOf(go);
                    HoveredCard = mCards[i];
                }
            }

            if (mInteractable)
            {
                if (Input.GetMouseButton(0))
                {
                    // Dragging.
                    if (DraggedCard == null)
                    {
                        // A drag can only begin on the card under the cursor, and only if it is
                        // draggable; once a drag starts it continues while the button is held,
                        // even if the cursor leaves the card.
                        if (HoveredCard?.Draggable ?? false)
                        {
                            DraggedCard = HoveredCard;
                        }
                    }
                }
                else
                {
                    // Not holding, mouse must be released.
                    DraggedCard = null;
                }

                if (DraggedCard != null)
                {
                    // The dragged card follows the cursor on the plane through the origin with a
                    // back-facing normal, shifted 0.3 units along negative z.
                    Vector3 p = UnityUtilities.RayPlaneIntersection(RaycastCamera.ScreenPointToRay(Input.mousePosition), Vector3.zero, Vector3.back);
                    DraggedCard.transform.position = p - Vector3.forward * 0.3f;
                }

            }
        }

        mAnimateAngleTime += deltaTime;

        int numCardsInFan = mCards.Count + mNumReservedSlots;
        if (mCards.Count + mNumReservedSlots < FillToMinCardCount)
        {
            numCardsInFan = FillToMinCardCount;
            // When parities differ, one slot is dropped so the empty slots split evenly on both
            // sides. For example, with a minimum of 7 and 2 cards, the fan uses 6 slots and the
            // cards take slots 2 and 3, the middle two.
            if ((mCards.Count + mNumReservedSlots) % 2 != FillToMinCardCount % 2)
            {
                numCardsInFan--;
            }
        }

        // Calculate the angle properties.
        float maxAngle = FanAngle / 2;
        float angleStep = FanAngle / (numCardsInFan - 1);

        // Position colliders.
        Vector3 colliderScale = ColliderPrefab.transform.localScale;
        for (int i = 0; i < mCards.Count; i++)
        {
            int num = i;

            HandCardObject hco = mCards[num];

            if (mCards.Count + mNumReservedSlots < FillToMinCardCount)
            {
                // Leading empty slots: (7 - 3) / 2 = 2 puts three cards in slots 2 to 4 of 0 to 6.
                int numSlotsBefore = (FillToMinCardCount - (mCards.Count + mNumReservedSlots)) / 2;
                num += numSlotsBefore;
            }
            // Slot 0 sits at +FanAngle/2 and each slot steps down. With FanAngle 30 and 6 slots,
            // the step is 6 degrees, so slots 2 and 3 get 3 and -3 degrees.
            float angle = maxAngle - angleStep * num;

            if (IsOpponent)
            {
                angle += 180;
            }

            // Factor in animating from other angles.
            float angleAnimRatio = mAnimateAngleTime / AnimateAngleInterpolationTime;
            angleAnimRatio = Mathf.Clamp01(angleAnimRatio);
            angleAnimRatio = Interpolation.EaseInOutCubic(angleAnimRatio);
            // Eased blend from the saved start angle to the target; once the ratio reaches 1 the
            // card stays at the target.
            hco.CircleAngle = Mathf.Lerp(hco.StartingCircleAngle, angle, angleAnimRatio);

            float camFOV = RaycastCamera.fieldOfView;

            float halfFov = camFOV * 0.5f;

            // Camera forward is tilted by half the vertical field of view about world X, one way
            // for the player's fan and the other way for the opponent's, toward opposite edges of
            // the view.
            Vector3 centralDirection = Quaternion.AngleAxis(halfFov, Vector3.right) * RaycastCamera.transform.forward;
            Vector3 otherDirection = Quaternion.AngleAxis(-halfFov, Vector3.right) * RaycastCamera.transform.forward;
            Vector3 up = RaycastCamera.transform.up;
            // Each later slot sits 0.05 units nearer the camera along that direction, so later
            // cards are drawn over earlier ones.
            float centerOffsetFromCam = num * -0.05f;
            // An estimate of the visible height at BaseCameraDistance; the card height is
            // BaseCardHeightRelativeToScreen times this.
            float h = 2 * BaseCameraDistance * Mathf.Sin(halfFov * Mathf.Deg2Rad);
            float yScaleForCards = BaseCardHeightRelativeToScreen * h;
            float normalYLocation = BaseCardPercentage * yScaleForCards;
            float cardYSize = yScaleForCards;

            Vector3 averageCardPosition;
            if (!IsOpponent)
            {
                averageCardPosition = RaycastCamera.transform.position + centralDirection * (BaseCameraDistance + centerOffsetFromCam) + (normalYLocation - 0.5f * cardYSize) * up;
            }
            else
            {
                averageCardPosition = RaycastCamera.transform.position + otherDirection * (BaseCameraDistance + centerOffsetFromCam) + (normalYLocation - 0.5f * cardYSize) * -up;
            }
            averageCardPosition.x += XOffset;

            // For the player, angle 0 puts the card at the average position, and larger angles
            // move it left and down. With Radius 10 and 6 degrees, the offset is about (-1.05,
            // -0.05). For the opponent, 180 also maps to zero, and the arc bends the other way.
            float circleX = -Mathf.Sin(hco.CircleAngle * Mathf.Deg2Rad) * Radius;
            float circleY = Mathf.Cos(hco.CircleAngle * Mathf.Deg2Rad) * Radius;

            if (!IsOpponent)
            {
                circleY -= Radius;
            }
            else
            {
                circleY += Radius;
            }

            Vector3 cardPosition = new Vector3(averageCardPosition.x + circleX, averageCardPosition.y + circleY, averageCardPosition.z);
            // This factor scales the prefab collider so its height equals cardYSize; the card uses
            // the same factor as its HomeScale.
            float relativeScale = cardYSize / colliderScale.y;
            Quaternion cardRotation = Quaternion.Euler(RaycastCamera.transform.rotation.eulerAngles.x, 0, hco.CircleAngle);
            Transform colliderTransform = mColliders[i].transform;
            colliderTransform.position = cardPosition;
            colliderTransform.rotation = cardRotation;
            colliderTransform.localScale = colliderScale * relativeScale;
            // The home and zoomed poses are stored on the card before hco.ManualUpdate runs, so
            // the card's own update uses this frame's values.
            hco.HomePosition = cardPosition;
            hco.HomeRotation = cardRotation;
            hco.HomeScale = relativeScale;

            Vector3 bigCardForwardPosition = RaycastCamera.transform.position + centralDirection * HoverCameraDistance;
            float zoomedYSize = 2 * HoverCameraDistance * Mathf.Sin(halfFov * Mathf.Deg2Rad);
            float zoomedCardHeight = HoverScreenPercent * zoomedYSize;
            Vector3 zoomedPosition = bigCardForwardPosition + up * (zoomedCardHeight * 0.5f);
            float horizontalFov = Camera.VerticalToHorizontalFieldOfView(camFOV, RaycastCamera.aspect);

            float heightZoomRatio = HoverCameraDistance / BaseCameraDistance;
            // The home x offset from the camera is scaled by the distance ratio, so the zoomed
            // card stays in the same screen column. With the camera at x 0, home x 2, base
            // distance 10 and hover distance 5, the zoomed x is 1.
            zoomedPosition.x = (hco.HomePosition.x - RaycastCamera.transform.position.x) * (heightZoomRatio) + RaycastCamera.transform.position.x;

            hco.ZoomedScale = zoomedCardHeight / colliderScale.y;
            hco.ZoomedPosition = zoomedPosition;
            // The zoomed card takes the camera's rotation, without the fan tilt.
            hco.ZoomedRotation = RaycastCamera.transform.rotation;

            // While any card is being dragged, no card shows as hovered.
            bool hovered = mCards[i] == HoveredCard && DraggedCard == null;
            hco.Hovered = hovered;

            hco.ManualUpdate(deltaTime);

            bool visibleToPlayer = hco.CardInstance.IsVisibleToPlayer(Side.GetOpponent());
            bool knownToPlayer = hco.CardInstance.IsKnownToPlayer(Side.GetOpponent());
            // The icon marks cards the opponent knows about but cannot currently see.
            hco.EnableVisibleToOtherPlayerIcon(knownToPlayer && !visibleToPlayer);
            hco.IsOwnPlayerSide = !IsOpponent;
        }
    }

    public void ReserveSlot()
    {
        mNumReservedSlots++;
        // The existing cards slide to their narrower spacing while the new card is on its way.
        mAnimateAngleTime = 0;
    }

    public void FillReservedSlot(HandCardObject card)
    {
        // Expects a card from SpawnCard after a matching ReserveSlot; the card is appended last
        // and starts its return animation.
        mNumReservedSlots--;
        mCards.Add(card);
        card.StartReturn();
    }
}
