/*
 * Holds the scene references for one face of a card and exposes setters that switch child objects
 * on or off and write TextMeshPro text. Most setters keep the last applied value in a field and
 * touch the scene only when a new value differs, so repeated calls with the same state are cheap.
 * HideStats switches the stat, name, counter, access and selection objects off and resets the
 * matching visibility, counter and access caches to defaults, so the next setter call redraws.
 * Awake hides the other-player icon and the counter, and Start writes the cached stat numbers into
 * their texts.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

// Container for display objects on a card
// Card screen object will have two CardForms (one for front, one for back)
public class CardForm : MonoBehaviour
{
    // Chunky list of references
    [SerializeField] GameObject mCollider;
    [SerializeField] Transform mFrontImage;
    [SerializeField] Transform mBackImage;
    [SerializeField] Transform mFrontImageScaleContainer;
    [SerializeField] Transform mBackImageScaleContainer;
    [SerializeField] Transform mLeftName;
    [SerializeField] Transform mRightName;
    [SerializeField] Transform mCost;
    [SerializeField] Transform mStrength;
    [SerializeField] Transform mAgendaPoints;
    [SerializeField] Transform mAdvancementCost;
    [SerializeField] Transform mTrashCost;
    [SerializeField] HostedCounter mCounter;
    [SerializeField] Transform mVisibleToOtherPlayerIcon;
    [SerializeField] Transform mSelectedFrame;
    [SerializeField] Transform mAccessedFolder;
    [SerializeField] Transform mUnaccessedFolder;
    [SerializeField] EncounterFrame mEncounterFrame;
    [SerializeField] GameObject mAccessFrame;
    [SerializeField] Transform mTrashOverlay;

    // Subtypes
    [SerializeField] Transform mSentry;
    [SerializeField] Transform mBarrier;
    [SerializeField] Transform mCodeGate;
    [SerializeField] Transform mNone;  // LEGACY: Was used to keep allocated space for subtypes for consistency. Kept active if no other subtypes were active

    // Highlights for random card features
    // Hover
    [SerializeField] GameObject mHighlight_Action;
    [SerializeField] GameObject mHighlight_Target;
    [SerializeField] GameObject mHighlight_Nonsuggested;
    [SerializeField] GameObject mHighlight_Hover;
    // Face-down versions
    [SerializeField] GameObject mHighlight_Action_Back;
    [SerializeField] GameObject mHighlight_Target_Back;
    [SerializeField] GameObject mHighlight_Nonsuggested_Back;
    [SerializeField] GameObject mHighlight_Hover_Back;

    // Window texts
    [SerializeField] TextMeshPro mAdvancementCostText;
    [SerializeField] TextMeshPro mTrashCostText;
    [SerializeField] TextMeshPro mAgendaPointsText;
    [SerializeField] TextMeshPro mCostText;
    [SerializeField] TextMeshPro mStrengthText;
    [SerializeField] TextMeshPro mUnaccessedFolderText;

    [SerializeField] TextMeshPro mLeftNameText;
    [SerializeField] TextMeshPro mRightNameText;

    /// <summary>
    /// These three fields together form the key SetCounters compares against, so the counter is
    /// rebuilt only when the chosen counter kind or its amount changes.
    /// </summary>
    bool mHasCredits = false;
    CounterType mCounterType = CounterType.None;
    int mCreditOrCounterAmount = 0;

    /// <summary>
    /// Starts at 1.0, so a first SetSaturation(1.0f) is treated as no change and leaves the
    /// materials untouched.
    /// </summary>
    float mSaturation = 1.0f;

    /// <summary>
    /// Each flag starts false and is compared by its SetXVisible method; if a stat object starts
    /// active in the prefab, SetXVisible(false) sees no change and leaves it shown until a true
    /// call comes first.
    /// </summary>
    bool mStrengthVisible = false;
    bool mCreditCostVisible = false;
    bool mTrashCostVisible = false;
    bool mAgendaPointsVisible = false;
    bool mAdvancementCostVisible = false;

    int mStrengthValue = 0;    // Cached so we can reset text when current visible element changes
    int mCreditCostValue = 0;
    int mTrashCostValue = 0;
    int mAgendaPointsValue = 0;
    int mAdvancementCostValue = 0;

    /// <summary>
    /// Cached pair compared by SetAccessIcon; together they decide whether the folder icons and
    /// count text are rebuilt.
    /// </summary>
    CardObject.AccessIconType mAccessIconType = CardObject.AccessIconType.None;
    int mAccessAmount = 0;

    void Awake()
    {
        mVisibleToOtherPlayerIcon.gameObject.SetActive(false);
        mCounter.gameObject.SetActive(false);
    }

    // Start is called before the first frame update

    void Start()
    {
        // Setters that run before Start also write their text, so this pass mainly makes the texts
        // show the cached numbers (0 by default) in place of whatever the prefab held.
        SetTextIfNotNull(mStrengthText, mStrengthValue.ToString());
        SetTextIfNotNull(mCostText, mCreditCostValue.ToString());
        SetTextIfNotNull(mTrashCostText, mTrashCostValue.ToString());
        SetTextIfNotNull(mAgendaPointsText, mAgendaPointsValue.ToString());
        SetTextIfNotNull(mAdvancementCostText, mAdvancementCostValue.ToString());
    }

    /// <summary>
    /// Resets the visibility, counter and access caches along with the objects, so a later
    /// SetStrengthVisible(true) or SetCounters call is not skipped as unchanged. The cached stat
    /// numbers are not reset, so the texts keep their last values.
    /// </summary>
    public void HideStats()
    {
        mSentry.gameObject.SetActive(false);
        mBarrier.gameObject.SetActive(false);
        mCodeGate.gameObject.SetActive(false);
        mNone.gameObject.SetActive(false);

        mCost.gameObject.SetActive(false);
        mStrength.gameObject.SetActive(false);
        mAgendaPoints.gameObject.SetActive(false);
        mAdvancementCost.gameObject.SetActive(false);
        mTrashCost.gameObject.SetActive(false);
        mStrengthVisible = false;
        mCreditCostVisible = false;
        mTrashCostVisible = false;
        mAgendaPointsVisible = false;
        mAdvancementCostVisible = false;

        mVisibleToOtherPlayerIcon.gameObject.SetActive(false);

        mLeftName.gameObject.SetActive(false);
        mRightName.gameObject.SetActive(false);

        mCounter.gameObject.SetActive(false);
        // With the cache at its defaults, a later SetCounters where every count is zero or below
        // compares equal and the counter stays hidden without any work.
        mHasCredits = false;
        mCounterType = CounterType.None;
        mCreditOrCounterAmount = 0;
        mEncounterFrame.gameObject.SetActive(false);

        mAccessedFolder.gameObject.SetActive(false);
        mAccessFrame.gameObject.SetActive(false);
        mUnaccessedFolder.gameObject.SetActive(false);
        mAccessIconType = CardObject.AccessIconType.None;
        mAccessAmount = 0;

        mSelectedFrame.gameObject.SetActive(false);
    }

    public BoxCollider GetCollider()
    {
        // Looks the component up on each call.
        return mCollider.GetComponent<BoxCollider>();
    }

    public void SetFrontImageRotation(Quaternion rotation)
    {
        mFrontImage.localRotation = rotation;
    }
    public void SetBackImageRotation(Quaternion rotation)
    {
        mBackImage.localRotation = rotation;
    }

    public void SetNameText(string title)
    {
        SetTextIfNotNull(mLeftNameText, title);
        SetTextIfNotNull(mRightNameText, title);
    }

    /// <summary>
    /// Only one counter is shown, chosen by the first positive count in the order credits, virus,
    /// advancement, agenda, power. For example credits 0, virus 2, power 5 shows "2" in red, and
    /// the power count is ignored. Zero or negative counts are treated as absent.
    /// </summary>
    public void SetCounters(int credits, int virus, int advancement, int agenda, int power)
    {
        // Get counter state
        bool hasCredits = false;
        CounterType counterType = CounterType.None;
        int creditOrCounterAmount = 0;
        if (credits > 0)
        {
            hasCredits = true;
            counterType = CounterType.None;
            creditOrCounterAmount = credits;
        }
        else if (virus > 0) {
            hasCredits = false;
            creditOrCounterAmount = virus;
            counterType = CounterType.Virus;
        }
        else if (advancement > 0) {
            hasCredits = false;
            creditOrCounterAmount = advancement;
            counterType = CounterType.Advancement;
        }
        else if (agenda > 0) {
            hasCredits = false;
            creditOrCounterAmount = agenda;
            counterType = CounterType.Agenda;
        }
        else if (power > 0) {
            hasCredits = false;
            creditOrCounterAmount = power;
            counterType = CounterType.Power;
        }

        // Because only the chosen kind and amount are compared, a change to a lower-priority count
        // that is not on display does not trigger a redraw.
        if (hasCredits != mHasCredits ||
            counterType != mCounterType ||
            creditOrCounterAmount != mCreditOrCounterAmount)
        {
            mHasCredits = hasCredits;
            mCounterType = counterType;
            mCreditOrCounterAmount = creditOrCounterAmount;
            string text = "";
            Color col = Color.white;
            if (credits > 0)
            {
                text = credits.ToString();
                col = Color.green;
                mCounter.advancementFrame.SetActive(false);
                mCounter.genericCounterObject.SetActive(true);
            }
            else if (virus > 0) {
                text = virus.ToString();
                col = Color.red;
                mCounter.advancementFrame.SetActive(false);
                mCounter.genericCounterObject.SetActive(true);
            }
            else if (advancement > 0) {
                // Advancement leaves the colour white and shows the advancement frame in place of
                // the generic counter object, unlike the other four kinds.
                text = advancement.ToString();
                mCounter.advancementFrame.SetActive(true);
                mCounter.genericCounterObject.SetActive(false);
            }
            else if (agenda > 0) {
                text = agenda.ToString();
                col = Color.cyan;
                mCounter.advancementFrame.SetActive(false);
                mCounter.genericCounterObject.SetActive(true);
            }
            else if (power > 0) {
                text = power.ToString();
                col = Color.yellow;
                mCounter.advancementFrame.SetActive(false);
                mCounter.genericCounterObject.SetActive(true);
            }
            mCounter.SetText(text);
            mCounter.SetColor(col);
            // When no count is positive, text stays empty and the counter object is hidden.
            mCounter.gameObject.SetActive(!string.IsNullOrEmpty(text));
        }
    }

    public void SetSelected(bool selected)
    {
        mSelectedFrame.gameObject.SetActive(selected);
    }

    /// <summary>
    /// Lays the subtype icons out left to right from x = 0, each shifting the next by its own
    /// localScale.x. The order is always Sentry, Barrier, CodeGate whatever the list order, and
    /// duplicates have no effect because only Contains is checked. For example, with Barrier and
    /// CodeGate present and Barrier scale 0.3, Barrier sits at x 0 and CodeGate at x 0.3. mNone is
    /// not touched here.
    /// </summary>
    public void SetSubtypes(List<Subtype> subtypes)
    {
        float curX = 0.0f;
        if (subtypes.Contains(Subtype.Sentry))
        {
            mSentry.gameObject.SetActive(true);
            mSentry.localPosition = new Vector3(curX, 0.0f, 0.0f);
            curX += mSentry.localScale.x;
        }
        else
        {
            mSentry.gameObject.SetActive(false);
        }

        if (subtypes.Contains(Subtype.Barrier))
        {
            mBarrier.gameObject.SetActive(true);
            mBarrier.localPosition = new Vector3(curX, 0.0f, 0.0f);
            curX += mBarrier.localScale.x;
        }
        else
        {
            mBarrier.gameObject.SetActive(false);
        }

        if (subtypes.Contains(Subtype.CodeGate))
        {
            mCodeGate.gameObject.SetActive(true);
            mCodeGate.localPosition = new Vector3(curX, 0.0f, 0.0f);
            curX += mCodeGate.localScale.x;
        }
        else
        {
            mCodeGate.gameObject.SetActive(false);
        }
    }

    public void SetImageTextures(Texture2D frontImage, Texture2D backImage)
    {
        // Accessing Renderer.material gives each renderer its own material instance, so the
        // texture change affects only this card face.
        mFrontImage.GetComponent<MeshRenderer>().material.mainTexture = frontImage;
        mBackImage.GetComponent<MeshRenderer>().material.mainTexture = backImage;
    }

    /// <summary>
    /// Only the front/back pair for the given type changes; highlights of other types keep their
    /// state. When enabling, exactly one of the pair turns on, the back version if faceDown is
    /// true. Disabling turns both off.
    /// </summary>
    public void SetHighlightEnabled(CardObject.HighlightType type, bool enabled, bool faceDown)
    {
        bool isAction = (type == CardObject.HighlightType.Action);
        bool isTarget = (type == CardObject.HighlightType.Target);
        bool isNonSuggested = (type == CardObject.HighlightType.NonSuggestedAction);
        bool isHover = (type == CardObject.HighlightType.Hover);


// action
if (isAction)
{
    mHighlight_Action.SetActive(enabled && !faceDown);
    mHighlight_Action_Back.SetActive(enabled && faceDown);
}

// target
if (isTarget)
{
    mHighlight_Target.SetActive(enabled && !faceDown);
    mHighlight_Target_Back.SetActive(enabled && faceDown);
}

// non-suggested
if (isNonSuggested)
{
    mHighlight_Nonsuggested.SetActive(enabled && !faceDown);
    mHighlight_Nonsuggested_Back.SetActive(enabled && faceDown);
}

// hover
if (isHover)
{
    mHighlight_Hover.SetActive(enabled && !faceDown);
    mHighlight_Hover_Back.SetActive(enabled && faceDown);
}

    }    public void SetAccessIcon(CardObject.AccessIconType type, int count)
    {
        // Rebuilds only when the type or count changes. A positive count shows its number and
        // moves and enlarges the unaccessed folder to (-0.25, -0.25) at scale 0.4. A zero or
        // negative count uses (-0.4, -0.4) at scale 0.25. Position and scale are applied to the
        // unaccessed folder even when the type is Accessed. When the count drops to zero, the text
        // object is hidden but keeps its old string.
        if (type != mAccessIconType ||
            count != mAccessAmount)
        {
            mUnaccessedFolder.gameObject.SetActive(type == CardObject.AccessIconType.Unaccessed);
            mAccessedFolder.gameObject.SetActive(type == CardObject.AccessIconType.Accessed);
            mUnaccessedFolderText?.gameObject?.SetActive(count > 0);
            if (count > 0)
            {
                mUnaccessedFolder.transform.localPosition = new Vector3(-0.25f, -0.25f, -0.01f);
                mUnaccessedFolder.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
                SetTextIfNotNull(mUnaccessedFolderText, count.ToString());
            }
            else
            {
                mUnaccessedFolder.transform.localPosition = new Vector3(-0.4f, -0.4f, -0.01f);
                mUnaccessedFolder.transform.localScale = new Vector3(0.25f, 0.25f, 1.0f);
                
            }
            mAccessIconType = type;
            mAccessAmount = count;
        }
    }

    public void EnableVisibleToOtherPlayerIcon(bool enabled)
    {
        mVisibleToOtherPlayerIcon.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Writes the same "_Saturation" float to both the front and back materials, so the two faces
    /// always match. The cache skips repeat calls with the same value.
    /// </summary>
    public void SetSaturation(float saturation)
    {
        if (saturation != mSaturation)
        {
            mFrontImage.GetComponent<MeshRenderer>().material.SetFloat("_Saturation", saturation);
            mBackImage.GetComponent<MeshRenderer>().material.SetFloat("_Saturation", saturation);
            mSaturation = saturation;
        }
    }

    public void ShowEncounterFrame(bool isSafe)
    {
        // The frame is activated before IsSafe is set.
        mEncounterFrame.gameObject.SetActive(true);
        mEncounterFrame.IsSafe = isSafe;
    }

    public void HideEncounterFrame()
    {
        mEncounterFrame.gameObject.SetActive(false);
    }

    public void SetLeftNameVisible(bool visible)
    {
        mLeftName.gameObject.SetActive(visible);
    }

    public void SetRightNameVisible(bool visible)
    {
        mRightName.gameObject.SetActive(visible);
    }

    public void ShowAccessFrame()
    {
        mAccessFrame.SetActive(true);
    }

    public void HideAccessFrame()
    {
        mAccessFrame.SetActive(false);
    }

    public void SetStrengthVisible(bool visible)
    {
        // This and the following visibility setters share one pattern: flip the object only when
        // the requested state differs from the cached flag, then update the flag.
        if (visible != mStrengthVisible)
        {
            mStrengthVisible = visible;

            mStrength.gameObject.SetActive(visible);
        }
    }

    public void SetCostTextVisible(bool visible)
    {
        if (visible != mCreditCostVisible)
        {
            mCreditCostVisible = visible;

            mCost.gameObject.SetActive(visible);
        }
    }

    public void SetTrashCostVisible(bool visible)
    {
        if (visible != mTrashCostVisible)
        {
            mTrashCostVisible = visible;

            mTrashCost.gameObject.SetActive(visible);
        }
    }

    public void SetAgendaPointsVisible(bool visible)
    {
        if (visible != mAgendaPointsVisible)
        {
            mAgendaPointsVisible = visible;

            mAgendaPoints.gameObject.SetActive(visible);
        }
    }

    public void SetAdvancementCostVisible(bool visible)
    {
        if (visible != mAdvancementCostVisible)
        {
            mAdvancementCostVisible = visible;

            mAdvancementCost.gameObject.SetActive(visible);
        }
    }

    public void SetStrengthText(int strength)
    {
        // Value and visibility are independent, so a number can be updated while its window is
        // hidden and will show once made visible.
        if (strength != mStrengthValue)
        {
            mStrengthValue = strength;
            SetTextIfNotNull(mStrengthText, strength.ToString());
        }
    }

    public void SetCostText(int creditCost)
    {
        if (creditCost != mCreditCostValue)
        {
            mCreditCostValue = creditCost;
            SetTextIfNotNull(mCostText, creditCost.ToString());
        }
    }

    public void SetTrashCostText(int trashCost)
    {
        if (trashCost != mTrashCostValue)
        {
            mTrashCostValue = trashCost;
            SetTextIfNotNull(mTrashCostText, trashCost.ToString());
        }
    }

    public void SetAgendaPointsText(int agendaPoints)
    {
        if (agendaPoints != mAgendaPointsValue)
        {
            mAgendaPointsValue = agendaPoints;
            SetTextIfNotNull(mAgendaPointsText, agendaPoints.ToString());
        }
    }

    public void SetAdvancementCostText(int advancementCost)
    {
        if (advancementCost != mAdvancementCostValue)
        {
            mAdvancementCostValue = advancementCost;
            SetTextIfNotNull(mAdvancementCostText, advancementCost.ToString());
        }
    }

    /// <summary>
    /// Lets any text reference be left unassigned in the inspector; the matching setter then only
    /// updates its cached value.
    /// </summary>
    void SetTextIfNotNull(TextMeshPro tmp, string text)
    {
        if (tmp != null)
        {
            tmp.text = text;    
        }
    }

    // Update art objects to match scaling of collider (I don't know how to do this within UI layout groups)
    // Only call this in editor
    public void DEBUG_UpdateArtRectsToCollider()
    {
        // Copies the collider's x and y size into both image containers and keeps z scale at 1, so
        // the art matches the collider's footprint.
        mFrontImageScaleContainer.transform.localScale = new Vector3(GetCollider().size.x, GetCollider().size.y, 1.0f);
        mBackImageScaleContainer.transform.localScale = new Vector3(GetCollider().size.x, GetCollider().size.y, 1.0f);
    }
}
