/*
 * Drives the on-table view of a card game. Each game state given to Populate becomes pooled card
 * objects, a DisplayState layout, the two hand fans, the zone placeholders and an optional zone
 * browser. SetCurrentRequest turns the pending DecisionRequest into action-panel buttons, a trace
 * panel, a wish button and browser choices. Every frame, Update advances the AnimationController,
 * finds the hovered card and server, recomputes highlights, and handles clicks, drags and drops;
 * DrawUI then places run and access frames and world-space buttons. Every player choice goes
 * through PublishResponse, which clears the request and raises ResponseSelected. Populate needs
 * Inject, Start and SetViewSide to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Protocol;
using Newtonsoft.Json;
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Shared state moves between the three entry points: Populate replaces mDisplayedGameState and
/// mDisplayState, SetCurrentRequest replaces mDecisionRequest, and Update reads both every frame.
/// Browser state, multiselection choices and drag state carry over from one frame to the next until
/// a response is published or a new state is populated.
/// </summary>
public class LayoutRoot : MonoBehaviour
{
    /// <summary>
    /// When set, Update rebuilds the DisplayState every frame and snaps cards into place without
    /// animating, so changes to the battlefield rectangles show at once.
    /// </summary>
    [SerializeField] private bool mLayoutCardsEveryFrame = false;
    /// <summary>
    /// Shown by DrawUI only while a breach is in progress. It is sized to the breached server's
    /// area grown by 0.055 on each side.
    /// </summary>
    [SerializeField] private GameObject mBreachFrame = null;
    /// <summary>
    /// Instantiated once for each legal corp install target while a corp card is dragged. Every
    /// instance is kept in mInstallActionCandidateLocations and destroyed when the mouse button is
    /// released.
    /// </summary>
    [SerializeField] private GameObject mPlacementCandidatePreviewPrefab = null;
    /// <summary>
    /// Template for the pooled world-space buttons (Run, Select, Confirm Install). The prefab must
    /// have a child named "Text" holding a TextMeshProUGUI, because both button paths look it up by
    /// that name.
    /// </summary>
    [SerializeField] private Button mDynamicButtonPrefab = null;
    /// <summary>
    /// Pool that only grows. Buttons at index mNextUnusedButton and above are hidden at the end of
    /// DrawUI, so a button stays visible only if DrawUI positions it again that frame.
    /// </summary>
    private List<Button> mButtons = new List<Button>();
    /// <summary>
    /// Parent for pooled buttons. Populate activates it on every call.
    /// </summary>
    [SerializeField] private Canvas mCanvas = null;
    /// <summary>
    /// Multiplies Time.deltaTime before it is passed to the animation controller, so 2 doubles the
    /// time step and 0 passes no time at all.
    /// </summary>
    [SerializeField] private float mAnimSpeed;
    /// <summary>
    /// Shown by SetCurrentRequest only for a NumericDecisionRequest that arrives while the game
    /// waits on a trace. It is hidden for every other request.
    /// </summary>
    [SerializeField] private TracePanel mTracePanel = null;
    /// <summary>
    /// Shows cards from Archives, Heap, R&amp;D or Stack while mBrowserState is not None. Its close
    /// button resets the state and repopulates the view.
    /// </summary>
    [SerializeField] private CardBrowser mCardBrowser = null;
    /// <summary>
    /// Tooltip object placed above the hovered card by ShowCardAbilityTooltip.
    /// ShowActionTooltipForHoveredCard deactivates it when the card has no eligible actions.
    /// </summary>
    [SerializeField] private GameObject mCardAbilityTip = null;
    /// <summary>
    /// Fan of the viewing player's hand plus their set-aside searched cards. It owns the drag of
    /// hand cards, which Update watches through DraggedCard.
    /// </summary>
    [SerializeField] private CardFan mLocalCardFan = null;
    /// <summary>
    /// Fan showing the opponent's hand. It is never made interactable: Update passes it no
    /// interactable cards every frame.
    /// </summary>
    [SerializeField] private CardFan mOpponentCardFan = null;
    /// <summary>
    /// Outline drawn around the server being run on. It receives the same corner list as
    /// mServerArea, so border and fill always match.
    /// </summary>
    [SerializeField] private Polyline mServerBorder = null;
    /// <summary>
    /// Filled shape behind the run server, built in DrawUI from the server's breach area and any
    /// ice in front of it.
    /// </summary>
    [SerializeField] private Polygon mServerArea = null;

    /// <summary>
    /// Hand cards that are flying from the deck into the fan. They are left out of SetCards until
    /// the present animation's callback removes them and fills the slot reserved for them.
    /// </summary>
    private List<HandCardObject> mCardsInDrawAnimation = new List<HandCardObject>();

    /// <summary>
    /// Source of every zone rectangle. SetViewSide and Update copy its rectangles into the static
    /// fields of DisplayState before any layout is built.
    /// </summary>
    [SerializeField] private TempBattlefieldSizer mBattlefield = null;
    /// <summary>
    /// Game board background. SetViewSide centres it vertically between the corp area and the rig,
    /// and turns it 180 degrees for the corporation view.
    /// </summary>
    [SerializeField] private Transform mBackground = null;

    /// <summary>
    /// Active only while the current AvailableActionsRequest contains a Wish action. Its listener
    /// is rebuilt on each SetCurrentRequest.
    /// </summary>
    [SerializeField] private Button mWishButton = null;
    /// <summary>
    /// Shows counts for Archives, Heap, Stack or R&amp;D under the cursor. It is hidden whenever a
    /// browser is open.
    /// </summary>
    [SerializeField] private ZoneHoverTooltip mZoneHoverTooltip = null;

    /// <summary>
    /// The tag indicator's layout is read from mBaseTagRt and written to mTagRt. In the runner view
    /// the rectangle is first mirrored vertically across the battlefield area.
    /// </summary>
    [SerializeField] private RectTransform mBaseTagRt = null;
    [SerializeField] private RectTransform mTagRt = null;

    /// <summary>
    /// Core damage indicator, laid out the same way as the tag pair: read from the base transform,
    /// mirrored in the runner view, written to the displayed one.
    /// </summary>
    [SerializeField] private RectTransform mBaseCoreDamageRt = null;
    [SerializeField] private RectTransform mCoreDamageRt = null;

    /// <summary>
    /// Picker shown when a clicked card has more than one applicable ability. While it is open,
    /// Update makes the local hand fan non-interactable.
    /// </summary>
    [SerializeField]
    private AbilityPickerHud AbilityPickerHud = null;

    /// <summary>
    /// Its RectTransform size converts viewport coordinates into canvas-local positions for the
    /// ability tooltip.
    /// </summary>
    [SerializeField] private Canvas mScreenSpaceCanvas = null;

    /// <summary>
    /// Used only to confirm starting the corp turn while rez actions are still available.
    /// </summary>
    [SerializeField] private GenericConfirmationDialog mGenericConfirmationDialog = null;
    /// <summary>
    /// Populate passes both players' current and required scores to it on every call.
    /// LayoutWorldSpaceStats places it vertically between the two play areas.
    /// </summary>
    [SerializeField] private PointTrack mPointTrack = null;

    /// <summary>
    /// Which zone the card browser shows. None means no browser. Any other value makes Populate
    /// fill and show the browser, and limits hovering in Update to the cards it shows.
    /// </summary>
    private enum BrowserState
    {
        None,
        Archives,
        Heap,
        RnD,
        Stack
    }

    /// <summary>
    /// Raised once for each response that PublishResponse sends. By the time handlers run, the
    /// request has already been cleared and hover and drag have been reset.
    /// </summary>
    public event Action<DecisionResponse> ResponseSelected;

    /// <summary>
    /// Board card currently following the cursor. It is skipped when ray-casting for the hovered
    /// card, and reset on mouse release and in PublishResponse.
    /// </summary>
    private CardObject mDraggedCard = null;
    /// <summary>
    /// The fan's dragged card as seen on the previous frame. Update compares it with the current
    /// value to detect when a drag out of the hand starts and when it ends.
    /// </summary>
    private HandCardObject mLastDraggedHandFanCard = null;
    /// <summary>
    /// Card dropped with a chosen action. On the next Populate its entry animation is skipped once,
    /// so it stays where it was dropped until the layout moves it.
    /// </summary>
    private CardObject mDroppedCardTileAwaitingResponse = null;

    /// <summary>
    /// Server under the cursor, recomputed every frame from the cursor's position on the board
    /// plane. It is null while a hand card is hovered.
    /// </summary>
    private ClientCorpServer mHoveredServer = null;
    /// <summary>
    /// Reset to null every frame and printed by the debug overlay.
    /// </summary>
    private ClientCorpServer mRemoteTargetHovered = null;



    /// <summary>
    /// Nearest eligible card under the cursor. It is cleared every frame before ray-casting and in
    /// PublishResponse.
    /// </summary>
    private CardObject mHoveredCard = null;
    /// <summary>
    /// Reset to None every frame. Double-click detection and the debug overlay compare against it.
    /// </summary>
    private NonCardObject mHoveredObject = NonCardObject.None;

    /// <summary>
    /// Card under the mouse when the button went down. It becomes mDraggedCard once the pointer has
    /// moved 15 pixels or more and the card has an install or play action.
    /// </summary>
    private CardObject mPressHeldCard = null;
    /// <summary>
    /// Last non-card object clicked. On touch devices, clicking it again within 0.3 seconds counts
    /// as a double click.
    /// </summary>
    private NonCardObject mClickedObject;

    /// <summary>
    /// Together with the next two fields, records the previous press. These drive double-click
    /// detection (0.3 s) and the screen-pixel distance used to tell a click from a drag.
    /// </summary>
    private CardObject mLastClickedCard = null;
    private Vector3 mLastClickPosition = Vector3.zero;
    private float mLastClickTime = 0;

    /// <summary>
    /// Side the local player sees. It flips board geometry, chooses which fan holds which hand, and
    /// decides which decisions this client answers.
    /// </summary>
    private PlayerSide mViewSide;
    /// <summary>
    /// Most recent state given to Populate. Update does nothing while it is null.
    /// </summary>
    private ClientGameState mDisplayedGameState = null;
    private Camera mLayoutCamera;
    private GameObject mCardPreview;
    private GameObject mCardPrefab;
    private ImageCache mImageCache;
    /// <summary>
    /// Request currently awaiting an answer. Set by SetCurrentRequest, and set to null by
    /// PublishResponse before the response is raised.
    /// </summary>
    private DecisionRequest mDecisionRequest;
    private CardObjectCache mCardObjectCache;
    /// <summary>
    /// Layout computed from the displayed state. Populate rebuilds it, and Update also rebuilds it
    /// every frame when mLayoutCardsEveryFrame is set.
    /// </summary>
    private DisplayState mDisplayState;

    /// <summary>
    /// Maps instance id to that card's zone in the state shown before the latest Populate. Entries
    /// follow id changes, so the draw and entry animations can start from the zone a card left.
    /// </summary>
    private Dictionary<int, CardInstanceZoneType> mPreviousZonePerCard = new Dictionary<int, CardInstanceZoneType>();

    /// <summary>
    /// Zone placeholder objects created in Start. LayoutStackAndHeap centres and scales them on the
    /// DisplayState rectangles.
    /// </summary>
    private GameObject mHeapObj;
    private GameObject mStackObj;
    private GameObject mRnDObj;
    private GameObject mArchivesObj;
    private GameObject mRunLocationObj;

    /// <summary>
    /// Pooled card backs for the R&amp;D pile. The pool grows to RnDSize and never shrinks; backs
    /// beyond the current size are deactivated.
    /// </summary>
    private List<CardObject> mRnDCardBacks = new List<CardObject>();
    /// <summary>
    /// Pooled card backs for the Stack pile, kept the same way as the R&amp;D backs but sized by
    /// StackSize.
    /// </summary>
    private List<CardObject> mStackCardBacks = new List<CardObject>();

    /// <summary>
    /// Changed by clicks on zones, by SetCurrentRequest when a request's options share one zone,
    /// and by the browser's close button. PublishResponse and the start of a drag reset it to None.
    /// </summary>
    private BrowserState mBrowserState = BrowserState.None;

    /// <summary>
    /// Next free index in mButtons. DrawUI resets it to 0 each frame before placing buttons, and
    /// every placement adds one.
    /// </summary>
    private int mNextUnusedButton = 0;
    /// <summary>
    /// One entry per preview target spawned for the card being dragged. Each entry pairs the
    /// preview object with the install action it stands for, the face-up choice and the preview's
    /// base scale.
    /// </summary>
    private List<InstallActionCandidateLocation> mInstallActionCandidateLocations =
        new List<InstallActionCandidateLocation>();

    /// <summary>
    /// Buttons are placed at z = -0.02, and the run indicator at +0.009.
    /// </summary>
    private const float ButtonElevation = 0.02f;
    private const float RunIndicatorElevation = 0.009f;

    /// <summary>
    /// Card being placed and its target server (-1 for none). It is passed to DisplayState so the
    /// layout can show the placement, and the Confirm Install button in DrawUI is placed above this
    /// card.
    /// </summary>
    private ClientSideCardPreview mPendingCardPlacement;

    /// <summary>
    /// True on Android and iPhone players. It loosens double-click detection to "same card or
    /// object clicked again" in place of the 10-pixel distance test.
    /// </summary>
    private bool Touch => Application.platform == RuntimePlatform.Android ||
                          Application.platform == RuntimePlatform.IPhonePlayer;
    /// <summary>
    /// Stores the camera, preview object and image cache, then builds the card object cache. The
    /// cache is built from whatever mCardPrefab holds at call time, and Start is what loads it.
    /// Populate, SetViewSide and Update all use the cache, so this must run before them.
    /// </summary>
    public void Inject(Camera layoutCamera, GameObject cardPreview, ImageCache imageCache)
    {
        mLayoutCamera = layoutCamera;
        mCardPreview = cardPreview;
        mImageCache = imageCache;
        mCardObjectCache = new CardObjectCache(mCardPrefab, mImageCache, mLayoutCamera);
        mAnimationController.Inject(mLayoutCamera);
    }

    /// <summary>
    /// Grows the pool until the index exists and returns the button at that index. For example,
    /// with one pooled button, index 3 creates three more. SetAsFirstSibling puts each new button
    /// before the canvas's existing children.
    /// </summary>
    private Button GetOrCreateButton(int index)
    {
        while (mButtons.Count <= index)
        {
            var button = Instantiate(mDynamicButtonPrefab);
            mButtons.Add(button);
            button.transform.SetParent(mCanvas.transform, false);
            button.transform.SetAsFirstSibling();
        }

        return mButtons[index];
    }

    /// <summary>
    /// Takes the next unused pooled button, shows and sizes it at a world position, binds the
    /// action and advances mNextUnusedButton. It returns the button so the caller can still change
    /// interactable.
    /// </summary>
    private Button PositionButtonFromPool(string text, Action action, Vector3 pos, float width, float height)
    {
        var button = GetOrCreateButton(mNextUnusedButton);
        button.gameObject.SetActive(true);
        button.transform.position = pos;
        ((RectTransform)button.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        ((RectTransform)button.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        // Pooled buttons are reused every frame, so old listeners must be removed. Otherwise one
        // click would also run the previous frame's action.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { action(); });
        button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = text;
        button.interactable = true;
        mNextUnusedButton += 1;

        return button;
    }

    /// <summary>
    /// Loads the card prefab and instantiates the four zone placeholders under this object, plus a
    /// run-location indicator that starts hidden. Populate and LayoutStackAndHeap use these
    /// objects, so this must run before the first Populate.
    /// </summary>
    private void Start()
    {
        mCardPrefab = Resources.Load<GameObject>("CardObject");

        // Closing the browser by hand clears the browser state and lays out the same game state
        // again, which hides the browser and returns its cards to the board.
        mCardBrowser.CloseButtonClicked += () =>
        {
            mBrowserState = BrowserState.None;
            Populate(mDisplayedGameState);
        };
        var heap = Resources.Load<GameObject>("Heap");
        mHeapObj = Instantiate(heap);
        mHeapObj.transform.parent = transform;
        // Assigning transform.parent keeps the world transform, which changes the local scale. The
        // scale is reset to one here and later set from the zone rectangles.
        mHeapObj.transform.localScale = Vector3.one;
        var stack = Resources.Load<GameObject>("Stack");
        mStackObj = Instantiate(stack);
        mStackObj.transform.parent = transform;
        mStackObj.transform.localScale = Vector3.one;
        var rnd = Resources.Load<GameObject>("Rnd");
        mRnDObj = Instantiate(rnd);
        mRnDObj.transform.parent = transform;
        mRnDObj.transform.localScale = Vector3.one;
        var archives = Resources.Load<GameObject>("Archives");
        mArchivesObj = Instantiate(archives);
        mArchivesObj.transform.parent = transform;
        mArchivesObj.transform.localScale = Vector3.one;
        var runLocation = Resources.Load<GameObject>("RunLocation");
        mRunLocationObj = Instantiate(runLocation);
        // Unlike the zone placeholders, the run indicator is not parented under the layout root.
        // DrawUI shows and places it only during a run.
        mRunLocationObj.name = "RunLocation";
        mRunLocationObj.SetActive(false);
    }

    /// <summary>
    /// Switches the view to a new game state. It records each card's old zone, applies id changes,
    /// updates card objects and starts flip animations, builds a new DisplayState, chooses start
    /// positions for cards new to the layout, and animates draws into the hand fan. It then moves
    /// everything to its new layout, lays out piles and stats, and fills or hides the browser.
    /// Populate is also called again with the same state whenever the browser state changes.
    /// </summary>
    public void Populate(ClientGameState gameState)
    {
        mCanvas.gameObject.SetActive(true);

        // Zones must be captured from the outgoing state before it is replaced. They are the only
        // record of where each card came from.
        if (mDisplayedGameState != null)
        {
            foreach (var old in mDisplayedGameState.ClientCardMap.Values)
            {
                mPreviousZonePerCard[old.InstanceId] = old.Zone;
            }
        }

        var previousGameState = mDisplayedGameState;
        mDisplayedGameState = gameState;

        // Remaps cached card objects to their new instance ids before any card is looked up by id,
        // so a renamed card keeps its existing object.
        mCardObjectCache.UpdateIds(mDisplayedGameState.IdChanges);

        // Any new state discards a multiselection in progress, so a partial choice never carries
        // over to a different request.
        mCurrentMultiselectionChoices.Clear();

        // A pending install shows its card in the layout. A pending action with no server uses -1
        // as the server id.
        if (mDisplayedGameState.PendingActionType == PlayerActionType.InstallCorp ||
            mDisplayedGameState.PendingActionType == PlayerActionType.InstallRunner)
        {
            mPendingCardPlacement = new ClientSideCardPreview
            {
                CardId = mDisplayedGameState.PendingActionCard.InstanceId,
                ServerId = mDisplayedGameState.PendingActionServer?.ServerId ?? -1
            };
        }
        else
        {
            mPendingCardPlacement = null;
        }

        // Once we've updated our card objects,
        // we can update our histories
        foreach (var change in mDisplayedGameState.IdChanges)
        {
            // Moves each recorded zone to the card's new id. For example, with IdChanges {5 → 12},
            // the zone stored under 5 is removed and stored under 12.
            if (mPreviousZonePerCard.TryGetValue(change.Key, out var zone))
            {
                mPreviousZonePerCard.Remove(change.Key);
                mPreviousZonePerCard[change.Value] = zone;
            }
        }

        // Every card outside ColdStorage gets a card object, refreshed from the new state. Each
        // object is left deactivated at this point in the pass.
        foreach (var card in gameState.ClientCardMap.Values.Where(cci => cci.Zone != CardInstanceZoneType.ColdStorage))
        {
            var cardObject = mCardObjectCache.GetOrCreateCardObject(card);
            cardObject.transform.parent = transform;
            cardObject.Refresh(card);
            if (cardObject.gameObject.activeInHierarchy)
                cardObject.gameObject.SetActive(false);
            
            // Stays true unless a flip animation is started. In that case the animation drives the
            // card's Y rotation, so UpdateFlipRotation must not snap it.
            var flipYRotationHandled = true;
            if (previousGameState != null)
            {
                // An installed corp card whose rezzed state changed animates a flip in the
                // matching direction. previousGameState must contain the card under the same id.
                if (card.Zone == CardInstanceZoneType.CorpInstalled)
                {
                    var previousCardState = previousGameState.GetCardInstanceById(card.InstanceId);
                    var isRezzed = card.CardState == CardState.Rezzed;
                    var wasRezzed = previousCardState.CardState == CardState.Rezzed;
                    if (isRezzed && !wasRezzed)
                    {
                        mAnimationController.PlayCardFlip(cardObject, CardState.Unrezzed, CardState.Rezzed);
                        flipYRotationHandled = false;
                    }
                    else if (!isRezzed && wasRezzed)
                    {
                        mAnimationController.PlayCardFlip(cardObject, CardState.Rezzed, CardState.Unrezzed);
                        flipYRotationHandled = false;
                    }
                }
                else if (card.Info.Type == CardType.Identity)
                {
                    var previousCardState = previousGameState.GetCardInstanceById(card.InstanceId);
                    var isFlipped = card.Flipped;
                    var wasFlipped = previousCardState.Flipped;
                    if (isFlipped && !wasFlipped)
                    {
                        mAnimationController.PlayCardFlip(cardObject, CardState.FaceUp, CardState.FaceDown);                     
                        flipYRotationHandled = false;
                    }
                    else if (!isFlipped && wasFlipped)
                    {
                        mAnimationController.PlayCardFlip(cardObject, CardState.FaceDown, CardState.FaceUp);                     
                        flipYRotationHandled = false;
                    }
                }

            }
            
            if (flipYRotationHandled)
            {
                cardObject.UpdateFlipRotation();
            }
        }

        var previousDisplayState = mDisplayState;
        // These static sizes are read when DisplayState is constructed, so they must be set first.
        // All four come from the card prefab.
        DisplayState.StandardWidth = mCardPrefab.GetComponent<CardObject>().StandardWidth;
        DisplayState.StandardHeight = mCardPrefab.GetComponent<CardObject>().StandardHeight;
        DisplayState.IceWidth = mCardPrefab.GetComponent<CardObject>().StandardWidth;
        DisplayState.IceHeight = mCardPrefab.GetComponent<CardObject>().StandardWidth;

        // The new layout includes the pending placement, so a card being installed is laid out at
        // its preview spot.
        mDisplayState = new DisplayState(mDisplayedGameState, mViewSide, mPendingCardPlacement, mCardObjectCache);

        foreach (var instanceId in mDisplayState.CardPositions.Keys)
        {
            // A position key missing from the previous layout may still be a renamed card. Any
            // previous key that GetFinalCardInstanceId maps to this id marks the card as already
            // placed, so it does not animate in.
            if (previousDisplayState != null && !previousDisplayState.CardPositions.ContainsKey(instanceId))
            {
                // It's a new card and should animate in from its source zone
                var isInDisplayState = false;
                foreach (var key in previousDisplayState.CardPositions.Keys)
                {
                    if (mDisplayedGameState.GetFinalCardInstanceId(key) == instanceId)
                    {
                        isInDisplayState = true;
                        break;
                    }
                }

                // Putting the card in an invalid location should leave it there for a second so player
                // can see what happened.
                if(mDroppedCardTileAwaitingResponse?.CardInstance?.InstanceId == instanceId) {
                    mDroppedCardTileAwaitingResponse = null;
                    isInDisplayState = true;
                }

                // A card new to the layout is first placed at the zone it left. R&D and Stack use
                // their pile centres, HQ uses the corp identity's layout position, Grip uses the
                // Stack centre, and any other zone leaves it at the origin. The animation then
                // moves it from there.
                if (!isInDisplayState)
                {
                    var cardObject = mCardObjectCache.GetCardObjectOrNull(instanceId);
                    var cardInstance = cardObject.CardInstance;
                    if (mPreviousZonePerCard.TryGetValue(cardInstance.InstanceId, out var previousZone))
                    {
                        var position = Vector3.zero;
                        if (previousZone == CardInstanceZoneType.RnD)
                        {
                            var rnDRect = mDisplayState.GetPlaceholderRnDRect();
                             position = rnDRect.center;
                        }

                        if (previousZone == CardInstanceZoneType.HQ)
                        {
                            position = mDisplayState.CardPositions[mDisplayedGameState.CorpId.InstanceId].Position;
                        }

                        if (previousZone == CardInstanceZoneType.Stack)
                        {
                            var stackRect = mDisplayState.GetPlaceholderStackRect();
                            position = stackRect.center;
                        }

                        if (previousZone == CardInstanceZoneType.Grip)
                        {
                            var stackRect = mDisplayState.GetPlaceholderStackRect();
                            position = stackRect.center;
                        }

                        cardObject.transform.localPosition = position;
                    }
                }
            }
        }

        // The local fan shows the viewer's hand plus their searched cards that are set aside. The
        // opponent fan only ever shows the other player's hand.
        var localCards = mViewSide == PlayerSide.Corporation
            ? mDisplayedGameState.HQHand.Concat(gameState.CorpSearched.Where(ci => ci.Zone == CardInstanceZoneType.SetAside)).ToList()
            : mDisplayedGameState.Grip.Concat(gameState.RunnerSearched.Where(ci => ci.Zone == CardInstanceZoneType.SetAside)).ToList();
        mLocalCardFan.Side = mViewSide;
        mOpponentCardFan.Side = mViewSide.GetOpponent();
        // See if there are cards that were drawn
        foreach (var card in localCards)
        {
            // A card counts as drawn when its previous zone is the viewer's deck: Stack for the
            // runner, R&D for the corporation.
            var drawSourceZone = mViewSide == PlayerSide.Runner
                ? CardInstanceZoneType.Stack
                : CardInstanceZoneType.RnD;
            if (mPreviousZonePerCard.TryGetValue(card.InstanceId, out var previousZone))
            {
                // It's a newly drawn card...
                if (previousZone == drawSourceZone)
                {
                    // Delete the card off and respawn it and animate
                    var newCardObject = mLocalCardFan.SpawnCard(card, mImageCache);
                    // A drawn card appears over the viewer's deck pile, at z = -1 so it draws
                    // above the board, then flies into the fan.
                    Vector2 start;
                    if (mViewSide != PlayerSide.Runner)
                    {
                        var rnDRect = mDisplayState.GetPlaceholderRnDRect();
                        start = rnDRect.center;
                    }
                    else
                    {
                        var stackRect = mDisplayState.GetPlaceholderStackRect();
                        start = stackRect.center;
                    }

                    var p = (Vector3)start;
                    p.z = -1.0f;
                    newCardObject.transform.position = p;
                    mCardsInDrawAnimation.Add(newCardObject);

                    mAnimationController.PlayPresentCard(newCardObject, hc =>
                    {
                        mCardsInDrawAnimation.Remove(hc);
                        mLocalCardFan.FillReservedSlot(hc);
                    });
                    // Reserves a fan slot for the flying card. The animation callback then removes
                    // it from mCardsInDrawAnimation and fills that slot.
                    mLocalCardFan.ReserveSlot();
                }
            }
        }

        // A lazy query over mCardsInDrawAnimation, run again for each card tested. Cards still
        // flying are kept out of SetCards so they are not shown twice.
        var skipIds = mCardsInDrawAnimation.Select(hc => hc.CardInstance.InstanceId);
        mLocalCardFan.SetCards(localCards.Where(cci => !skipIds.Contains(cci.InstanceId)).ToList(), mImageCache);
        mOpponentCardFan.SetCards(mViewSide == PlayerSide.Corporation ? mDisplayedGameState.Grip : mDisplayedGameState.HQHand, mImageCache);

        // Animates every board card towards its position in the new layout.
        mAnimationController.MoveCardsToDisplayState(mDisplayState, mCardObjectCache, mDisplayedGameState);
        // World Space Objects
        LayoutStackAndHeap();
        LayoutWorldSpaceStats();
        
        mPointTrack.SetScores(mViewSide, mDisplayedGameState.CorpScore, mDisplayedGameState.CorpRequiredScore, mDisplayedGameState.RunnerScore, mDisplayedGameState.RunnerRequiredScore);    

        // Canvas space objects
        if (mBrowserState != BrowserState.None)
        {
            var cardPreviewDistanceFromCamera = 0.1f;
            var width = mBattlefield.Width * 0.5f;
            var height = mBattlefield.Height * 0.5f;

            var cardBrowserPos = new Vector3(mBattlefield.Width * 0.5f, mBattlefield.Height * 0.5f,
                -1.0f * cardPreviewDistanceFromCamera);
            var cardBrowserSize = new Vector2(width, height);
            if (mBrowserState == BrowserState.Archives)
            {
                // Archives browser excludes the card being accessed. During an Archives breach,
                // OrderBy's false-before-true order puts cards in this order: unknown before
                // known, then without archive triggers before with, then non-agendas before
                // agendas.
                var list = mDisplayedGameState.ArchivesContents
                    .Where(c => c != mDisplayedGameState.AccessedCard)
                    .Select(cci => mCardObjectCache.GetCardObjectOrNull(cci.InstanceId)).ToList();

                if (mDecisionRequest is ChooseNextAccessRequest accessReq)
                {
                    if (mDisplayedGameState.BreachServer.ServerType == ServerType.Archives)
                    {
                        list = list.OrderBy(x => accessReq.KnownCardIds.Contains(x.CardInstance.InstanceId))
                            .ThenBy(x => x.CardInstance.HasNonAgendaAccessTriggersActiveInArchives)
                            .ThenBy(x => x.CardInfo.Type == CardType.Agenda).ToList();
                    }
                }

                mCardBrowser.SetCards(list);
                mCardBrowser.Show(cardBrowserPos, cardBrowserSize);
            }
            else if (mBrowserState == BrowserState.Heap)
            {
                var list = mDisplayedGameState.Heap.Select(cci => mCardObjectCache.GetCardObject(cci)).ToList();
                mCardBrowser.SetCards(list);
                mCardBrowser.Show(cardBrowserPos, cardBrowserSize);
            }
            else if (mBrowserState == BrowserState.RnD)
            {
                var list = mDisplayedGameState.RnDDeck.Select(cci => mCardObjectCache.GetCardObject(cci)).ToList();
                if (mDecisionRequest is ChooseCardsRequest ccr)
                {
                    // R&D and Stack browsers put the offered cards first, then reverse the list.
                    // For example, deck [a, b, c] with option b orders to [b, a, c] and is shown
                    // as [c, a, b].
                    list = list.OrderBy(cci => !ccr.OptionIds.Contains(cci.CardInstance.InstanceId)).ToList();
                }

                mCardBrowser.SetCards(list.AsEnumerable().Reverse().ToList());
                mCardBrowser.Show(cardBrowserPos, cardBrowserSize);
            }
            else if (mBrowserState == BrowserState.Stack)
            {
                var list = mDisplayedGameState.Stack.Select(cci => mCardObjectCache.GetCardObject(cci)).ToList();
                if (mDecisionRequest is ChooseCardsRequest ccr)
                {
                    list = list.OrderBy(cci => !ccr.OptionIds.Contains(cci.CardInstance.InstanceId)).ToList();
                }

                mCardBrowser.SetCards(list.AsEnumerable().Reverse().ToList());
                mCardBrowser.Show(cardBrowserPos, cardBrowserSize);
            }
            else
            {
                // This branch is only reached with BrowserState.None. The outer test excludes
                // that, so the browser state always maps to one of the four zones above.
                mCardBrowser.Hide();
            }
        }
        else
        {
            mCardBrowser.Hide();
        }
    }

    /// <summary>
    /// Places the tag, core damage and MU indicators and the point track in world space. Tag and
    /// core damage rectangles are authored once and mirrored vertically across the battlefield area
    /// for the runner.
    /// </summary>
    private void LayoutWorldSpaceStats()
    {
        var baseTagRect = new Rect(mBaseTagRt.position.x, mBaseTagRt.position.y, mBaseTagRt.rect.width,
            mBaseTagRt.rect.height);
        var baseCoreDamageRect = new Rect(mBaseCoreDamageRt.position.x, mBaseCoreDamageRt.position.y,
            mBaseCoreDamageRt.rect.width, mBaseCoreDamageRt.rect.height);

        var finalTagRect = baseTagRect;
        var finalCoreDamageRect = baseCoreDamageRect;
        if (mViewSide == PlayerSide.Runner)
        {
            finalTagRect = UnityUtilities.MirrorRectVerticallyInSpace(baseTagRect, mBattlefield.AreaRect);
            finalCoreDamageRect = UnityUtilities.MirrorRectVerticallyInSpace(baseCoreDamageRect, mBattlefield.AreaRect);
        }

        mTagRt.localPosition = new Vector3(finalTagRect.xMin, finalTagRect.yMin);
        UnityUtilities.SetWidth(mTagRt, finalTagRect.width);
        UnityUtilities.SetHeight(mTagRt, finalTagRect.height);

        mCoreDamageRt.localPosition =
            new Vector3(finalCoreDamageRect.xMin, finalCoreDamageRect.yMin);
        UnityUtilities.SetWidth(mCoreDamageRt, finalCoreDamageRect.width);
        UnityUtilities.SetHeight(mCoreDamageRt, finalCoreDamageRect.height);

        // GameObject.Find requires a scene object named MuIndicator. Its position and size come
        // from the DisplayState's MU rectangle.
        var muIndicator = GameObject.Find("MuIndicator").GetComponent<RectTransform>();
        muIndicator.position = new Vector3(mDisplayState.GetMuRect().xMin, mDisplayState.GetMuRect().yMin);
        UnityUtilities.SetWidth(muIndicator, mDisplayState.GetMuRect().width);
        UnityUtilities.SetHeight(muIndicator, mDisplayState.GetMuRect().height);

        // The point track sits halfway up the gap between the corp area and the rig. For example,
        // for the corporation with corp area yMax 2 and rig yMin 4, trackY is 3.
        var trackY = 0.0f;
        if (mViewSide == PlayerSide.Corporation)
        {
            trackY = DisplayState.CorpAreaRect.yMax +
                     (DisplayState.RigRect.yMin - DisplayState.CorpAreaRect.yMax) / 2.0f;
        }
        else
        {
            trackY = DisplayState.RigRect.yMax + (DisplayState.CorpAreaRect.yMin - DisplayState.RigRect.yMax) / 2.0f;
        }

        var pointTrackRt = mPointTrack.GetComponent<RectTransform>();
        pointTrackRt.position = new Vector3(pointTrackRt.position.x, trackY, pointTrackRt.position.z);
        
    }

    /// <summary>
    /// Centres and scales the four zone placeholders on their DisplayState rectangles, 0.01 behind
    /// the card plane. It then stacks one card back per card in R&amp;D and in the Stack.
    /// </summary>
    private void LayoutStackAndHeap()
    {
        var stackRect = mDisplayState.GetPlaceholderStackRect();
        var heapRect = mDisplayState.GetPlaceholderHeapRect();
        var rndRect = mDisplayState.GetPlaceholderRnDRect();
        var archivesRect = mDisplayState.GetPlaceholderArchivesRect();
        mStackObj.transform.position = (Vector3)stackRect.center + Vector3.forward * 0.01f;
        mHeapObj.transform.position = (Vector3)heapRect.center + Vector3.forward * 0.01f;
        mRnDObj.transform.position = (Vector3)rndRect.center + Vector3.forward * 0.01f;
        mArchivesObj.transform.position = (Vector3)archivesRect.center + Vector3.forward * 0.01f;

        mStackObj.transform.localScale = new Vector3(stackRect.width, stackRect.height);
        mHeapObj.transform.localScale = new Vector3(heapRect.width, heapRect.height);
        mRnDObj.transform.localScale = new Vector3(rndRect.width, rndRect.height);
        mArchivesObj.transform.localScale = new Vector3(archivesRect.width, archivesRect.height);

        // Card backs are scaled uniformly by the pile rectangle's width.
        var scale = rndRect.width;
        // Grows the R&D back pool to the current deck size. If R&D shrinks, the pool keeps its
        // backs and the loop below hides the extra ones.
        while (mRnDCardBacks.Count < mDisplayedGameState.RnDSize)
        {
            var backObject = mCardObjectCache.CreateCardObjectFromSide(PlayerSide.Corporation);
            mRnDCardBacks.Add(backObject);
        }

        var rndPosition = new Vector3(rndRect.xMin, rndRect.yMin);
        for (var i = 0; i < mRnDCardBacks.Count; i++)
        {
            var cardBack = mRnDCardBacks[i];
            if (i < mDisplayedGameState.RnDSize)
            {
                // Each active back sits 0.005 nearer the camera than the one before. With RnDSize
                // 3, backs are at z = -0.005, -0.010 and -0.015, all sharing the same bottom-left
                // corner.
                rndPosition.z += -0.005f;
                cardBack.transform.localScale = scale * Vector3.one;
                cardBack.SetBottomLeftPosition(rndPosition);
                cardBack.gameObject.SetActive(true);
            }
            else
            {
                cardBack.gameObject.SetActive(false);
            }
            
        }

        // Stack card backs use the same pooling and the same 0.005 z offset per card as R&D,
        // scaled by the stack rectangle's width.
        var stackScale = stackRect.width;
        while (mStackCardBacks.Count < mDisplayedGameState.StackSize)
        {
            var backObject = mCardObjectCache.CreateCardObjectFromSide(PlayerSide.Runner);
            mStackCardBacks.Add(backObject);
        }

        var stackPosition = new Vector3(stackRect.xMin, stackRect.yMin);
        for (var i = 0; i < mStackCardBacks.Count; i++)
        {
            var cardBack = mStackCardBacks[i];
            if (i < mDisplayedGameState.StackSize)
            {
                stackPosition.z += -0.005f;
                cardBack.transform.localScale = stackScale * Vector3.one;
                cardBack.SetBottomLeftPosition(stackPosition);
                cardBack.gameObject.SetActive(true);
            }
            else
            {
                cardBack.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stores the new request and updates the controls that depend on it. It may open a browser for
    /// the zone its options come from, then shows the matching action panel, the trace panel and
    /// the wish button. Branches that change mBrowserState call Populate again so the browser
    /// appears at once.
    /// </summary>
    public void SetCurrentRequest(DecisionRequest decisionRequest)
    {
        mDecisionRequest = decisionRequest;
        // GameObject.Find requires a scene object named ActionPanel that carries an ActionPanel
        // component.
        var actionPanel = GameObject.Find("ActionPanel").GetComponent<ActionPanel>();

        if (mDecisionRequest is ChooseCardsRequest browserReq)
        {
            // The indexer throws KeyNotFoundException if an option id is missing from
            // ClientCardMap.
            var cards = browserReq.OptionIds.Select(id => mDisplayedGameState.ClientCardMap[id]).ToList();
            // With no options, the browser opens on a deck only when every card the deciding side
            // looked at is in that deck. The runner's Stack is checked before the corp's R&D.
            if (!cards.Any())
            {
                if (mDisplayedGameState.RunnerLookedAt.Any() &&
                    mDisplayedGameState.RunnerLookedAt.All(c => c.Zone == CardInstanceZoneType.Stack))
                {
                    mBrowserState = BrowserState.Stack;
                    Populate(mDisplayedGameState);
                }
                else if (mDisplayedGameState.CorpLookedAt.Any() &&
                         mDisplayedGameState.CorpLookedAt.All(c => c.Zone == CardInstanceZoneType.RnD))
                {
                    mBrowserState = BrowserState.RnD;
                    Populate(mDisplayedGameState);
                }
            }
            else
            {
                // Options spread over more than one zone leave the browser state unchanged.
                if (cards.All(c => c.Zone == CardInstanceZoneType.Heap))
                {
                    mBrowserState = BrowserState.Heap;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.Stack))
                {
                    mBrowserState = BrowserState.Stack;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.RnD))
                {
                    mBrowserState = BrowserState.RnD;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.Archives))
                {
                    mBrowserState = BrowserState.Archives;
                    Populate(mDisplayedGameState);
                }
            }
        }

        // An access choice during an Archives breach opens the Archives browser so the archived
        // cards can be picked.
        if (mDecisionRequest is ChooseNextAccessRequest)
        {
            if (mDisplayedGameState.BreachServer.ServerType == ServerType.Archives)
            {
                mBrowserState = BrowserState.Archives;
                Populate(mDisplayedGameState);
            }
        }

        if (mDecisionRequest is AvailableActionsRequest aar)
        {
            // We have "Install ICE/Asset/Upgrade/Agenda/Purge" or "Play Card" and "Pass Priority",
            // and our cards can be interacted with
            if (aar.Actions.Count > 1 && aar.Actions.All(aa => aa.Type == PlayerActionType.InstallCorp ||
                                                               aa.Type == PlayerActionType.InstallRunner ||
                                                               aa.Type == PlayerActionType.PassPriority))
            {
                var cards = aar.Actions.Where(aa => aa.Type != PlayerActionType.PassPriority)
                    .Select(aa => mDisplayedGameState.ClientCardMap[aa.Card1Id]).ToList();
                if (cards.All(c => c.Zone == CardInstanceZoneType.Heap))
                {
                    mBrowserState = BrowserState.Heap;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.Stack))
                {
                    mBrowserState = BrowserState.Stack;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.RnD))
                {
                    mBrowserState = BrowserState.RnD;
                    Populate(mDisplayedGameState);
                }
                else if (cards.All(c => c.Zone == CardInstanceZoneType.Archives))
                {
                    mBrowserState = BrowserState.Archives;
                    Populate(mDisplayedGameState);
                }
            }

            // Basic click actions: each button is enabled only if the request holds an action of
            // that type. Each callback uses Single, which expects exactly one matching action.
            if (mDisplayedGameState.WaitReason == WaitReason.Click)
            {
                actionPanel.ShowBasicActions(aar.Actions.Any(aa => aa.Type == PlayerActionType.ClickForCredit),
                    aar.Actions.Any(aa => aa.Type == PlayerActionType.ClickToDraw),
                    aar.Actions.Any(aa => aa.Type == PlayerActionType.Purge || aa.Type == PlayerActionType.ShakeTag),
                    mDisplayedGameState.WaitPlayer == PlayerSide.Corporation ? "Purge Virus Counters" : "Shake Tag",
                    () =>
                    {
                        PublishResponse(new AvailableActionsResponse
                        {
                            ChosenAction = aar.Actions.Single(aa => aa.Type == PlayerActionType.ClickForCredit)
                        });
                    },
                    () =>
                    {
                        PublishResponse(new AvailableActionsResponse
                        {
                            ChosenAction = aar.Actions.Single(aa => aa.Type == PlayerActionType.ClickToDraw)
                        });
                    },
                    () =>
                    {
                        PublishResponse(new AvailableActionsResponse
                        {
                            ChosenAction = aar.Actions.Single(aa =>
                                aa.Type == PlayerActionType.Purge || aa.Type == PlayerActionType.ShakeTag)
                        });
                    }
                );
            }
            else if (mDisplayedGameState.WaitReason == WaitReason.AccessAction)
            {
                // Labels and callbacks are built in parallel. Activate actions are skipped in both
                // lists, so button i always runs the action labelled i.
                var labels = new List<string>();
                var actions = new List<Action>();

                foreach (var action in aar.Actions)
                {
                    if (action.Type == PlayerActionType.BasicAccessTrash)
                    {
                        labels.Add("Trash");
                    }
                    else if (action.Type == PlayerActionType.StealAccessedCard)
                    {
                        labels.Add("Steal");
                    }
                    else if (action.Type == PlayerActionType.ReturnAccessedCard)
                    {
                        labels.Add("Return");
                    }
                    else if (action.Type == PlayerActionType.Activate)
                    {
                        continue;
                    }
                    else
                    {
                        Asserts.Unreachable();
                    }

                    // A separate local per iteration so each callback captures its own action.
                    var capturedAction = action;
                    actions.Add(() => { PublishResponse(new AvailableActionsResponse { ChosenAction = capturedAction }); });
                }

                actionPanel.ShowActionList(labels, actions, null);
            }
            else if (aar.Actions.Count == 2 && aar.Actions.Any(a => a.Type == PlayerActionType.SelectTrigger) &&
                     aar.Actions.Any(aa => aa.Type == PlayerActionType.PassPriority || aa.Type == PlayerActionType.PassPrevention))
            {
                var triggerAction = aar.Actions.Single(aa => aa.Type == PlayerActionType.SelectTrigger);
                var passAction = aar.Actions.Single(aa => aa.Type == PlayerActionType.PassPriority || aa.Type == PlayerActionType.PassPrevention);
                var cardInstance = mDisplayedGameState.GetCardInstanceById(triggerAction.Card1Id);
                var triggerName = cardInstance.Info.Title;
                var labels = new List<string> {"Trigger " + triggerName, "Decline"};
                var actions = new List<Action>
                {
                    () => { PublishResponse(new AvailableActionsResponse { ChosenAction = triggerAction }); },
                    () => { PublishResponse(new AvailableActionsResponse { ChosenAction = passAction }); },
                };

                actionPanel.ShowActionList(labels, actions, null);
            }
            else
            {
                // SingleOrDefault throws if more than one pass-type action is offered, and gives
                // null when there is none, in which case no pass button is shown.
                var passAction = aar.Actions.SingleOrDefault(aa =>
                    aa.Type == PlayerActionType.PassPrevention || aa.Type == PlayerActionType.PassPriority);
                if (passAction != null)
                {
                    // Pass button style: OnlyChoice when passing is the only action, Warning when
                    // the state carries PassInformation, Danger when that also happens during a
                    // paid-ability window of an ice encounter. The pre-turn rez check below can
                    // override it to Warning.
                    var style = ActionPanel.PassButtonStyle.Normal;
                    var message = mDisplayedGameState.PassInformation;
                    if (aar.Actions.Count == 1)
                        style = ActionPanel.PassButtonStyle.OnlyChoice;
                    if (!string.IsNullOrEmpty(message))
                    {
                        style = ActionPanel.PassButtonStyle.Warning;
                        if (mDisplayedGameState.EncounteredCard != null &&
                            mDisplayedGameState.EncounterState == EncounterState.EncounteredIcePaidAbility)
                        {
                            style = ActionPanel.PassButtonStyle.Danger;
                        }
                    }

                    // Titles of cards whose actions ask for confirmation before the corp turn
                    // starts without rezzing them. They are used only in the corp's pre-turn
                    // window.
                    var rezIceActions = aar.Actions.Where(aa => aa.ConfirmNoRezBeforeStartOfTurn)
                        .Select(a => mDisplayedGameState.GetCardInstanceById(a.Card1Id).Info.Title).ToList();
                    var isConfirming = false;
                    if (mDisplayedGameState.TurnState == TurnState.CorpPreTurnBeginsWindow && rezIceActions.Any())
                    {
                        style = ActionPanel.PassButtonStyle.Warning;
                        message = "You have cards you might want to rez";
                        isConfirming = true;
                    }

                    // When confirming, pass opens a dialog first. For example, with titles A and B
                    // the message ends "any of these cards: A, B". Pass is published only from the
                    // dialog's "Start Turn" choice.
                    if (isConfirming)
                    {
                        string confirmationMessage;
                        if (rezIceActions.Count == 1)
                        {
                            confirmationMessage =
                                "Are you sure you want to start your turn without rezzing " +
                                rezIceActions.Single();
                        } else
                        {
                            var joined = string.Join(", ", rezIceActions);
                            confirmationMessage =
                                "Are you sure you want to start your turn without rezzing any of these cards: " +
                                joined;
                        }

                        actionPanel.ShowPassButton(style, () =>
                        {
                            mGenericConfirmationDialog.ShowConfirmCancel(confirmationMessage, "Start Turn", () =>
                            {
                                PublishResponse(new AvailableActionsResponse { ChosenAction = passAction });
                            });
                        }, message);
                    }
                    else
                    {
                        actionPanel.ShowPassButton(style,
                            () => { PublishResponse(new AvailableActionsResponse { ChosenAction = passAction }); },
                            message);
                    }
                }
            }
        }
        else if (mDecisionRequest is JackOutOrContinueDecisionRequest jocd)
        {
            // Continue is always offered. Jacking out is offered only when the request allows it.
            actionPanel.ShowJackOutContinue(true, jocd.CanJackOut, 
                () =>
                {
                    PublishResponse(new JackOutOrContinueDecisionResponse {Choice = JackOutDecision.Continue});
                },
                () =>
                {
                    PublishResponse(new JackOutOrContinueDecisionResponse {Choice = JackOutDecision.JackOut});
                }
            );
        }
        else if (mDecisionRequest is SelectSimpleOptionRequest cssr)
        {
            // Only exactly-one picks get an action list. Any other minimum and maximum hides the
            // panel here. Each callback captures its own index and sends it as the single chosen
            // index.
            if (cssr.Maximum == 1 && cssr.Minimum == 1)
            {
                var actions = new List<Action>();
                for (var i = 0; i < cssr.Options.Count; i++)
                {
                    var capturedIndex = i;
                    actions.Add(() =>
                    {
                        PublishResponse(new SelectSimpleOptionResponse
                        {
                            ChosenIndices = new List<int> {capturedIndex}
                        });
                    });
                }

                actionPanel.ShowActionList(cssr.Options, actions, cssr.EnabledOptions);
            }
            else
            {
                actionPanel.Hide();
            }
        }
        else if (mDecisionRequest is ChooseNextAccessRequest cnar)
        {
            // When both next-HQ and next-R&D accesses are available, only the HQ button is shown.
            if (cnar.AvailableTypes.Contains(NextAccessChoiceType.NextHQ))
            {
                var labels = new List<string>(){"Access next card from HQ"};
                var actions = new List<Action> {() => PublishResponse(new ChooseNextAccessResponse
                {
                    ChoiceType = NextAccessChoiceType.NextHQ
                })};
                
                actionPanel.ShowActionList(labels, actions, null);
            }
            else if (cnar.AvailableTypes.Contains(NextAccessChoiceType.NextRnD))
            {
                var labels = new List<string>(){"Access next card from R&D"};
                var actions = new List<Action> {() => PublishResponse(new ChooseNextAccessResponse
                {
                    ChoiceType = NextAccessChoiceType.NextRnD
                })};
                
                actionPanel.ShowActionList(labels, actions, null);
            } 
            else
            {
                actionPanel.Hide();
            }
        }
        else
        {
            actionPanel.Hide();
        }

        // During a trace the corporation gets its base strength, its boost maximum and the
        // runner's link cap. The runner gets its base link, its maximum, and the corp's base
        // strength plus boost to beat.
        if (mDecisionRequest is NumericDecisionRequest ndr)
        {
            if (mDisplayedGameState.WaitReason == WaitReason.Trace)
            {
               
                if (mDisplayedGameState.WaitPlayer == PlayerSide.Corporation)
                {
                    mTracePanel.ShowCorp(mDisplayedGameState.TraceBaseStrength, ndr.Maximum, ndr.MaxRunnerLinkIfTracing,
                        boostAmount =>
                        {
                            PublishResponse(new NumericDecisionResponse
                            {
                                Value = boostAmount
                            });
                        });
                }
                else
                {
                    mTracePanel.ShowRunner(mDisplayedGameState.RunnerBaseLink, ndr.Maximum,
                        mDisplayedGameState.TraceBaseStrength + mDisplayedGameState.TraceCorpBoost,
                        boostAmount =>
                        {
                            PublishResponse(new NumericDecisionResponse
                            {
                                Value = boostAmount
                            });
                        });
                }
            }
            else
            {
                mTracePanel.Hide();
            }
        }
        else
        {
            mTracePanel.Hide();
        }

        // Checked independently of the action-panel branches, so the wish button can appear
        // alongside any other controls for an AvailableActionsRequest.
        if (mDecisionRequest is AvailableActionsRequest aarForWish)
        {
            if (aarForWish.Actions.Any(a => a.Type == PlayerActionType.Wish))
            {
                mWishButton.gameObject.SetActive(true);
                mWishButton.onClick.RemoveAllListeners();
                mWishButton.onClick.AddListener(() =>
                {
                    PublishResponse(new AvailableActionsResponse
                    {
                        ChosenAction = aarForWish.Actions.Single(aa => aa.Type == PlayerActionType.Wish)
                    });
                });
            }
            else
            {
                mWishButton.gameObject.SetActive(false);
            }
        }
        else
        {
            mWishButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ready means no animation in the controller is playing.
    /// </summary>
    public bool IsReady()
    {
        return !mAnimationController.IsPlaying();
    }

    /// <summary>
    /// Shows the large preview only for a card the viewer is allowed to see. A flipped card shows
    /// its flip image. Null, a card without an instance, or a hidden card disables the preview
    /// renderer.
    /// </summary>
    private void SetCardPreview(CardObject card)
    {
        if (card != null && card.CardInstance != null && card.CardInstance.ShouldShowCardToPlayer(mViewSide))
        {
            mCardPreview.GetComponent<Renderer>().enabled = true;
            if (card.CardInstance.Flipped)
                mCardPreview.GetComponent<Renderer>().material.mainTexture = mImageCache.GetCardImageFlip(card.CardInfo);
            else
                mCardPreview.GetComponent<Renderer>().material.mainTexture = mImageCache.GetCardImage(card.CardInfo);
        }
        else
        {
            mCardPreview.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Switches the viewing side. It updates the cache and battlefield, copies the battlefield's
    /// rectangles into the static DisplayState fields, and centres the background between the corp
    /// area and rig, turned 180 degrees for the corporation.
    /// </summary>
    public void SetViewSide(PlayerSide newViewSide)
    {
        mViewSide = newViewSide;
        mCardObjectCache.SetViewSide(newViewSide);
        mBattlefield.SetSide(mViewSide);

        DisplayState.CorpAreaRect = mBattlefield.CorpRect;
        DisplayState.HeapStackIdRect = mBattlefield.HeapStackIdRect;
        DisplayState.RigRect = mBattlefield.RigRect;
        DisplayState.AccessRect = mBattlefield.AccessRect;
        DisplayState.CorpScoreAreaRect = mBattlefield.CorpScoreRect;
        DisplayState.RunnerScoreAreaRect = mBattlefield.RunnerScoreRect;
        DisplayState.PlayAreaRect = mBattlefield.PlayRect;

        if (mViewSide == PlayerSide.Corporation)
        {
            // For example, with corp area yMax 2 and rig yMin 4, the background is centred at y =
            // 3.
            var backgroundPosition = DisplayState.CorpAreaRect.yMax +
                                     (DisplayState.RigRect.yMin - DisplayState.CorpAreaRect.yMax) / 2.0f;
            mBackground.rotation = Quaternion.Euler(0f, 0f, 180.0f);
            var pos = mBackground.position;
            pos.y = backgroundPosition;
            mBackground.position = pos;
        }
        else
        {
            var backgroundPosition = DisplayState.RigRect.yMax +
                                     (DisplayState.CorpAreaRect.yMin - DisplayState.RigRect.yMax) / 2.0f;
            mBackground.rotation = Quaternion.Euler(0f, 0f, 0.0f);
            var pos = mBackground.position;
            pos.y = backgroundPosition;
            mBackground.position = pos;
        }

        // Sets the same rotation the branches above set, written as an angle around the z axis.
        mBackground.rotation =
            Quaternion.AngleAxis(mViewSide == PlayerSide.Corporation ? 180 : 0, Vector3.forward);
    }

    /// <summary>
    /// Instance ids picked in a multi-card choice. Clicks toggle them, every Populate clears them,
    /// and the Submit and Confirm Install buttons send a copy of them.
    /// </summary>
    private List<int> mCurrentMultiselectionChoices = new List<int>();
    /// <summary>
    /// Created with the object, so Inject can give it the layout camera before any Populate.
    /// </summary>
    private AnimationController mAnimationController = new AnimationController();

    /// <summary>
    /// Per-frame loop. It advances animations, pins board cards to their homes, refreshes zone
    /// rectangles, resolves hover, sets highlights, handles press, drag, click and release, then
    /// draws the run and decision UI. A Populate requested by a click runs last, after DrawUI.
    /// </summary>
    private void Update()
    {
        if (mDisplayedGameState == null)
            return;

        mAnimationController.ManualUpdate(Time.deltaTime * mAnimSpeed);

        // Every laid-out card is moved to whatever HomePosition holds. Any other change to a
        // card's position lasts one frame at most.
        foreach (var cardId in mDisplayState.CardPositions.Keys)
        {
            var cardObject = mCardObjectCache.GetCardObjectOrNull(cardId);
            cardObject.SetBottomLeftPosition(cardObject.HomePosition);
        }
        
        var isBrowserOpen = mBrowserState != BrowserState.None;
        var isAbilityPickerOpen = AbilityPickerHud.IsOpen();
        // The hand fan accepts input only while no browser and no ability picker is open.
        mLocalCardFan.SetInteractable(!isBrowserOpen && !isAbilityPickerOpen);
        mLocalCardFan.ManualUpdate(Time.deltaTime);
        mOpponentCardFan.ManualUpdate(Time.deltaTime);


        // Rectangles are copied every frame so that a change in battlefield size is seen by the
        // next layout built from DisplayState.
        DisplayState.CorpAreaRect = mBattlefield.CorpRect;
        DisplayState.HeapStackIdRect = mBattlefield.HeapStackIdRect;
        DisplayState.RigRect = mBattlefield.RigRect;
        DisplayState.AccessRect = mBattlefield.AccessRect;
        DisplayState.CorpScoreAreaRect = mBattlefield.CorpScoreRect;
        DisplayState.RunnerScoreAreaRect = mBattlefield.RunnerScoreRect;
        DisplayState.PlayAreaRect = mBattlefield.PlayRect;

        if (mLayoutCardsEveryFrame)
        {
            DisplayState.StandardWidth = mCardPrefab.GetComponent<CardObject>().StandardWidth;
            DisplayState.StandardHeight = mCardPrefab.GetComponent<CardObject>().StandardHeight;
            DisplayState.IceWidth = mCardPrefab.GetComponent<CardObject>().StandardWidth;
            DisplayState.IceHeight = mCardPrefab.GetComponent<CardObject>().StandardWidth;

            mDisplayState = new DisplayState(mDisplayedGameState, mViewSide, mPendingCardPlacement, mCardObjectCache);
            mAnimationController.MoveCardsToDisplayState_Immediate(mDisplayState, mCardObjectCache, mDisplayedGameState);
            LayoutStackAndHeap();
            LayoutWorldSpaceStats();
        }

        if (mCardBrowser.gameObject.activeInHierarchy)
        {
            mCardBrowser.ManualUpdate();
        }

        // Every card's rotation is reset each frame except for cards shown in the browser.
        foreach (var cardObject in mCardObjectCache.GetAllCards())
        {
            // Don't reset the rotation of cards in the browser because it'll interfere with their animation.
            // Nasty bit of coupling
            if (!mCardBrowser.GetCardsShown().Contains(cardObject))
            {
                cardObject.transform.localRotation = Quaternion.identity;
            }
        }
        
        var shouldRepopulateNow = false;
        
        

        // Cursor position on the z = 0 board plane. Server hover, stack hover and the dragged
        // card's position all use it.
        var ray = mLayoutCamera.ScreenPointToRay(Input.mousePosition);
        var cursorPlanePosition = UnityUtilities.RayPlaneIntersection(ray, Vector3.zero, Vector3.back);

        mHoveredServer = null;
        mRemoteTargetHovered = null;
        mHoveredCard = null;
        mHoveredObject = NonCardObject.None;

        // Board hover is resolved only when no hand card is hovered. The nearest eligible hit
        // wins. A hit on a collider without a CardObject is resolved two parents up, to the card
        // that owns that child.
        if (mLocalCardFan.HoveredCard == null)
        {
            var serverId = mDisplayState.GetServerIdAtPosition(cursorPlanePosition);
            mHoveredServer = mDisplayedGameState.GetServerById(serverId);

            var hits = Physics.RaycastAll(ray);
            var min = float.MaxValue;
            foreach (var hit in hits)
            {
                if (hit.distance < min)
                {
                    var card = hit.collider.GetComponent<CardObject>();
                    if (card == null)
                    {
                        card = hit.transform?.parent?.parent?.GetComponent<CardObject>();
                    }

                    // With a browser open, only cards the browser shows can be hovered.
                    if (card != null && card != mDraggedCard && card.CardInstance != null)
                    {
                        // Candidate card, check if it can be clicked on
                        if (mBrowserState == BrowserState.None ||
                            mCardBrowser.GetCardsShown().Contains(card))
                        {
                            if (mDraggedCard == null)
                            {
                                // Not dragging a card currently, this is a normal hover/click scenario
                                min = hit.distance;
                                mHoveredCard = card;
                            }
                            else
                            {
                                // We _are_ dragging a card, so the only way the card we're hovering over is
                                // interactible is if when we drop here we have a legal action, ie if:
                                var aar = mDecisionRequest as AvailableActionsRequest;
                                if (aar != null)
                                {
                                    foreach (var action in aar.Actions)
                                    {
                                        if (action.Card1Id == mDraggedCard.CardInstance.InstanceId &&
                                            card.CardInstance.InstanceId == action.Card2Id)
                                        {
                                            min = hit.distance;
                                            mHoveredCard = card;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        {
            // Sorts cards into highlight sets. Cards with actions are highlighted, demoted to
            // non-suggested when none of their actions is suggested. Drop targets, card choices
            // and known access cards are hoverable. Access cards in an Archives breach that are
            // non-agendas without access triggers are dimmed as non-suggested.
            var aar = mDecisionRequest as AvailableActionsRequest;
            var cardsHighlighted = new HashSet<CardObject>();
            var cardsHighlightedNonSuggested = new HashSet<CardObject>();
            {
                var cardsHoverable = new HashSet<CardObject>();
                // Set up highlighting/interactivity

                // AvailableActionsRequest are highlighted
                {
                    // Only the deciding player sees action highlights.
                    if (aar != null && mViewSide == aar.DecidingPlayer)
                    {
                        foreach (var action in aar.Actions)
                        {
                            if (action.Card1Id != -1 &&
                                mCardObjectCache.TryGetCardObject(action.Card1Id, out var card))
                            {
                                cardsHighlighted.Add(card);
                            }

                            // While dragging, each action's second card is a drop target and is
                            // highlighted as a Target.
                            if (mDraggedCard != null && action.Card1Id == mDraggedCard.CardInstance.InstanceId &&
                                action.Card2Id != -1 &&
                                mCardObjectCache.TryGetCardObject(action.Card2Id, out var card2))
                            {
                                cardsHoverable.Add(card2);
                            }
                        }

                        foreach (var goodCard in cardsHighlighted)
                        {
                            // A card stays in the Action set only if at least one of its actions
                            // is suggested. Otherwise it moves to the non-suggested set.
                            if (aar.Actions.Where(aa => aa.Card1Id == goodCard.CardInstance.InstanceId).ToList().All(
                                aa => !aa.Suggested))
                            {
                                cardsHighlightedNonSuggested.Add(goodCard);
                            }
                        }

                        foreach (var badCard in cardsHighlightedNonSuggested)
                        {
                            cardsHighlighted.Remove(badCard);
                        }
                    }
                }

                // ChooseCardRequest are highlighted
                {
                    if (mDecisionRequest is ChooseCardsRequest ciar && mViewSide == ciar.DecidingPlayer)
                    {
                        foreach (var id in ciar.OptionIds)
                        {
                            if (mCardObjectCache.TryGetCardObject(id, out var card))
                            {
                                cardsHoverable.Add(card);
                            }
                        }
                    }
                }
                
                if (mDecisionRequest is ChooseNextAccessRequest cnar)
                {
                    foreach (var id in cnar.KnownCardIds)
                    {
                        if (mCardObjectCache.TryGetCardObject(id, out var card))
                        {
                            var hasCustomTrigger = card.CardInstance.HasNonAgendaAccessTriggersActiveInArchives;
                            var cardIsAgenda = card.CardInfo.Type == CardType.Agenda;
                            var serverIsArchives =
                                mDisplayedGameState.BreachServer.ServerType == ServerType.Archives;
                            if (hasCustomTrigger || cardIsAgenda || !serverIsArchives)
                            {
                                cardsHoverable.Add(card);
                            }
                            else
                            {
                                cardsHighlightedNonSuggested.Add(card);
                            }
                        }
                    }

                    if (cnar.AvailableTypes.Contains(NextAccessChoiceType.NextHQ))
                    {
                        // When accessing the next card from HQ is allowed, the corp identity card
                        // is hoverable and clicking it sends that choice.
                        var corpCard = mCardObjectCache.GetCardObjectOrNull(mDisplayedGameState.CorpId.InstanceId);
                        cardsHoverable.Add(corpCard);
                    }

                    if (cnar.AvailableTypes.Contains(NextAccessChoiceType.NextRnD))
                    {
                        mRnDCardBacks.Last();
                    }
                }


                // Actually set the highlighting + interactivity
                foreach (var cardObject in mCardObjectCache.GetAllCards())
                {
                    if (!cardObject.gameObject.activeInHierarchy)
                        continue;

                    // && binds tighter than ||. A card gets the Action highlight if it has a
                    // suggested action and nothing is being dragged, or if it is the dragged card
                    // itself.
                    var isAction = cardsHighlighted.Contains(cardObject) && mDraggedCard == null ||
                                   cardObject == mDraggedCard;
                    var isChoice = cardsHoverable.Contains(cardObject);
                    var isNonSuggestedAction = cardsHighlightedNonSuggested.Contains(cardObject);

                    cardObject.SetHighlightEnabled(CardObject.HighlightType.Hover, cardObject == mHoveredCard);
                    cardObject.SetHighlightEnabled(CardObject.HighlightType.Action, isAction);
                    cardObject.SetHighlightEnabled(CardObject.HighlightType.NonSuggestedAction, isNonSuggestedAction);
                    cardObject.SetHighlightEnabled(CardObject.HighlightType.Target, isChoice);
                }
                
                
                // We want something better than the color highlighting here
                if (mDecisionRequest is AvailableActionsRequest cfdr)
                {
                   // Hand cards with an install or play action are made interactable in the fan.
                   // The false argument here is paired with true for card choices below.
                   var localCards = mViewSide == PlayerSide.Corporation
                        ? mDisplayedGameState.HQHand.Concat(mDisplayedGameState.CorpSearched.Where(ci => ci.Zone == CardInstanceZoneType.SetAside)).ToList()
                        : mDisplayedGameState.Grip.Concat(mDisplayedGameState.RunnerSearched.Where(ci => ci.Zone == CardInstanceZoneType.SetAside)).ToList();
                   var highlightable = localCards.Where(cci =>
                       cfdr.Actions.Any(a =>
                           a.Card1Id == cci.InstanceId &&
                           (a.Type == PlayerActionType.InstallCorp || a.Type == PlayerActionType.PlayEventOrOp ||
                            a.Type == PlayerActionType.InstallRunner))).ToList();
                   mLocalCardFan.SetInteractableCards(highlightable, false);
                }
                else if(mDecisionRequest is ChooseCardsRequest ccr)
                {
                    if (mViewSide == ccr.DecidingPlayer)
                    {
                        // For card choices, both hands are searched for option ids, whichever side
                        // is viewing.
                        var localCards = mDisplayedGameState.HQHand.Concat(mDisplayedGameState.Grip);
                        var highlightable = localCards.Where(cci => ccr.OptionIds.Contains(cci.InstanceId)).ToList();

                        mLocalCardFan.SetInteractableCards(highlightable, true);    
                    }
                }
                else
                {
                    mLocalCardFan.SetInteractableCards(null, false);
                }

                mOpponentCardFan.SetInteractableCards(null, false);
            }

            mLocalCardFan.SetSelectedIds(mCurrentMultiselectionChoices);

            // Screen-pixel distance from the last press. A held card that moves 15 pixels or more
            // counts as a deliberate hold that can start a drag.
            var delta = mLastClickPosition - Input.mousePosition;
            var close = delta.magnitude < 15;
            var discernableHold = mDraggedCard == null &&
                                  mPressHeldCard != null && mPressHeldCard.CardInstance != null && !close;

            HandCardObject fanCardToReturn = null;
            // A fan drag has just begun. The matching board card is activated, made the held card
            // and borrowed from the fan. When the fan drag ends, the fan card is remembered so
            // release can give it back.
            if (mLastDraggedHandFanCard == null && mLocalCardFan.DraggedCard != null)
            {
                mPressHeldCard = mCardObjectCache.GetCardObjectOrNull(mLocalCardFan.DraggedCard.CardInstance.InstanceId);
                mPressHeldCard.gameObject.SetActive(true);
                discernableHold = true;
                mLocalCardFan.Borrow(mLocalCardFan.DraggedCard);
            }
            else if (mLastDraggedHandFanCard != null && mLocalCardFan.DraggedCard == null)
            {
                mPressHeldCard = null;
                fanCardToReturn = mLastDraggedHandFanCard;
            }

            mLastDraggedHandFanCard = mLocalCardFan.DraggedCard;

            // A held card becomes the dragged card only if it has an install or play action.
            // Starting a drag closes any open browser and lays the view out again.
            if (discernableHold)
            {
                var installsCorp =
                    aar != null && aar.Actions.Any(a => a.Type == PlayerActionType.InstallCorp && a.Card1Id == mPressHeldCard.CardInstance.InstanceId);
                var installsRunner = aar != null && aar.Actions.Any(a =>
                    a.Type == PlayerActionType.InstallRunner && a.Card1Id == mPressHeldCard.CardInstance.InstanceId);
                var playsOp = aar != null && aar.Actions.Any(a =>
                    a.Type == PlayerActionType.PlayEventOrOp && a.Card1Id == mPressHeldCard.CardInstance.InstanceId);
                if (installsCorp || installsRunner || playsOp)
                {
                    mDraggedCard = mPressHeldCard;
                    if (mBrowserState != BrowserState.None)
                    {
                        mBrowserState = BrowserState.None;
                        Populate(mDisplayedGameState);
                    }
                    
                    // In the process of dragging this card around, we want to create preview
                    // targets for the valid install actions
                    if (installsCorp)
                    {
                        foreach (var aa in aar.Actions)
                        {
                            if (aa.Card1Id == mDraggedCard.CardInstance.InstanceId)
                                {
                                Rect serverRect;
                                if (aa.ServerId == -1)
                                {
                                    serverRect = mDisplayState.GetNewRemoteRect();
                                }
                                else
                                {
                                    serverRect = mDisplayState.GetServerRect(aa.ServerId);
                                }

                                Vector3 pos;
                                if (mDraggedCard.CardInstance.Info.Type == CardType.ICE)
                                {
                                    pos = new Vector3(serverRect.center.x, serverRect.yMax + 0.5f, -0.1f);
                                } else
                                {
                                    pos = new Vector3(serverRect.center.x, serverRect.yMin + 0.5f, -0.1f);
                                }

                                // An agenda whose target also allows a face-up install gets two
                                // half-height labelled previews, offset up and down by 0.3. Their
                                // smaller base scale also gives them a 0.3 drop radius, against
                                // 0.5 for full-size targets.
                                var isPreviewInQuestion = aar.Actions.Any(a =>
                                    a.Card1Id == aa.Card1Id && a.ServerId == aa.ServerId && a.FaceUp);
                                if (mDraggedCard.CardInstance.Info.Type == CardType.Agenda && isPreviewInQuestion)
                                {
                                    // spawn with an up arrow
                                    var candidatePreview = Instantiate(mPlacementCandidatePreviewPrefab);
                                    var yOffset = aa.FaceUp ? 0.3f : -0.3f;
                                    candidatePreview.transform.position = pos + new Vector3(0, yOffset);
                                    candidatePreview.transform.localScale = new Vector3(1, 0.5f);
                                    
                                    var text = candidatePreview.GetComponentInChildren<TextMeshPro>();
                                    if (text != null)
                                    {
                                        text.text = aa.FaceUp ? "Face\nup" : "Face\ndown";
                                    }

                                    mInstallActionCandidateLocations.Add(new InstallActionCandidateLocation
                                        {CandidatePreview = candidatePreview, Action = aa, FaceUpChoice = aa.FaceUp, BaseScale = candidatePreview.transform.localScale});
                                }
                                else
                                {
                                    var candidatePreview = Instantiate(mPlacementCandidatePreviewPrefab);
                                    candidatePreview.transform.position = pos;

                                    mInstallActionCandidateLocations.Add(new InstallActionCandidateLocation
                                        {CandidatePreview = candidatePreview, Action = aa, FaceUpChoice = aa.FaceUp, BaseScale = Vector3.one});
                                }
                            }
                        }
                    }
                }
            }

            // Runs a UI raycast at the cursor. Any Button hit suppresses the card preview and
            // board clicks for this frame.
            GameObject clickedButton = null;
            {
                var raycastResults = new List<RaycastResult>();
                var eventData = new PointerEventData(EventSystem.current)
                {
                    pointerId = -1,
                    position = Input.mousePosition
                };
                EventSystem.current.RaycastAll(eventData, raycastResults);
                foreach (var result in raycastResults)
                    if (result.gameObject.GetComponent<Button>() != null)
                    {
                        clickedButton = result.gameObject;
                    }
            }

            var isHoveringButton = clickedButton != null;

            // The large preview follows the hovered board card only while nothing is dragged and
            // no button or hand card is under the cursor.
            if (!isHoveringButton && mDraggedCard == null && mLocalCardFan.HoveredCard == null)
            {
                SetCardPreview(mHoveredCard);
            }
            else
            {
                SetCardPreview(null);
            }


            if (mBrowserState != BrowserState.None)
            {
                mZoneHoverTooltip.Hide();
            }
            else
            {
                mZoneHoverTooltip.GetComponent<RectTransform>().position = Input.mousePosition;
                if (mHoveredCard != null)
                {
                    // Zone tooltips: Archives shows face-up and face-down counts, Heap its size,
                    // Stack and R&D their deck sizes. Stack is found by testing the cursor against
                    // the card backs' rectangles, and R&D by the hovered server.
                    if (mHoveredCard.CardInstance.Zone == CardInstanceZoneType.Archives)
                    {
                        mZoneHoverTooltip.ShowArchives(
                            mDisplayedGameState.ArchivesContents.Count(c => c.CardState == CardState.FaceUp),
                            mDisplayedGameState.ArchivesContents.Count(c => c.CardState == CardState.FaceDown));
                    }
                    else if (mHoveredCard.CardInstance.Zone == CardInstanceZoneType.Heap)
                    {
                        mZoneHoverTooltip.ShowHeap(mDisplayedGameState.Heap.Count);
                    }
                    else
                    {
                        mZoneHoverTooltip.Hide();
                    }
                }
                else if (mStackCardBacks.Any(c => c.GetRect().Contains(cursorPlanePosition)))
                {
                    mZoneHoverTooltip.ShowDeck(mDisplayedGameState.StackSize);
                }
                else if (mHoveredServer != null && mHoveredCard == null && mLocalCardFan.HoveredCard == null &&
                         mHoveredServer.ServerType == ServerType.RnD)
                {
                    mZoneHoverTooltip.ShowDeck(mDisplayedGameState.RnDSize);
                }
                else
                {
                    mZoneHoverTooltip.Hide();
                }
            }

            // A press not on a button can open a browser. Later checks override earlier ones, so
            // the R&D server wins over the Stack, then Heap, then Archives. Without a browser, the
            // press selects from the hand first, then from the board.
            if (Input.GetMouseButtonDown(0) && !isHoveringButton)
            {
                var spawnBrowserState = BrowserState.None;
                // Check if we open a browser
                if (mBrowserState == BrowserState.None)
                {
                    if (mHoveredCard != null)
                    {
                        if (mHoveredCard.CardInstance.Zone == CardInstanceZoneType.Archives)
                        {
                            spawnBrowserState = BrowserState.Archives;
                        }

                        if (mHoveredCard.CardInstance.Zone == CardInstanceZoneType.Heap)
                        {
                            spawnBrowserState = BrowserState.Heap;
                        }
                    }

                    if (mStackCardBacks.Any(c => c.GetRect().Contains(cursorPlanePosition)))
                    {
                        spawnBrowserState = BrowserState.Stack;
                    }

                    if (mHoveredServer != null && mHoveredCard == null && mLocalCardFan.HoveredCard == null &&
                        mHoveredServer.ServerType == ServerType.RnD)
                    {
                        spawnBrowserState = BrowserState.RnD;
                    }
                }

                if (spawnBrowserState != BrowserState.None)
                {
                    mBrowserState = spawnBrowserState;
                    shouldRepopulateNow = true;
                }
                else if (mLocalCardFan.HoveredCard != null)
                {
                    var clickedId = mLocalCardFan.HoveredCard.CardInstance.InstanceId;
                    if (mDecisionRequest is ChooseCardsRequest ccr)
                    {
                        if (ccr.OptionIds.Any(id => id == clickedId))
                        {
                            // A choice counts as multiple for install-trash reasons, when more
                            // than one card may be chosen, or when no maximum is given and several
                            // options exist. For example, MaxToChoose 0 with 3 options toggles
                            // membership, while 0 with 1 option publishes at once.
                            var isMultiSelection = ccr.Reason == ChooseCardsRequestReason.InstallTrash ||
                                                   ccr.MaxToChoose > 1 ||
                                                   (ccr.MaxToChoose == 0 && ccr.OptionIds.Count > 1);
                            var isSingleSelectionChoice = ccr.MaxToChoose == 1 || (ccr.MaxToChoose == 0 && ccr.OptionIds.Count == 1);
                            if (isMultiSelection)
                            {
                                // Can select multiple
                                if (mCurrentMultiselectionChoices.Contains(clickedId))
                                {
                                    mCurrentMultiselectionChoices.Remove(clickedId);
                                }
                                else
                                {
                                    mCurrentMultiselectionChoices.Add(clickedId);
                                }
                            }
                            else if(isSingleSelectionChoice)
                            {
                                // Immediately publish a single selection

                                PublishResponse(new ChooseCardsResponse
                                {
                                    ChosenCards = new List<int> {clickedId}
                                });
                            }
                            else if (ccr.MaxToChoose != 0 || ccr.OptionIds.Count != 0)
                            {
                                Asserts.Unreachable();
                            }
                        }
                    }
                }
                else if (mHoveredCard != null)
                {
                    // Board clicks follow the same choice rules as hand clicks. The same click can
                    // also fire card actions or an access choice.
                    var clickedId = mHoveredCard.CardInstance.InstanceId;
                    if (mDecisionRequest is ChooseCardsRequest ccr)
                    {
                        if (ccr.OptionIds.Any(id => id == clickedId))
                        {
                            var isMultiSelection = ccr.Reason == ChooseCardsRequestReason.InstallTrash ||
                                                   ccr.MaxToChoose > 1 ||
                                                   (ccr.MaxToChoose == 0 && ccr.OptionIds.Count > 1);
                            var isSingleSelectionChoice = ccr.MaxToChoose == 1 || (ccr.MaxToChoose == 0 && ccr.OptionIds.Count == 1);
                            if (isMultiSelection)
                            {
                                // Can select multiple
                                if (mCurrentMultiselectionChoices.Contains(clickedId))
                                {
                                    mCurrentMultiselectionChoices.Remove(clickedId);
                                }
                                else
                                {
                                    mCurrentMultiselectionChoices.Add(clickedId);
                                }
                            }
                            else if(isSingleSelectionChoice)
                            {
                                // Immediately publish a single selection

                                PublishResponse(new ChooseCardsResponse
                                {
                                    ChosenCards = new List<int> {clickedId}
                                });
                            }
                            else if (ccr.MaxToChoose != 0 || ccr.OptionIds.Count != 0)
                            {
                                Asserts.Unreachable();
                            }
                        }
                    }
                    
                    if (mDecisionRequest is AvailableActionsRequest aarForCard)
                    {
                        // When a card has several actions, the steal, trash and return actions for
                        // the accessed card are dropped, since the action panel offers them as
                        // buttons. A single remaining action of a click-type is published
                        // directly. Install and play actions wait for a drop.
                        var possibles = GetActionsForCard(mHoveredCard.CardInstance);

                        // Filter out card actions we'll do a custom UI for
                        if (possibles.Count > 1)
                        {
                            possibles = possibles.Where(aam => aam.Type != PlayerActionType.StealAccessedCard &&
                                                                      aam.Type != PlayerActionType.BasicAccessTrash &&
                                                                      aam.Type != PlayerActionType.ReturnAccessedCard)
                                .ToList();
                        }

                        if (possibles.Count == 1)
                        {
                            switch (possibles[0].Type)
                            {
                                case PlayerActionType.PlayEventOrOp:
                                case PlayerActionType.InstallRunner:
                                case PlayerActionType.InstallCorp:
                                    // Handled when the card is dragged onto something else
                                    break;
                                case PlayerActionType.Advance:
                                case PlayerActionType.TagTrash:
                                case PlayerActionType.Activate:
                                case PlayerActionType.Rez:
                                case PlayerActionType.Score:
                                case PlayerActionType.BasicAccessTrash:
                                case PlayerActionType.StealAccessedCard:
                                case PlayerActionType.ReturnAccessedCard:
                                case PlayerActionType.SelectTrigger:
                                    PublishResponse(new AvailableActionsResponse
                                    {
                                        ChosenAction = possibles[0]
                                    });
                                    break;
                                default:
                                    Asserts.Unreachable();
                                    break;
                            }
                        }
                        else if (possibles.Count > 1)
                        {
                            // Several actions open the ability picker, unless they are all
                            // installs or all plays, which are resolved by dragging.
                            var allInstallActions = possibles.All(a =>
                                a.Type == PlayerActionType.InstallRunner || a.Type == PlayerActionType.InstallCorp);
                            var allPlayActions = possibles.All(a => a.Type == PlayerActionType.PlayEventOrOp);
                            if (!allInstallActions && !allPlayActions)
                            {
                                var labels = possibles.Select(a => GetCardActionTooltipText(a, mHoveredCard.CardInstance)).ToList();
                                var cardImage =  mImageCache.GetCardImageOrNull(mHoveredCard.CardInstance.Info);
                                AbilityPickerHud.DisplayCardActions(possibles, labels, cardImage);
                                AbilityPickerHud.ActionChosen = a =>
                                {
                                    PublishResponse(new AvailableActionsResponse
                                    {
                                        ChosenAction = a
                                    });
                                };
                            }
                        }
                    }
                    
                    if (mDecisionRequest is ChooseNextAccessRequest chnar)
                    {
                        // Clicking a known card during access sends that card. Clicking the corp
                        // identity sends a next-HQ access.
                        if (chnar.KnownCardIds.Contains(clickedId))
                        {
                            PublishResponse(new ChooseNextAccessResponse
                            {
                                ChoiceType = NextAccessChoiceType.KnownCard,
                                KnownCardId = clickedId
                            });
                        }

                        var corpCard = mCardObjectCache.GetCardObjectOrNull(mDisplayedGameState.CorpId.InstanceId);
                        if (mHoveredCard == corpCard)
                        {
                            PublishResponse(new ChooseNextAccessResponse
                            {
                                ChoiceType = NextAccessChoiceType.NextHQ,
                            });
                        }
                    }
                }


                // Check if it's a double click
                var attemptDoubleClick = Time.time - mLastClickTime < 0.3f;

                // See if that could count as a drag
                var approxClick = delta.magnitude < 10.0f;

                var isDoubleClick = attemptDoubleClick && (approxClick || 
                                                           (Touch && mLastClickedCard == mHoveredCard) || 
                                                           (Touch && mClickedObject == mHoveredObject));
                mPressHeldCard = mHoveredCard;

                mLastClickedCard = mHoveredCard;
                mLastClickPosition = Input.mousePosition;
                mLastClickTime = Time.time;
                if (isDoubleClick)
                {
                    if (mHoveredCard != null)
                    {
                        Debug.LogWarning("Double click doesn't do anything right now");
                    }
                    else if (mHoveredObject != NonCardObject.None)
                    {
                        Debug.LogWarning("Double click doesn't do anything right now");
                    }
                }
                else
                {
                    if (mHoveredCard != null)
                    {
                        mLastClickedCard = mHoveredCard;
                    }
                    else if (mHoveredObject != NonCardObject.None)
                    {
                        mClickedObject = mHoveredObject;
                    }
                }
            }


            if (mDraggedCard != null)
            {
                mDraggedCard.gameObject.SetActive(true);
                // The dragged card follows the cursor 0.3 in front of the board plane. Candidates
                // within 0.3 (half-height previews) or 0.5 turn red and grow 1.4 times; the rest
                // are green at base scale.
                var intersection = cursorPlanePosition - Vector3.forward * 0.3f;
                mDraggedCard.transform.position = intersection;

                var choiceMade = false;
                foreach (var candidate in mInstallActionCandidateLocations)
                {
                    var radius = candidate.BaseScale.y < 0.9f ? 0.3f : 0.5f; 
                    delta = candidate.CandidatePreview.transform.position - mDraggedCard.transform.position;
                    close = delta.magnitude < radius;
                    if (close)
                    {
                        candidate.CandidatePreview.GetComponent<Renderer>().material.color = Color.red;
                        candidate.CandidatePreview.transform.localScale = candidate.BaseScale * 1.4f;
                        if (mDraggedCard.CardInstance.Info.Type == CardType.Agenda && candidate.BaseScale.y < 0.9f && !candidate.FaceUpChoice)
                        {
                            choiceMade = true;
                        }
                    }
                    else
                    {
                        candidate.CandidatePreview.GetComponent<Renderer>().material.color = Color.green;
                        candidate.CandidatePreview.transform.localScale = candidate.BaseScale;
                    }
                }

                // An agenda hovering over its face-down target is turned 180 degrees to show the
                // card face down, and shown face up otherwise.
                if (mDraggedCard.CardInstance.Info.Type == CardType.Agenda)
                {
                    mDraggedCard.FlipRotation = choiceMade ? 180.0f : 0.0f;
                }
            }

            // Release clears the held card. A drag with no resulting action returns cards to the
            // layout and the fan card to the fan. A drag with an action publishes it and keeps the
            // card at its drop point. Preview targets are destroyed either way.
            if (Input.GetMouseButtonUp(0))
            {
                // We're releasing our held-but-not-dragged card
                mPressHeldCard = null;

                if (mDraggedCard != null)
                {
                    // If we got an action to return
                    var actionResponse = GetActionResponseForDroppedCard();
                    if (actionResponse == null)
                    {
                        mAnimationController.MoveCardsToDisplayState(mDisplayState, mCardObjectCache, mDisplayedGameState);
                        if (fanCardToReturn != null)
                        {
                            mCardObjectCache.GetCardObjectOrNull(fanCardToReturn.CardInstance.InstanceId).gameObject.SetActive(false);
                            mLocalCardFan.Return(fanCardToReturn);
                        }
                    }
                    else
                    {
                        mDroppedCardTileAwaitingResponse = mDraggedCard;
                        PublishResponse(actionResponse);
                    }


                    foreach (var candidate in mInstallActionCandidateLocations)
                    {
                        Destroy(candidate.CandidatePreview);
                    }
                    mInstallActionCandidateLocations.Clear();

                    mDraggedCard = null;
                }
                else if (fanCardToReturn != null)
                {
                    mCardObjectCache.GetCardObjectOrNull(fanCardToReturn.CardInstance.InstanceId).gameObject.SetActive(false);
                    mLocalCardFan.Return(fanCardToReturn);
                }
            }

            // Drawn after input so buttons and frames match this frame's state. A repopulate asked
            // for by a click runs last, so the browser it opens shows this frame.
            DrawUI();
            ShowActionTooltipForHoveredCard();

            if (shouldRepopulateNow)
                Populate(mDisplayedGameState);
        }
    }

    /// <summary>
    /// Actions whose first card is this one, plus, for the card being accessed, every steal, trash
    /// and return action whatever its card id. Returns null unless the current request is an
    /// AvailableActionsRequest.
    /// </summary>
    private List<AvailableActionModel> GetActionsForCard(ClientCardInstance card)
    {
        List<AvailableActionModel> possibles = null;
        if (mDecisionRequest is AvailableActionsRequest aarForCard)
        {
            possibles = aarForCard.Actions.Where(aa => aa.Card1Id == card.InstanceId).ToList();

            // Card actions during access
            if (mDisplayedGameState.AccessedCard == card)
            {
                foreach (var action in aarForCard.Actions)
                {
                    var type = action.Type;
                    if (type == PlayerActionType.StealAccessedCard || type == PlayerActionType.BasicAccessTrash ||
                        type == PlayerActionType.ReturnAccessedCard)
                    {
                        possibles.Add(action);
                    }
                }
            }
        }

        return possibles;
    }

    /// <summary>
    /// Tooltip for the hovered card. It is hidden when there are no eligible actions, or when every
    /// action is an install or every action is a play, since those are dragged. One action shows
    /// its label; several show a count and a click hint, centred.
    /// </summary>
    private void ShowActionTooltipForHoveredCard()
    {
        List<AvailableActionModel> possibles = null;
        if (mHoveredCard != null)
        {
            possibles = GetActionsForCard(mHoveredCard.CardInstance);
        }

        if (possibles == null)
        {
            mCardAbilityTip.SetActive(false);
        }
        else
        {
            possibles = GetActionsForCard(mHoveredCard.CardInstance);

            // These two flags are computed before the access actions are filtered out. An empty
            // list makes both All tests true, so no tooltip is shown for it.
            var allInstallActions = possibles.All(a => a.Type == PlayerActionType.InstallRunner || a.Type == PlayerActionType.InstallCorp);
            var allPlayActions = possibles.All(a => a.Type == PlayerActionType.PlayEventOrOp);

            // Filter out card actions we're doing a custom UI for
            if (possibles.Count > 1)
            {
                possibles = possibles?.Where(aam => aam.Type != PlayerActionType.StealAccessedCard &&
                                                    aam.Type != PlayerActionType.BasicAccessTrash &&
                                                    aam.Type != PlayerActionType.ReturnAccessedCard)
                    .ToList();
            }

            if (possibles == null || possibles.Count == 0)
            {
                mCardAbilityTip.SetActive(false);
            } else {

                if (!allInstallActions && !allPlayActions)
                {
                    if (possibles.Count == 1)
                    {
                        var text = GetCardActionTooltipText(possibles.Single(), mHoveredCard.CardInstance);
                        ShowCardAbilityTooltip(mHoveredCard, text);
                    }
                    else
                    {
                        ShowCardAbilityTooltip(mHoveredCard, $"{possibles.Count} abilities\n\n<color=\"grey\">(Click to choose one)</color>", forceCenter: true);
                    }
                }
            } 
        }
    }

    /// <summary>
    /// Per-frame decorations. Cards get opponent-knowledge and access icons, browse and select
    /// flags. DrawUI also places the card preview, the run indicator and frames, the run server
    /// outline, and all world-space and panel buttons for the current request.
    /// </summary>
    private void DrawUI()
    {
        foreach (var card in mCardObjectCache.GetAllCards())
        {
            // The icon marks cards the opponent knows about but cannot currently see.
            var isVisibleToOpponent = card.CardInstance.IsVisibleToPlayer(mViewSide.GetOpponent());
            var isKnownToOpponent = card.CardInstance.IsKnownToPlayer(mViewSide.GetOpponent());
            card.EnableVisibleToOtherPlayerIcon(isKnownToOpponent && !isVisibleToOpponent);

            // Accessed cards show the accessed icon, except in HQ and R&D where it is cleared.
            // Installed corp cards still accessible in the run show the unaccessed icon.
            if (mDisplayedGameState.AllAccessedCards.Contains(card.CardInstance))
            {
                if ((card.CardInstance.Zone == CardInstanceZoneType.HQ || card.CardInstance.Zone == CardInstanceZoneType.RnD))
                {
                    // Already accessed, don't need an icon let's remove it before someone gets confused
                    card.SetAccessIcon(CardObject.AccessIconType.None, 0);
                } else {
                    card.SetAccessIcon(CardObject.AccessIconType.Accessed, 0);
                }
            }
            else if (card.CardInstance.Zone == CardInstanceZoneType.CorpInstalled &&
                mDisplayedGameState.AllAccessableCards.Contains(card.CardInstance))
            {
                card.SetAccessIcon(CardObject.AccessIconType.Unaccessed, 0);
            }
            else
            {
                card.SetAccessIcon(CardObject.AccessIconType.None, 0);
            }

            card.Browsed = card.CardInstance.Zone == CardInstanceZoneType.Archives &&
                           mBrowserState == BrowserState.Archives ||
                           card.CardInstance.Zone == CardInstanceZoneType.Heap && mBrowserState == BrowserState.Heap;
            card.Selected = mCurrentMultiselectionChoices.Contains(card.CardInstance.InstanceId) ;
           
            card.Refresh(card.CardInstance);
        }

        // Converts the hovered card's screen position into the preview camera's orthographic space
        // and places the preview 1 unit to its right. If it would cross 85% of the width it goes 1
        // unit left instead. For example, with width 10 and x at 0.9 of the screen: x = 5, 5.5 >
        // 3.5, so x becomes 3. y is clamped 0.7 inside the edges.
        if (mHoveredCard != null)
        {
            var cameraComponent = GameObject.Find("CardPreviewCamera").GetComponent<Camera>();
            var width = cameraComponent.orthographicSize * 2.0f * cameraComponent.aspect;
            var height = cameraComponent.orthographicSize * 2.0f;
            var screenPos = mLayoutCamera.WorldToScreenPoint(mHoveredCard.transform.position);
            var normalized = new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height);
            var x = -width / 2.0f + normalized.x * width + 1.0f; //+1 for card height
            var y = -height / 2.0f + normalized.y * height;

            // Don't pop off right side of the screen
            var likelyCardWidth = 0.5f; 
            if (x + likelyCardWidth > width / 2.0f - 0.15f * width)
            {
                x = -width / 2.0f + normalized.x * width - 1.0f; 
            }

            var approxMinCardTitleHeight = 0.7f;
            y = Mathf.Clamp(y, -height / 2.0f + approxMinCardTitleHeight, height / 2.0f - approxMinCardTitleHeight);

            mCardPreview.transform.localPosition = new Vector3(x, y, 1.0f);
        }

        var corpCard = mCardObjectCache.GetCardObjectOrNull(mDisplayedGameState.CorpId.InstanceId);
        var lastRndCard = mRnDCardBacks.Last();

        // With no run, or no run server, every run decoration and identity and R&D access icon is
        // cleared.
        if (mDisplayedGameState.RunState == RunState.None || mDisplayedGameState.RunServer == null)
        {
            mRunLocationObj.SetActive(false);
            mBreachFrame.SetActive(false);
            SetCardWithEncounterFrame(null, false);
            SetCardWithAccessFrame(null);
            corpCard.SetAccessIcon(CardObject.AccessIconType.None, 0);
            lastRndCard.SetAccessIcon(CardObject.AccessIconType.None, 0);
        }
        else
        {
            var remaining = mDisplayedGameState.IceRemainingInRun;
            var isEncountering = mDisplayedGameState.EncounteredCard != null;
            var isApproachingIce = mDisplayedGameState.RunState == RunState.ApproachIce_Window_RezIce ||
                                   mDisplayedGameState.RunState == RunState.ApproachIce_Trigger_ApproachIce;
            var isApproachingServer = mDisplayedGameState.RunState == RunState.Movement_Trigger_ApproachServer;
            var isInMovement = mDisplayedGameState.RunState == RunState.Movement_Trigger_PassIce ||
                               mDisplayedGameState.RunState == RunState.Movement_PaidAbility1 ||
                               mDisplayedGameState.RunState == RunState.Movement_JackOut ||
                               mDisplayedGameState.RunState == RunState.RunnerEncountersIce &&
                               mDisplayedGameState.EncounteredCard == null;
            var isServerSelectionPending =
                mDisplayedGameState.RunState == RunState.Movement_PaidAbility2;
            var isBreaching = mDisplayedGameState.RunState == RunState.Success_Breach &&
                              mDisplayedGameState.BreachServer != null;

            // Picks the ice to mark from the count still ahead. An encounter uses the encountered
            // card. Approaching, or server selection with ice left, uses Ice[remaining - 1].
            // Movement uses Ice[remaining - 2]. For example, with remaining 2, approaching marks
            // Ice[1] and movement marks Ice[0].
            ClientCardInstance cardInstance = null;
            CardObject cardObject = null;
            if (isEncountering)
            {
                cardInstance = mDisplayedGameState.EncounteredCard;
            }
            else if (isApproachingIce || (isServerSelectionPending && remaining > 0))
            {
                cardInstance = mDisplayedGameState.RunServer.Ice[remaining - 1];
            }
            else if (isInMovement && remaining > 1)
            {
                cardInstance = mDisplayedGameState.RunServer.Ice[remaining - 2];
            }

            if (cardInstance != null)
            {
                cardObject = mCardObjectCache.GetCardObjectOrNull(cardInstance.InstanceId);
            }


            // Poke glows around protecting ice
            if (isEncountering)
            {
                // The encounter frame is marked safe when every subroutine is broken.
                SetCardWithEncounterFrame(cardObject, mDisplayedGameState.BrokenSubroutines.AllTrue());
            }
            else
            {
                SetCardWithEncounterFrame(null, false);
            }

            // Run location arrow
            if (cardObject == null && (isApproachingServer || isInMovement || isServerSelectionPending))
            {
                mRunLocationObj.SetActive(true);
                var serverRect = mDisplayState.GetServerContentRect(mDisplayedGameState.RunServer);
                var top = mViewSide == PlayerSide.Corporation ? serverRect.yMax + 0.05f : serverRect.yMin - 0.05f;
                mRunLocationObj.transform.position = new Vector3(serverRect.center.x, top,
                    RunIndicatorElevation);
                mRunLocationObj.transform.localScale = new Vector3(serverRect.width + 0.1f, 0.1f, 1.0f);
            }
            else if (cardObject != null && (isApproachingIce || isInMovement || isServerSelectionPending))
            {
                mRunLocationObj.SetActive(true);
                var cardRect = cardObject.GetRect();
                var top = mViewSide == PlayerSide.Corporation ? cardRect.yMax + 0.05f : cardRect.yMin - 0.05f;
                mRunLocationObj.transform.position = new Vector3(cardRect.center.x, top,
                    RunIndicatorElevation);
                mRunLocationObj.transform.localScale = new Vector3(cardRect.width + 0.1f, 0.1f, 1.0f);
            }
            else
            {
                mRunLocationObj.SetActive(false);
            }


            if (mDisplayedGameState.AccessedCard != null)
            {
                var cardObj = mCardObjectCache.GetCardObjectOrNull(mDisplayedGameState.AccessedCard.InstanceId);
                SetCardWithAccessFrame(cardObj);
            }
            else
            {
                SetCardWithAccessFrame(null);
            }

            // During a breach of Archives the random-access counter goes on the corp identity
            // card; during a breach of R&D it goes on the last pooled R&D back. Both switch to the
            // accessed icon at zero.
            if (isBreaching)
            {
                if (isBreaching && mDisplayedGameState.BreachServer.ServerType == ServerType.Archives)
                {
                    if (mDisplayedGameState.NumberOfRandomAccessesRemaining > 0)
                    {
                        corpCard.SetAccessIcon(CardObject.AccessIconType.Unaccessed,
                            mDisplayedGameState.NumberOfRandomAccessesRemaining);
                    }
                    else
                    {
                        corpCard.SetAccessIcon(CardObject.AccessIconType.Accessed, 0);
                    }
                }

                if (isBreaching && mDisplayedGameState.BreachServer.ServerType == ServerType.RnD)
                {
                    if (mDisplayedGameState.NumberOfRandomAccessesRemaining > 0)
                    {
                        lastRndCard.SetAccessIcon(CardObject.AccessIconType.Unaccessed,
                            mDisplayedGameState.NumberOfRandomAccessesRemaining);
                    }
                    else
                    {
                        lastRndCard.SetAccessIcon(CardObject.AccessIconType.Accessed, 0);
                    }
                }


                // The breach frame covers the breach area grown by 0.055 on every side.
                var area = mDisplayState.GetBreachArea(mDisplayedGameState.BreachServer);
                area = UnityUtilities.OffsetRectSides(area, 0.055f);
                mBreachFrame.SetActive(true);
                mBreachFrame.transform.position = area.center;
                ((RectTransform) mBreachFrame.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    area.height);
                ((RectTransform) mBreachFrame.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    area.width);
            }
            else
            {
                mBreachFrame.SetActive(false);
            }
        }


        // Builds the run outline polygon. It starts at the server edge with corners cut by 0.1,
        // then wraps the combined rectangle of the server's ice when there is ice, or closes
        // straight across the far side when there is none. The corner order mirrors with the view
        // side.
        if (mDisplayedGameState.RunServer != null)
        {
            mServerArea.gameObject.SetActive(true);
            mServerBorder.gameObject.SetActive(true);
            var ar = mDisplayState.GetBreachArea(mDisplayedGameState.RunServer);
            float aXmin = ar.xMin, aXmax = ar.xMax, aYmax = ar.yMax, aYmin = ar.yMin;
            var buffer = 0.1f;
            var corners = new List<Vector2>();
            if (mViewSide == PlayerSide.Corporation)
            {
                corners.Add(new Vector2(aXmin - buffer, aYmin));
                corners.Add(new Vector2(aXmin, aYmin - buffer));
                corners.Add(new Vector2(aXmax, aYmin - buffer));
                corners.Add(new Vector2(aXmax + buffer, aYmin));
            }
            else
            {
                corners.Add(new Vector2(aXmax + buffer, aYmax));
                corners.Add(new Vector2(aXmax, aYmax + buffer));
                corners.Add(new Vector2(aXmin, aYmax + buffer));
                corners.Add(new Vector2(aXmin - buffer, aYmax));
            }

            if (mDisplayedGameState.RunServer.Ice.Any())
            {
                var iceRects = new List<Rect>();

                foreach (var icecard in mDisplayedGameState.RunServer.Ice)
                {
                    var cardObject = mCardObjectCache.GetCardObjectOrNull(icecard.InstanceId);
                    var iceRect = cardObject.GetRect();
                    iceRects.Add(iceRect);
                }

                var combinedRect = UnityUtilities.GetCombinedRect(iceRects);
                var icMinX = combinedRect.xMin;
                var icMaxX = combinedRect.xMax;
                var icMaxY = combinedRect.yMax;
                var icMinY = combinedRect.yMin;

                if (mViewSide == PlayerSide.Corporation)
                {
                    corners.Add(new Vector2(aXmax + buffer, icMinY - buffer));
                    corners.Add(new Vector2(icMaxX + buffer, icMinY));
                    corners.Add(new Vector2(icMaxX + buffer, icMaxY + buffer));
                    corners.Add(new Vector2(icMinX - buffer, icMaxY + buffer));
                    corners.Add(new Vector2(icMinX - buffer, icMinY));
                    corners.Add(new Vector2(aXmin - buffer, icMinY - buffer));
                }
                else
                {
                    corners.Add(new Vector2(aXmin - buffer, icMaxY + buffer));
                    corners.Add(new Vector2(icMinX - buffer, icMaxY));
                    corners.Add(new Vector2(icMinX - buffer, icMinY - buffer));
                    corners.Add(new Vector2(icMaxX + buffer, icMinY - buffer));
                    corners.Add(new Vector2(icMaxX + buffer, icMaxY));
                    corners.Add(new Vector2(aXmax + buffer, icMaxY + buffer));
                }
            }
            else
            {
                if (mViewSide == PlayerSide.Corporation)
                {
                    corners.Add(new Vector2(aXmax + buffer, aYmax + buffer));
                    corners.Add(new Vector2(aXmin - buffer, aYmax + buffer));
                }
                else
                {
                    corners.Add(new Vector2(aXmin - buffer, aYmin - buffer));
                    corners.Add(new Vector2(aXmax + buffer, aYmin - buffer));
                }
            }

            mServerArea.SetPoints(corners);

            mServerBorder.SetPoints(corners);
        }
        else
        {
            mServerArea.gameObject.SetActive(false);
            mServerBorder.gameObject.SetActive(false);
        }

        // Run buttons are placed 0.2 beyond the server edge facing the viewer. They are 0.2 high;
        // their width is left as set on the pooled button.
        mNextUnusedButton = 0;
        if (mDecisionRequest is AvailableActionsRequest aar)
        {
            foreach (var aa in aar.Actions)
            {
                if (aa.Type == PlayerActionType.Run)
                {
                    var server = mDisplayState.GetServerRect(aa.ServerId);
                    var y = mViewSide == PlayerSide.Runner ? server.yMin - 0.2f : server.yMax + 0.2f;

                    var button = GetOrCreateButton(mNextUnusedButton);
                    button.gameObject.SetActive(true);
                    var pos = new Vector3(server.xMin + server.width * 0.5f, y, -ButtonElevation);
                    button.transform.position = pos;
                    ((RectTransform) button.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.2f);


                    button.onClick.RemoveAllListeners();
                    button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Run";
                    button.interactable = true;
                    button.onClick.AddListener(() =>
                    {
                        PublishResponse(new AvailableActionsResponse
                        {
                            ChosenAction = aa
                        });
                    });
                    mNextUnusedButton += 1;
                }
            }
        }

        if (mDecisionRequest is SelectServerRequest ssr)
        {
            for (var i = 0; i < ssr.OptionIds.Count; i++)
            {
                var serverId = ssr.OptionIds[i];
                var server = mDisplayState.GetServerRect(serverId);
                var y = mViewSide == PlayerSide.Runner ? server.yMin - 0.2f : server.yMax + 0.2f;
                var anchoredPositioning =
                    new Vector3(server.xMin + server.width * 0.5f, y, -ButtonElevation);
                // Select buttons come from the same pool, one per server option. Each is enabled
                // from EnabledOptions at the same index, so the two lists must be the same length.
                PositionButtonFromPool("Select", () =>
                {
                    PublishResponse(new SelectServerResponse
                    {
                        Choice = serverId
                    });
                }, anchoredPositioning, 1.0f, 0.2f).interactable = ssr.EnabledOptions[i];
            }
        }

        if (mDecisionRequest is ChooseCardsRequest cr)
        {
            // Install-trash choices get a Confirm Install button above the pending card, so
            // mPendingCardPlacement must be set for that card. The button is enabled only when the
            // selection count is within bounds and every constraint sum fits.
            if (cr.Reason == ChooseCardsRequestReason.InstallTrash)
            {
                var button = GetOrCreateButton(mNextUnusedButton);
                button.gameObject.SetActive(true);

                var r = mCardObjectCache.GetCardObjectOrNull(mPendingCardPlacement.CardId).GetRect();
                var pos = new Vector3(r.xMin + r.width * 0.5f, r.yMax + 0.2f, -ButtonElevation);
                button.transform.position = pos;
                ((RectTransform) button.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.2f);

                button.onClick.RemoveAllListeners();
                button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Confirm Install";
                var validTrashCount = mCurrentMultiselectionChoices.Count >= cr.MinToChoose &&
                                      mCurrentMultiselectionChoices.Count <= cr.MaxToChoose;
                var validPlacement = true;
                if (cr.Constraints?.Count  > 0)
                {
                    // Each constraint sums the weights of the selected options. For example,
                    // weights [1, 2, 0] with options 0 and 1 selected give 3, valid if MinimumSum
                    // ≤ 3 ≤ MaximumSum.
                    var sums = new int[cr.Constraints.Count];
                    for (var i = 0; i < cr.OptionIds.Count; i++)
                    {
                        var cardId = cr.OptionIds[i];
                        if (mCurrentMultiselectionChoices.Contains(cardId))
                        {
                            for (var j = 0; j < cr.Constraints.Count; j++)
                            {
                                sums[j] += cr.Constraints[j].Weights[i];
                            }
                        }
                    }

                    for (var j = 0; j < cr.Constraints.Count; j++)
                    {
                        validPlacement &=  sums[j] >= cr.Constraints[j].MinimumSum && sums[j] <= cr.Constraints[j].MaximumSum;
                    } 
                }

                button.interactable = validTrashCount && validPlacement;
                button.onClick.AddListener(() =>
                {
                    PublishResponse(new ChooseCardsResponse
                    {
                        ChosenCards = new List<int>(mCurrentMultiselectionChoices)
                    });
                });
                mNextUnusedButton += 1;
            }
            else if (cr.MaxToChoose > 1 || (cr.MaxToChoose == 0 && cr.OptionIds.Count > 1 || cr.MinToChoose == 0))
            {
                var validChoiceCount = mCurrentMultiselectionChoices.Count >= cr.MinToChoose &&
                                       mCurrentMultiselectionChoices.Count <= cr.MaxToChoose;
                var validPlacement = true;
                if (cr.Constraints?.Count  > 0)
                {
                    var sums = new int[cr.Constraints.Count];
                    for (var i = 0; i < cr.OptionIds.Count; i++)
                    {
                        var cardId = cr.OptionIds[i];
                        if (mCurrentMultiselectionChoices.Contains(cardId))
                        {
                            for (var j = 0; j < cr.Constraints.Count; j++)
                            {
                                sums[j] += cr.Constraints[j].Weights[i];
                            }
                        }
                    }

                    for (var j = 0; j < cr.Constraints.Count; j++)
                    {
                        validPlacement &=  sums[j] >= cr.Constraints[j].MinimumSum && sums[j] <= cr.Constraints[j].MaximumSum;
                    } 
                }

                GameObject.Find("ActionPanel").GetComponent<ActionPanel>().ShowActionList(
                    new List<string>() {"Submit"}, new List<Action>
                    {
                        () =>
                        {
                            PublishResponse(new ChooseCardsResponse
                            {
                                ChosenCards = new List<int>(mCurrentMultiselectionChoices)
                            });
                        }
                    }, new List<bool> {validChoiceCount && validPlacement});
            }
        }

        // Pool buttons not placed this frame are hidden, which is what retires last frame's
        // buttons.
        for (var i = mNextUnusedButton; i < mButtons.Count; i++)
        {
            mButtons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Label for an action in tooltips and the picker. Activate uses the card's ability text (or
    /// "Unknown Ability: &lt;id&gt;"), other click actions use their enum name, access and
    /// auto-break actions use fixed words. Anything else reads "not an ability".
    /// </summary>
    private string GetCardActionTooltipText(AvailableActionModel action, ClientCardInstance card)
    {
        switch (action.Type)
        {
            case PlayerActionType.Advance:
            case PlayerActionType.TagTrash:
            case PlayerActionType.Activate:
            case PlayerActionType.Rez:
            case PlayerActionType.Score:
                string message;
                if (action.Type == PlayerActionType.Activate)
                {
                    message = card.AbilityTextMap.ContainsKey(action.AbilityId)
                        ? card.AbilityTextMap[action.AbilityId]
                        : $"Unknown Ability: {action.AbilityId}";
                }
                else
                {
                    message = action.Type.ToString();
                }
                return message;
            case PlayerActionType.StealAccessedCard:
                return "Steal";
            case PlayerActionType.BasicAccessTrash:
                return "Trash";
            case PlayerActionType.ReturnAccessedCard:
                return "Return";
            case PlayerActionType.AutoBreak:
                return "Auto-break";
            case PlayerActionType.AutoPump:
                return "Auto-pump";
            case PlayerActionType.AutoPumpAndBreak:
                return "Auto-pump and break";
            case PlayerActionType.SelectTrigger:
                return "Trigger";
            default:
                return "not an ability";
        }
    }

    /// <summary>
    /// Converts a point 0.1 below the card rect's top edge, at its centre, to viewport space, then
    /// to canvas-local coordinates centred on the screen canvas. Single-line text, or a forced
    /// call, is centred. Height is the text's preferred height plus 33, at least 75.
    /// </summary>
    private void ShowCardAbilityTooltip(CardObject card, string text, bool forceCenter = false)
    {
        mCardAbilityTip.SetActive(true);
        var cardRect = card.GetRect();
        var middleBottom = new Vector2(cardRect.xMin + cardRect.width * 0.5f, cardRect.yMax);
        var point = new Vector2(middleBottom.x,  middleBottom.y - 0.1f);
        var rt = mScreenSpaceCanvas.GetComponent<RectTransform>();
        var screenPos = mLayoutCamera.WorldToViewportPoint(point);
        var x = screenPos.x * rt.sizeDelta.x - rt.sizeDelta.x * 0.5f;
        var y = screenPos.y * rt.sizeDelta.y - rt.sizeDelta.y * 0.5f;

        mCardAbilityTip.transform.localPosition = new Vector2(x, y);
        var tm = mCardAbilityTip.transform.GetComponentInChildren<TextMeshProUGUI>();
        tm.text = text;
        var preferredHeight = tm.preferredHeight;
        
        if (tm.textInfo.lineCount == 1 || forceCenter)
        {
            tm.alignment = TextAlignmentOptions.Center;
        }
        else
        {
            tm.alignment = TextAlignmentOptions.MidlineLeft;
        }
        var finalHeight = preferredHeight + (33f);
        finalHeight = Math.Max(finalHeight, 75);
        ((RectTransform) mCardAbilityTip.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            finalHeight);
    }

    private CardObject mCardObjectWithEncounterFrame = null;
    private CardObject mCardObjectWithAccessFrame = null;

    /// <summary>
    /// Tracks which card shows the encounter frame. Changing card hides the old frame first. Null
    /// clears it. A non-null card shows the frame with the safe flag from the caller.
    /// </summary>
    private void SetCardWithEncounterFrame(CardObject card, bool isSafe)
    {
        if (mCardObjectWithEncounterFrame != card)
        {
            if (mCardObjectWithEncounterFrame != null)
            {
                mCardObjectWithEncounterFrame.HideEncounterFrame();
            }

            mCardObjectWithEncounterFrame = card;
        }

        if (mCardObjectWithEncounterFrame != null)
        {
            card.ShowEncounterFrame(isSafe);
        }
    }

    /// <summary>
    /// Same single-owner tracking as the encounter frame, for the access frame.
    /// </summary>
    private void SetCardWithAccessFrame(CardObject card)
    {
        if (mCardObjectWithAccessFrame != card)
        {
            if (mCardObjectWithAccessFrame != null)
            {
                mCardObjectWithAccessFrame.HideAccessFrame();
            }

            mCardObjectWithAccessFrame = card;
        }

        if (mCardObjectWithAccessFrame != null)
        {
            card.ShowAccessFrame();
        }
    }

    /// <summary>
    /// Clears the request before anything else, so later code this frame sees no decision pending.
    /// It closes any browser with a repopulate, drops hover and drag, then raises ResponseSelected.
    /// </summary>
    private void PublishResponse(DecisionResponse response)
    {
        mDecisionRequest = null;
        if (mBrowserState != BrowserState.None)
        {
            mBrowserState = BrowserState.None;
            Populate(mDisplayedGameState);
        }

        mHoveredCard = null;
        mDraggedCard = null;

        ResponseSelected?.Invoke(response);
    }

    /// <summary>
    /// Works out the action for a dropped card. The candidate target within its radius wins first;
    /// an ICE dropped onto a server with ice, or an upgrade-related placement, also sets a pending
    /// preview. A drop with the card's bottom above y = 0 (draggedOnTrash), or onto a hovered card,
    /// then looks for play and runner install actions with that host, or -1 for none.
    /// </summary>
    private AvailableActionsResponse GetActionResponseForDroppedCard()
    {
        var actionsRequest = mDecisionRequest as AvailableActionsRequest;
        if (actionsRequest == null)
            return null;

        AvailableActionsResponse decisionResponse = null;
        foreach (var candidate in mInstallActionCandidateLocations)
        {
            var radius = candidate.BaseScale.y < 0.9f ? 0.3f :0.5f;
            var delta = candidate.CandidatePreview.transform.position  - mDraggedCard.transform.position;
            var close = delta.magnitude < radius;
            if (close)
            {
                decisionResponse = new AvailableActionsResponse()
                {
                    ChosenAction = candidate.Action
                };
                var server = mDisplayedGameState.GetServerById(candidate.Action.ServerId);
                if (server != null && server.Ice.Count > 0  && mDraggedCard.CardInstance.Info.Type == CardType.ICE)
                {
                    mPendingCardPlacement = new ClientSideCardPreview()
                    {
                        CardId = mDraggedCard.CardInstance.InstanceId, 
                        ServerId = server.ServerId
                    };
                }

                var shouldAllowPickers = mDraggedCard.CardInstance.Info.Type == CardType.Agenda ||
                                         mDraggedCard.CardInstance.Info.Type == CardType.Asset || mDraggedCard.CardInstance.Info.Type == CardType.Upgrade;
                var serverHasTargetableCards = server != null && server.Installed.Count > 0;
                if (serverHasTargetableCards && shouldAllowPickers)
                {
                    var draggedCardIsUpgrade = mDraggedCard.CardInstance.Info.Type == CardType.Upgrade;
                    var serverHasUpgrades = server.Installed.Any(c => c.Info.Type == CardType.Upgrade);
                    if (draggedCardIsUpgrade || serverHasUpgrades)
                    {
                        mPendingCardPlacement = new ClientSideCardPreview()
                        {
                            CardId = mDraggedCard.CardInstance.InstanceId, 
                            ServerId = server.ServerId
                        };
                    }
                }
            }
        }


        var draggedOnTrash = mDraggedCard.GetRect().yMin > 0.0f;
        if (draggedOnTrash || mHoveredCard != null)
        {
            var host = mHoveredCard != null ? mHoveredCard.CardInstance : null;
            var playAction = actionsRequest.Actions.FirstOrDefault(a =>
                a.Type == PlayerActionType.PlayEventOrOp && a.Card1Id == mDraggedCard.CardInstance.InstanceId &&
                a.Card2Id == (host?.InstanceId ?? -1));
            var installRunnerAction = actionsRequest.Actions.FirstOrDefault(a =>
                a.Type == PlayerActionType.InstallRunner && a.Card1Id == mDraggedCard.CardInstance.InstanceId &&
                a.Card2Id == (host?.InstanceId ?? -1));
            // Later matches overwrite earlier ones, so a runner install beats a play, which beats
            // a corp candidate target.
            if (playAction != null)
                decisionResponse = new AvailableActionsResponse {ChosenAction = playAction};
            if (installRunnerAction != null)
            {
                decisionResponse = new AvailableActionsResponse {ChosenAction = installRunnerAction};
                // When the rig already holds a program, an installed runner card is shown at a
                // pending spot with server -1.
                if (mDisplayedGameState.Rig.Any(c => c.Info.Type == CardType.Program))
                {
                    mPendingCardPlacement = new ClientSideCardPreview()
                    {
                        CardId = mDraggedCard.CardInstance.InstanceId, 
                        ServerId = -1
                    };
                }
            }
        }

        return decisionResponse;
    }

    /// <summary>
    /// Gizmos come from the current layout and are drawn only in play mode.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            mDisplayState?.ManualOnDrawGizmos();
        }
    }

    /// <summary>
    /// Debug overlay, shown only while debug tools are on and Left Control is held. It lists the
    /// hovered card's ability texts, the hover fields, and the turn, run and encounter states.
    /// </summary>
    private void OnGUI()
    {
        if (UnityGlobals.EnableDebugTools && Input.GetKey(KeyCode.LeftControl))
        {
            if (mDisplayedGameState == null)
                return;

            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();
            GUILayout.Space(300);
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            if (mHoveredCard != null)
            {
                foreach (var pair in mHoveredCard.CardInstance.AbilityTextMap)
                {
                    GUILayout.Label(
                        $"{pair.Key}: {pair.Value}");
                }

                GUILayout.Label("");
            }

            GUILayout.Label("Hovered Server = " + (mHoveredServer != null
                ? mHoveredServer.ToString()
                : "null"));

            GUILayout.Label("Hovered Card = " + (mHoveredCard != null
                ? mHoveredCard.CardInfo.Title
                : "null"));

            GUILayout.Label("Remote Target Hovered = " + (mRemoteTargetHovered != null
                ? mRemoteTargetHovered.ToString()
                : "null"));

            GUILayout.Label("Hovered Object = " + mHoveredObject);

            GUILayout.Label(
                $"{mDisplayedGameState.TurnState}|{mDisplayedGameState.RunState}|{mDisplayedGameState.EncounterState}");
            GUILayout.EndArea();
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }
    }
}
