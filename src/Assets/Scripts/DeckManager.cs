/*
 * Drives a deck browsing screen. It lists decks from a DeckRepository, filtered by side and
 * faction. In Select mode a clicked deck is reported at once; in Manage mode the user can pick,
 * edit, delete, import or generate decks. Init supplies the repository, image cache and card
 * database and builds the DeckGenerator, while Awake wires the buttons, dropdowns and dialog
 * events to handlers here. Filter buttons set mSideFilter and mFactionFilter and then call
 * UpdateDeckDisplay, which rebuilds the list and drops the current selection, and results leave
 * only through the BackButtonClicked, DeckSelected and DeckEdited callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Shapes;
using Selleria.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.TextCore;
using TMPro;

public class DeckManager : MonoBehaviour
{
    /// <summary>
    /// Select reports a clicked deck through DeckSelected immediately, while Manage keeps it as a
    /// highlighted selection for the edit and delete buttons and shows the bottom bar.
    /// </summary>
    public enum DeckManagerMode
    {
        Select,
        Manage
    }

    [SerializeField]
    private DeckListWidget mDeckListWidget;

    [SerializeField]
    private Button mBackButton_Manage;
    [SerializeField]
    private Transform mTopBar_Manage;
    [SerializeField]
    private Transform mBottomBar_Manage;

    [SerializeField]
    Button mFilterCorpButton;
    [SerializeField]
    Button mFilterHBButton;
    [SerializeField]
    Button mFilterJintekiButton;
    [SerializeField]
    Button mFilterNBNButton;
    [SerializeField]
    Button mFilterWeylandButton;
    [SerializeField]
    Button mFilterNeutralCorpButton;
    [SerializeField]
    Button mFilterRunnerButton;
    [SerializeField]
    Button mFilterAnarchButton;
    [SerializeField]
    Button mFilterCriminalButton;
    [SerializeField]
    Button mFilterShaperButton;
    [SerializeField]
    Button mFilterNeutralRunnerButton;
    [SerializeField]
    Button mFilterBothButton;

    [SerializeField]
    Button mDeleteButton;
    [SerializeField]
    Button mEditButton;
    [SerializeField]
    Button mCreateButton;
    [SerializeField]
    TMP_Dropdown mGenerateCorpDeckDropdown;
    [SerializeField]
    TMP_Dropdown mGenerateRunnerDeckDropdown;
    [SerializeField]
    Button mImportButton;

    [SerializeField]
    BasicConfirmationDialog mDeleteDeckConfirmation;
    [SerializeField]
    ImportDeckDialog mImportDialog;

    public Action BackButtonClicked;

    public Action<Deck> DeckSelected;
    /// <summary>
    /// Receives mSelectedDeck when the edit button is pressed, which is only possible after a
    /// widget click in Manage mode has enabled it.
    /// </summary>
    public Action<Deck> DeckEdited;

    private DeckManagerMode mMode = DeckManagerMode.Manage;

    /// <summary>
    /// Both means no side restriction; UpdateDeckDisplay then lists corp decks followed by runner
    /// decks.
    /// </summary>
    PlayerSide mSideFilter = PlayerSide.Both;
    /// <summary>
    /// Null means every faction of the chosen side is shown.
    /// </summary>
    Faction? mFactionFilter = null;

    DeckRepository mDeckRepository;
    ImageCache mImageCache;
    CardDatabase mCardDatabase;

    Deck mSelectedDeck;
    DeckWidget mSelectedDeckWidget;

    /// <summary>
    /// Holds the deck captured when the confirmation dialog opened, so confirming deletes that deck
    /// even if mSelectedDeck changes in between.
    /// </summary>
    Deck mDeckPendingDelete;

    DeckGenerator mDeckGenerator;

    /// <summary>
    /// Remembered so the next generation for the same side removes this deck from the repository
    /// first, leaving at most one generated deck per side in the repository.
    /// </summary>
    Deck mGeneratedCorpDeck;
    Deck mGeneratedRunnerDeck;

    private void Awake()
    {
        mBackButton_Manage.onClick.AddListener(() => { BackButtonClicked?.Invoke(); });
        mTopBar_Manage.gameObject.SetActive(true);

        // Register a handler for when any of the deck widgets are clicked
        mDeckListWidget.DeckWidgetClicked += OnDeckWidgetClicked;

        // Disable buttons initially
        mEditButton.interactable = false;
        // Both stay disabled until OnDeckWidgetClicked stores a selection in Manage mode.
        mDeleteButton.interactable = false;

        // Edit button handler
        mEditButton.onClick.AddListener(() => { DeckEdited?.Invoke(mSelectedDeck); });

        // Delete button handler
        mDeleteButton.onClick.AddListener(BeginDelete);

        // Register for confirmation dialog events
        mDeleteDeckConfirmation.CancelClicked += CancelDelete;
        mDeleteDeckConfirmation.ConfirmClicked += ConfirmDelete;

        // Corp filter button
        mFilterCorpButton.onClick.AddListener(() =>
        {
            // SetSideFilter also clears the faction, so it must run before SetFactionFilter; in
            // the faction buttons below, the reverse order would wipe the chosen faction.
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(null);
            UpdateDeckDisplay();
        });

        // Runner filter button
        mFilterRunnerButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            SetFactionFilter(null);
            UpdateDeckDisplay();
        });

        // Both filter button
        mFilterBothButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Both);
            SetFactionFilter(null);
            UpdateDeckDisplay();
        });

        // Faction filter buttons
        mFilterAnarchButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            SetFactionFilter(Faction.Anarch);
            UpdateDeckDisplay();
        });
        mFilterCriminalButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            SetFactionFilter(Faction.Criminal);
            UpdateDeckDisplay();
        });
        mFilterShaperButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            SetFactionFilter(Faction.Shaper);
            UpdateDeckDisplay();
        });
        mFilterNeutralRunnerButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Runner);
            SetFactionFilter(Faction.NeutralRunner);
            UpdateDeckDisplay();
        });
        mFilterHBButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(Faction.HaasBioroid);
            UpdateDeckDisplay();
        });
        mFilterJintekiButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(Faction.Jinteki);
            UpdateDeckDisplay();
        });
        mFilterNBNButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(Faction.NBN);
            UpdateDeckDisplay();
        });
        mFilterWeylandButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(Faction.Weyland);
            UpdateDeckDisplay();
        });
        mFilterNeutralCorpButton.onClick.AddListener(() => {
            SetSideFilter(PlayerSide.Corporation);
            SetFactionFilter(Faction.NeutralCorp);
            UpdateDeckDisplay();
        });

        // Create
        mCreateButton.onClick.AddListener(() =>
        {
        });

        // Generate corp deck dropdown
        mGenerateCorpDeckDropdown.AddOptions(mDeckGenerator.GetCorpArchetypes().Select(a => a.Name).ToList());
        mGenerateRunnerDeckDropdown.AddOptions(mDeckGenerator.GetRunnerArchetypes().Select(a => a.Name).ToList());
        // Option positions are one ahead of the archetype lists, which is why the generate
        // handlers subtract one.
        mGenerateCorpDeckDropdown.onValueChanged.AddListener(GenerateCorpDeck);
        mGenerateRunnerDeckDropdown.onValueChanged.AddListener(GenerateRunnerDeck);

        // Import
        mImportButton.onClick.AddListener(() =>
        {
            mImportDialog.gameObject.SetActive(true);
            mImportDialog.Clear();
        });
        mImportDialog.SaveDeckClicked += (Deck deck) => {
            // The imported deck is added and saved through DeckSaving, then the list is rebuilt so
            // it appears under the current filters.
            DeckSaving.AddAndSaveDeck(deck, mDeckRepository);
            UpdateDeckDisplay();
        };
    }

    void GenerateRunnerDeck(int index)
    {
        if (mGeneratedRunnerDeck != null)
        {
            mDeckRepository.RemoveDeck(mGeneratedRunnerDeck);
        }

        // Dropdown option 2 maps to archetype index 1; the deck is added to the repository and
        // handed straight to DeckSelected without waiting for a widget click.
        mGeneratedRunnerDeck = mDeckGenerator.GenerateRandomRunnerDeck(mDeckGenerator.GetRunnerArchetypes()[index - 1].Name, -1);

        mDeckRepository.AddDeck(mGeneratedRunnerDeck);
        mDeckRepository.RefreshSupportedDecks();

        DeckSelected?.Invoke(mGeneratedRunnerDeck);
    }

    void GenerateCorpDeck(int index)
    {
        if (mGeneratedCorpDeck != null)
        {
            mDeckRepository.RemoveDeck(mGeneratedCorpDeck);
        }

        // Same flow as the runner case: option index minus one picks the corp archetype, and the
        // previously generated corp deck was already removed above.
        mGeneratedCorpDeck = mDeckGenerator.GenerateRandomCorpDeck(mDeckGenerator.GetCorpArchetypes()[index - 1].Name, -1);

        mDeckRepository.AddDeck(mGeneratedCorpDeck);
        mDeckRepository.RefreshSupportedDecks();

        DeckSelected?.Invoke(mGeneratedCorpDeck);
    }

    // Show a confirmation dialog for the deck currently selected
    void BeginDelete()
    {
        mDeckPendingDelete = mSelectedDeck;
        // Assumes a deck is selected, which holds because the delete button is only interactable
        // after a Manage mode selection.
        mDeleteDeckConfirmation.SetText($"Are you sure you want to delete the deck \"{mDeckPendingDelete.Name}\"");
        mDeleteDeckConfirmation.gameObject.SetActive(true);
    }

    // If deletion was cancelled
    void CancelDelete()
    {
        mDeckPendingDelete = null;
    }

    // If deletion was confirmed
    void ConfirmDelete()
    {
        // The deck leaves the repository on every platform; the text file is deleted only where
        // saving is supported.
        mDeckRepository.RemoveDeck(mDeckPendingDelete);

        // Delete the file
        if (UnityUtilities.PlatformSupportsSaving())
        {
            string sideFolder = mDeckPendingDelete.Identity.Side == PlayerSide.Runner ? "Runner" : "Corp";
            // The file lives at streamingAssetsPath/Decks/Runner or Corp/<Filename>.txt, with the
            // folder picked from the identity's side.
            File.Delete(Path.Combine(Application.streamingAssetsPath, "Decks", sideFolder, mDeckPendingDelete.Filename + ".txt"));
        }

        // Drops the selection if it pointed at the deleted deck, so the edit button cannot hand a
        // removed deck to DeckEdited.
        if (mSelectedDeck == mDeckPendingDelete)
        {
            mSelectedDeckWidget = null;
            mSelectedDeck = null;
        }
        mDeckPendingDelete = null;
        UpdateDeckDisplay();
    }

    // Handle when a deck widget is clicked
    void OnDeckWidgetClicked(DeckWidget deckWidget)
    {
        if (mMode == DeckManagerMode.Select)
        {
            // In Select mode the click is passed straight on and the highlighted selection and
            // buttons are left untouched.
            DeckSelected?.Invoke(deckWidget.GetDeck());
            return;
        }

        mSelectedDeck = deckWidget.GetDeck();
        // The previous widget may be null when nothing was selected yet, hence the
        // null-conditional call.
        mSelectedDeckWidget?.SetIsSelected(false);
        mSelectedDeckWidget = deckWidget;
        mSelectedDeckWidget.SetIsSelected(true);

        // Enable buttons
        mEditButton.interactable = true;
        mDeleteButton.interactable = true;
    }

    public void Init(DeckRepository deckRepository, ImageCache imageCache, CardDatabase cardDatabase)
    {
        mDeckRepository = deckRepository;
        mImageCache = imageCache;

        mCardDatabase = cardDatabase;
        // The generator depends on the card database, so it is rebuilt on every Init.
        mDeckGenerator = new DeckGenerator(mCardDatabase);

        mImportDialog.Init(mCardDatabase, mImageCache);
    }

    public void SetMode(DeckManagerMode mode)
    {
        mMode = mode;

        // In Select mode the bottom bar holding the edit, delete, create, import and generate
        // controls is hidden.
        mBottomBar_Manage.gameObject.SetActive(mode == DeckManagerMode.Manage);

        // Select filter buttons to show
        if (mMode == DeckManagerMode.Manage)
        {
            SetRunnerFilterVisibility(true);
            SetCorpFilterVisibility(true);
            mFilterBothButton.gameObject.SetActive(true);
        }
        else
        {
            // Select mode shows only the current side's filter buttons; if the side filter is
            // Both, neither set nor the Both button is shown.
            SetRunnerFilterVisibility(mSideFilter == PlayerSide.Runner);
            SetCorpFilterVisibility(mSideFilter == PlayerSide.Corporation);
            mFilterBothButton.gameObject.SetActive(false);
        }
    }

    void SetRunnerFilterVisibility(bool visibility)
    {
        mFilterRunnerButton.gameObject.SetActive(visibility);
        mFilterAnarchButton.gameObject.SetActive(visibility);
        mFilterCriminalButton.gameObject.SetActive(visibility);
        mFilterShaperButton.gameObject.SetActive(visibility);
        mFilterNeutralRunnerButton.gameObject.SetActive(visibility);
    }
    void SetCorpFilterVisibility(bool visibility)
    {
        mFilterCorpButton.gameObject.SetActive(visibility);
        mFilterHBButton.gameObject.SetActive(visibility);
        mFilterJintekiButton.gameObject.SetActive(visibility);
        mFilterNBNButton.gameObject.SetActive(visibility);
        mFilterWeylandButton.gameObject.SetActive(visibility);
        mFilterNeutralCorpButton.gameObject.SetActive(visibility);
    }

    public void SetSideFilter(PlayerSide side)
    {
        mSideFilter = side;
        // Changing side always resets the faction, since a faction belongs to one side only.
        mFactionFilter = null;
    }
    public void SetFactionFilter(Faction? faction)
    {
        mFactionFilter = faction;
    }

    /// <summary>
    /// Rebuilds the list from the repository under the current filters and returns the screen to a
    /// no-selection state.
    /// </summary>
    public void UpdateDeckDisplay()
    {
        // Remove selected deck
        mSelectedDeck = null;
        mSelectedDeckWidget = null;

        // Get decks to show
        List<Deck> decksToShow = null;
        if (mSideFilter == PlayerSide.Corporation)
        {
            if (mFactionFilter != null)
            {
                // The filter is a nullable, so the comparison is lifted; for example, with Jinteki
                // set, only corp decks whose identity faction is Jinteki pass.
                decksToShow = mDeckRepository.CorpDecks.Where(deck => deck.Identity.Faction == mFactionFilter).ToList();
            }
            else
            {
                // Without a faction filter the repository's own list is passed as it is; the
                // faction branches pass a new filtered list.
                decksToShow = mDeckRepository.CorpDecks;
            }
        }
        else if (mSideFilter == PlayerSide.Runner)
        {
            if (mFactionFilter != null)
            {
                decksToShow = mDeckRepository.RunnerDecks.Where(deck => deck.Identity.Faction == mFactionFilter).ToList();
            }
            else
            {
                decksToShow = mDeckRepository.RunnerDecks;
            }
        }
        else
        {
            decksToShow = mDeckRepository.CorpDecks.Concat(mDeckRepository.RunnerDecks).ToList();
        }

        mDeckListWidget.GetComponent<DeckListWidget>().SpawnDecks(decksToShow, mImageCache);

        // Disable select/edit button
        mEditButton.interactable = false;
        mDeleteButton.interactable = false;

        // Ensure generate dropdown shows nothing
        mGenerateCorpDeckDropdown.SetValueWithoutNotify(0);
        mGenerateRunnerDeckDropdown.SetValueWithoutNotify(0);
    }

    /// <summary>
    /// Returns true when Escape closed an open dialog, checking the delete confirmation before the
    /// import dialog, and false when neither was open so the caller can handle the key itself.
    /// </summary>
    public bool HandleEscape()
    {
        if (mDeleteDeckConfirmation.gameObject.activeInHierarchy)
        {
            mDeleteDeckConfirmation.gameObject.SetActive(false);
            return true;
        }
        if (mImportDialog.gameObject.activeInHierarchy)
        {
            // The import dialog is cleared before it is hidden, matching the Clear done when the
            // import button opens it.
            mImportDialog.Clear();
            mImportDialog.gameObject.SetActive(false);
            return true;
        }
        return false;
    }
}
