/*
 * Drives the screens outside a match: the main menu, the deck manager and a deck editor, switched
 * by one mode value, with the menu camera turned off when all are hidden. Init must run first. It
 * stores the shared services, picks the saved or first corp and runner decks, wires menu events to
 * the public events that start games, and starts a version query. Update handles Escape for each
 * mode and polls that query to flag a newer client. OnGUI draws the deck editor in edit mode and a
 * debug panel that sets the host and port passed to connect events.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Netrunner.Engine;
using Selleria.Common;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Shape of the version server's JSON reply; only clientVersion is read, and it is compared with
/// the running client's version.
/// </summary>
public class VersionInfo
{
    public Version serverVersion;
    public Version clientVersion;
}

/*
 * The FrontEndController handles all the UI behavior outside the game itself.
 * This includes MainMenu and DeckManagement.
 */
public class FrontEndController : MonoBehaviour
{
    // ---------------
    // Inner Datatypes
    // ---------------

    private enum FrontEndMode
    {
        /// <summary>
        /// mMode starts as None, so the first GoToMode(Main) in Init is not skipped as a repeat.
        /// </summary>
        None,
        Main,
        Manage,
        /// <summary>
        /// Edit has no panel object of its own; the editor is drawn from OnGUI while this mode is
        /// set.
        /// </summary>
        Edit,
    }

    // ---------------------
    // Serialized References
    // ---------------------

    [SerializeField]
    private MainMenu mMainMenu;
    [SerializeField]
    private DeckManager mDeckManager;
    [SerializeField]
    private Camera mMenuCamera;
    /// <summary>
    /// Base address for the version query; Init appends /version/ and the client version.
    /// </summary>
    [SerializeField]
    private string mVersionServerUrl = "https://nr.server.example:5000";

    // ---------------------
    // Interface for Clients
    // ---------------------

    // Event from main menu
    public event Action InProcessEngineClicked;
    public event Action<PlayerSide> PlayAgainstAiClicked;

    // Events for matchmaking
    public event Action<string, int> ConnectToRemoteClicked;

    // Events for friend matches
    public event Action<string, int> HostFriendGameClicked;
    public event Action<string, int, string> JoinFriendGameClicked;

    // When app starts
    public void Init(DeckRepository deckRepository, CardDatabase cardDatabase, ImageCache imageCache)
    {
        mDeckRepository = deckRepository;
        mImageCache = imageCache;
        mCardDatabase = cardDatabase;

        // Load player choice for runner and corp decks
        string corpDeckName = PlayerPrefs.GetString("corp_deck", "");
        string runnerDeckName = PlayerPrefs.GetString("runner_deck", "");
        // A saved name that is empty or not in the repository falls back to the first deck of that
        // side; First throws if the repository has no deck for that side.
        SetRunnerDeck(mDeckRepository.GetDeckOrNullByName(runnerDeckName) ?? mDeckRepository.RunnerDecks.First());
        SetCorpDeck(mDeckRepository.GetDeckOrNullByName(corpDeckName) ?? mDeckRepository.CorpDecks.First());

        mDeckEditor = new TempDeckEditor(cardDatabase);
        // Saving an edited deck adds it to the repository and writes it to disk where supported;
        // closing the editor returns to the manager with both sides shown.
        mDeckEditor.DeckSaved += (deck) =>
        {
            DeckSaving.AddAndSaveDeck(deck, mDeckRepository);
        };
        mDeckEditor.Closed += () =>
        {
            GoToDeckManager(PlayerSide.Both, DeckManager.DeckManagerMode.Manage);
        };

        mMainMenu.LocalTestClicked += () =>
        {
            InProcessEngineClicked?.Invoke();
        };

        mMainMenu.MatchmakingClicked += () =>
        {
            // Remote connections use the host and port fields, which the debug panel can change.
            ConnectToRemoteClicked?.Invoke(mRemoteHostAddress, mRemoteHostPort);
        };
        mMainMenu.PlayAiAsCorpClicked += () =>
        {
            PlayAgainstAiClicked?.Invoke(PlayerSide.Corporation);
        };
        mMainMenu.PlayAiAsRunnerClicked += () =>
        {
            PlayAgainstAiClicked?.Invoke(PlayerSide.Runner);
        };
        mMainMenu.PlayFriendAsCorpClicked += () =>
        {
            HostFriendGameClicked?.Invoke(mRemoteHostAddress, mRemoteHostPort);
        };
        mMainMenu.JoinWithFriendCodeClicked += (code) =>
        {
            JoinFriendGameClicked?.Invoke(mRemoteHostAddress, mRemoteHostPort, code);
        };
        mMainMenu.ManageDecksClicked += () =>
        {
            GoToDeckManager(PlayerSide.Both, DeckManager.DeckManagerMode.Manage);
        };
        mMainMenu.ChangeCorpDeckClicked += () =>
        {
            GoToDeckManager(PlayerSide.Corporation, DeckManager.DeckManagerMode.Select);
        };
        mMainMenu.ChangeRunnerDeckClicked += () =>
        {
            GoToDeckManager(PlayerSide.Runner, DeckManager.DeckManagerMode.Select);
        };

        // Picking a deck stores its name under its side's preference key, so Init picks it again
        // on the next start, and then returns to the main menu.
        mDeckManager.DeckSelected += (Deck deck) =>
        {
            if (deck.Identity.Side == PlayerSide.Corporation)
            {
                PlayerPrefs.SetString("corp_deck", deck.Name);
                SetCorpDeck(deck);
                GoToMode(FrontEndMode.Main);
            }
            else
            {
                PlayerPrefs.SetString("runner_deck", deck.Name);
                SetRunnerDeck(deck);
                GoToMode(FrontEndMode.Main);
            }
        };
        // These two handlers are assigned with = instead of +=, so each replaces any earlier
        // handler on the deck manager.
        mDeckManager.BackButtonClicked = () =>
        {
            GoToMode(FrontEndMode.Main);
        };
        mDeckManager.DeckEdited = (Deck deck) =>
        {
            // The deck is handed to the editor before switching to Edit, and the switch hides the
            // deck manager.
            mDeckEditor.Show(deck);
            GoToMode(FrontEndMode.Edit);
        };

        mMainMenu.Init(mDeckRepository, mImageCache);
        mDeckManager.Init(mDeckRepository, mImageCache, mCardDatabase);

        // The request is only started here; Update polls it each frame until it is done.
        mVersionCheckRequest = UnityWebRequest.Get($"{mVersionServerUrl}/version/{NetrunnerGlobals.ClientVersion}");
        mVersionCheckRequest.SendWebRequest();

        GoToMode(FrontEndMode.Main);
    }

    public void GoToDeckManager(PlayerSide initialFilter, DeckManager.DeckManagerMode mode)
    {
        // Filter and display are updated before the switch, so the manager opens showing current
        // decks for the given side.
        mDeckManager.SetSideFilter(initialFilter);
        mDeckManager.UpdateDeckDisplay();
        mDeckManager.SetMode(mode);
        GoToMode(FrontEndMode.Manage);
    }

    // When AI, host, or client are all blocking while waiting
    public void ShowConnecting()
    {
        mMainMenu.ShowConnecting();
    }

    // Don't use for bot games
    public void ShowConnected() { }

    // Must call at end of matchmaking
    public void ShowWaitingForMatch()
    {
        mMainMenu.ShowWaitingForMatch();
    }

    // Must call at end of friend host game
    public void ShowWaitingForRunner(string code)
    {
        mMainMenu.ShowWaitingForFriend(code);
    }

    public void ShowError(string error)
    {
        mMainMenu.ShowError(error);
    }

    public void Hide()
    {
        GoToMode(FrontEndMode.None);
    }

    // -----------------
    // Internal Behavior
    // -----------------

    private void GoToMode(FrontEndMode mode)
    {
        // Switching to the current mode does nothing, which also skips refreshing the main menu's
        // decks.
        if (mMode == mode)
        {
            return;
        }

        // hide old
        if (mMode == FrontEndMode.Main)
        {
            mMainMenu.gameObject.SetActive(false);
        }
        if (mMode == FrontEndMode.Manage)
        {
            mDeckManager.gameObject.SetActive(false);
        }

        mMode = mode;

        // show new
        if (mMode == FrontEndMode.Main)
        {
            // Decks are pushed to the main menu each time it opens, so picks made in the deck
            // manager show up there.
            mMainMenu.SetRunnerDeck(RunnerDeck);
            mMainMenu.SetCorpDeck(CorpDeck);
            mMainMenu.gameObject.SetActive(true);
        }
        if (mMode == FrontEndMode.Manage)
        {
            mDeckManager.gameObject.SetActive(true);
        }

        // The menu camera is off only in None, which is the state Hide sets.
        mMenuCamera.gameObject.SetActive(mode != FrontEndMode.None);
    }

    // for debugging
    public void OnGUI()
    {
        if (mMode == FrontEndMode.Edit)
        {
            mDeckEditor.OnGUI();
        }
        if (mMode == FrontEndMode.Main && UnityGlobals.EnableDebugTools)
        {
            int debugPanelWidth = 200;
            GUILayout.BeginArea(new Rect(0, 0, debugPanelWidth, Screen.height));
            GUILayout.FlexibleSpace();
            UnityGlobals.IgnoreVersionMismatch = GUILayout.Toggle(UnityGlobals.IgnoreVersionMismatch, "Ignore version mismatch");
            if (GUILayout.Button("AI Spam"))
            {
                PlayAgainstAiClicked?.Invoke(PlayerSide.Both);
            }
            // The preset buttons only overwrite the host and port fields, which later connect and
            // host events read.
            if (GUILayout.Button("Localhost"))
            {
                mRemoteHostAddress = "127.0.0.1";
                mRemoteHostPort = 42424;
            }
            if (GUILayout.Button("AWS - Live"))
            {
                mRemoteHostAddress = "nr.server.example";
                mRemoteHostPort = 42424;
            }
            if (GUILayout.Button("AWS - Dev"))
            {
                mRemoteHostAddress = "nr.server.example";
                mRemoteHostPort = 42425;
            }
            GUILayout.BeginHorizontal();
            GUILayout.Label("Hostname: ");
            mRemoteHostAddress = GUILayout.TextField(mRemoteHostAddress);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("Port: ");
            // The field is redrawn from the stored port every frame, so text that fails to parse,
            // such as an empty field, leaves the port unchanged and is discarded.
            if (int.TryParse(GUILayout.TextField(mRemoteHostPort.ToString()), out int portTest))
            {
                mRemoteHostPort = portTest;
            }
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
    }

    private void SetRunnerDeck(Deck deck)
    {
        RunnerDeck = deck;
    }
    private void SetCorpDeck(Deck deck)
    {
        CorpDeck = deck;
    }

    void Update()
    {
        // Escape goes back one level: Edit returns to the deck manager. Manage returns to Main
        // unless the manager uses the key to close a modal. Main toggles settings.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (mMode == FrontEndMode.Edit)
            {
                // escape while in edit mode
                GoToDeckManager(PlayerSide.Both, DeckManager.DeckManagerMode.Manage);
            }
            else if (mMode == FrontEndMode.Manage)
            {
                // Dismiss import/export modal
                if (!mDeckManager.HandleEscape())
                {
                    GoToMode(FrontEndMode.Main);
                }
            }
            else if (mMode == FrontEndMode.Main)
            {
                // Settings panel
                mMainMenu.ToggleSettingsPanel();
            }
        }

        // The request is dropped once it completes, so its result is handled only once.
        if (mVersionCheckRequest != null && mVersionCheckRequest.isDone)
        {
            if (mVersionCheckRequest.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    VersionInfo info = JsonConvert.DeserializeObject<VersionInfo>(mVersionCheckRequest.downloadHandler.text);
                    // Only a strictly newer client version shows the notice; malformed JSON lands
                    // in the catch and is only logged.
                    if (info.clientVersion > NetrunnerGlobals.ClientVersion)
                    {
                        mMainMenu.ShowNewVersionText();
                    }
                }
                catch (Exception e)
                {
                    // Don't care.
                    Debug.LogWarning($"Exception durng new version check: {e}");
                }
            }
            else
            {
                Debug.LogWarning($"Could not query version number. Ignoring version check");
            }

            mVersionCheckRequest = null;
        }
    }

    private DeckRepository mDeckRepository;
    private ImageCache mImageCache;
    private CardDatabase mCardDatabase;
    private FrontEndMode mMode = FrontEndMode.None;

    private TempDeckEditor mDeckEditor;

    /// <summary>
    /// Default target for connect and host events until the debug panel changes it.
    /// </summary>
    private string mRemoteHostAddress = "nr.server.example";
    private int mRemoteHostPort = 42424;

    private UnityWebRequest mVersionCheckRequest;

    /// <summary>
    /// Current deck picks, set by Init and by deck selection and pushed to the main menu when it
    /// opens.
    /// </summary>
    public Deck CorpDeck;
    public Deck RunnerDeck;
};
