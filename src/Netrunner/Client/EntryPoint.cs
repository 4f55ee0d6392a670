/*
 * Runs the client side of a card match inside Unity: at startup it loads the card list, builds the
 * deck repository and image cache, and then waits for a front-end menu choice. That choice either
 * starts a local engine host, optionally with AI players, or connects to a remote server with a
 * match request. Every frame, Update pulls raw JSON strings from the current connection into a
 * queue and handles one network message. Once the layout is ready, it shows one queued game state,
 * or else issues the pending decision request. A request is answered by a replay, by an AI, by an
 * auto-pass rule or by the user, and every answer goes through SubmitResponse, which serializes
 * it, records it in the replay and sends it. Connection callbacks only set flags under a lock, and
 * Update turns those flags into UI and state changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Netrunner.Ai;
using Netrunner.Cards;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Netrunner.Client
{
    /// <summary>
    /// <para>
    /// Entry point for the client side
    /// </para>
    /// <para> Handles
    ///  - Networking
    ///  - Connecting
    ///  - User choice
    ///  - Responses to requests
    ///  - Handling game state updates
    ///  </para>
    /// <para> Stores
    ///  - Current request
    ///  - Client's side
    ///  </para>
    /// <para> Does the following upon receiving a request:
    ///  - Store the request
    ///  - Pass it to the right things
    ///  - If we have an AI set, we start the AI thinking.
    ///  - Otherwise, use an automatic response if there is one, or wait for the user
    /// </para>
    /// <para> Does the following after receiving a response:
    ///  - Packages the response
    ///  - Sends it to the server
    /// </para>
    /// </summary>
    public class EntryPoint : MonoBehaviour
    {
        /// <summary>
        /// The declaration order matters: Update compares values with "&lt;", so states below
        /// Connected skip all message polling and states below InMatch skip match-only input.
        /// </summary>
        enum MatchmakingState
        {
            None,
            Connecting,
            Connected,
            WaitingForMatch,
            InMatch
        }

        /// <summary>
        /// Holds incoming messages in arrival order, each with its remaining delay in milliseconds;
        /// it is only filled while simulated latency is enabled.
        /// </summary>
        private List<MessageWithArtificialDelay> mArtificiallyDelayedMessages = new List<MessageWithArtificialDelay>();

        /// <summary>
        /// Set from the server's MatchCreated message, or to a fresh Guid for a local engine game,
        /// and copied into the recorded replay.
        /// </summary>
        private Guid mMatchId;
        /// <summary>
        /// Started by SubmitResponse and stopped by the next gameplay message from the server, so
        /// each sample in mPingTimes is the round trip of one response, in milliseconds.
        /// </summary>
        private Stopwatch mPingTimer = new Stopwatch();
        private List<long> mPingTimes = new List<long>();
        /// <summary>
        /// Raw JSON strings waiting to be handled; HandleNextNetworkMessage takes only the first
        /// one each frame.
        /// </summary>
        private List<string> mMessageQueue = new List<string>();
        /// <summary>
        /// Game state models that have been received but not yet shown; one is consumed per frame,
        /// and only once the layout is ready.
        /// </summary>
        private List<GameStateModel> mGameStateQueue = new List<GameStateModel>();
        /// <summary>
        /// Guards mIsConnected and mConnectionFailed, which the connection callbacks write and
        /// Update reads.
        /// </summary>
        private object mLock = new object();
        /// <summary>
        /// The side the UI treats as local. It is set by MatchCreated, by the play-against-AI
        /// choice and by the backquote key.
        /// </summary>
        private PlayerSide mViewSide = PlayerSide.Corporation;
        private IClientConnection mNetworkConnection;
        /// <summary>
        /// Built before connecting and sent once the server's ConnectionInfo message arrives, then
        /// set to null so it goes out only once; failure paths also set it to null.
        /// </summary>
        private ClientToServerMessage mMatchRequestMessage;
        /// <summary>
        /// The request currently offered to the deciding player; SubmitResponse sets it back to
        /// null.
        /// </summary>
        private DecisionRequest mCurrentRequest;
        /// <summary>
        /// The latest request from the server. It is promoted to mCurrentRequest only after every
        /// queued game state has been shown, so the request is always paired with the newest state.
        /// A second request arriving first replaces it.
        /// </summary>
        private DecisionRequest mPendingRequest;

        private string GitCommitReference = "";
        [SerializeField]
        public String ReplayToPlayBackName = "";

        /// <summary>
        /// Collects the seed, both deck lists, the match id and every sent response string, so a
        /// match can be written to disk and played back.
        /// </summary>
        [SerializeField] public Replay ReplayBeingRecorded = new Replay();
        /// <summary>
        /// When set, responses are taken from this replay in order instead of from the user, and
        /// any AIs are made observe-only.
        /// </summary>
        [SerializeField] public Replay ReplayToPlayBack = null;
        [SerializeField] public TestGeneratorSettings TestGeneratorSettings = new TestGeneratorSettings();
        /// <summary>
        /// A value of -1 follows the same "no seed" convention as the parameters of
        /// StartGameWithInProcessEngine, which only apply a seed greater than -1.
        /// </summary>
        [SerializeField] private int CorpDeckSeed = -1;
        [SerializeField] private int RunnerDeckSeed = -1;
        [SerializeField] private int GameStateSeed = -1;

        [SerializeField] private StartupMode StartupMode;


        [SerializeField]
        private string mRunnerDeckName = "";

        [SerializeField]
        private string mCorpDeckName = "";

        /// <summary>
        /// Starts at None (the default enum value); ConnectToServer, Update and the message
        /// handlers move it forward.
        /// </summary>
        private MatchmakingState mMatchmakingState;

        /// <summary>
        /// Written under mLock by OnConnectionFail and cleared by Update after the error has been
        /// shown.
        /// </summary>
        private bool mConnectionFailed;
        private bool mIsConnected;
        /// <summary>
        /// The connection state Update last acted on, so a change is handled once rather than every
        /// frame.
        /// </summary>
        private bool mLastIsConnected;

        [SerializeField] private GameObject mMatchDisplay;
        [SerializeField] private StatPanel mOpponentStatPanel;
        [SerializeField] private WorldStatsController mWorldSpaceStats;
        [SerializeField] private StatPanel mLocalStatPanel;
        [SerializeField] private RunLadder mRunLadder;
        [SerializeField] private TurnSequence mTurnSequence;
        [SerializeField] private EncounterPanel mEncounterPanel;
        [SerializeField] private PromptPanel mPromptPanel;
        [SerializeField] private MatchEndPanel mMatchEndPanel;
        [SerializeField] private SettingsPanel mSettingsPanel;
        [SerializeField] private Button mSettingsButton;
        [SerializeField] private Button mLeaveGameButton;
        [SerializeField] private Button mGenerateLogButton;
        [SerializeField] private FrontEndController mFrontEndUI;
        [SerializeField] private Button mPassAndPauseButton;
        [SerializeField] private Button mPauseOnceButton;
        [SerializeField] private Button mFullControllButton;
        [SerializeField] private GameObject mShowAllOptionsBlocker;
        [SerializeField] private FancyLog mFancyLog;

        [SerializeField] private Camera mLayoutCamera;

        /// <summary>
        /// These three stay null until StartMatchDisplay runs, which is why Update reads them with
        /// null checks.
        /// </summary>
        private LayoutRoot mLayoutRoot;
        private NewTestUI mNewTestUI;
        private TempMainUI mTempMainUI;

        private ImageCache mImageCache;

        /// <summary>
        /// The previous model after merging; its cards are copied into the next model when the next
        /// one leaves them out.
        /// </summary>
        private GameStateModel mLastModelReceived = null;
        /// <summary>
        /// The newest converted state. Views, auto-pass rules, keyboard shortcuts and the settings
        /// panel all read it.
        /// </summary>
        private ClientGameState mLastGameStateReceived;

        private CardDatabase mCardDatabase;
        private DeckRepository mDeckRepository;

        private Deck mCorpDeck;
        private Deck mRunnerDeck;

        [SerializeField]
        public AutoPassSettings AutoPassSettings = new AutoPassSettings();

        /// <summary>
        /// Each AI is created only when that side is AI-controlled, so the request routing checks
        /// for null before using it.
        /// </summary>
        private AsyncAi mCorpAI;
        private AsyncAi mRunnerAI;


        /// <summary>
        /// True while the matching AI is thinking about the current request; UpdateAi polls it each
        /// frame until it finishes.
        /// </summary>
        private bool mWaitingForCorpAi = false;
        private bool mWaitingForRunnerAi = false;
        /// <summary>
        /// Shared by both AIs, so at most one error replay is written per session, whichever side
        /// fails first.
        /// </summary>
        private bool mAiErrorHasOcurred = false;

        /// <summary>
        /// Maps an AI task id to its percent progress for the stat panel. After each finished think
        /// it is replaced with a new empty dictionary.
        /// </summary>
        private ConcurrentDictionary<int, float> mCorpAiProgress = new ConcurrentDictionary<int, float>();
        private ConcurrentDictionary<int, float> mRunnerAiProgress = new ConcurrentDictionary<int, float>();

        /// <summary>
        /// Ignoring default values leaves unset message fields out of the outgoing JSON, so a
        /// ClientToServerMessage carries only the sub-message that was filled in.
        /// </summary>
        static JsonSerializerSettings JSON_SETTINGS = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore
        };


        /// <summary>
        /// The most recent raw message taken off the queue, kept for debug tools.
        /// </summary>
        [NonSerialized]
        public string DEBUG_LastMessageReceived;

        /// <summary>
        /// When gating is on, HandleNextNetworkMessage lets a message through only after
        /// DEBUG_AllowNextMessage has been set, and it clears that flag each time.
        /// </summary>
        [NonSerialized] public bool DEBUG_IsGating;
        [NonSerialized] public bool DEBUG_AllowNextMessage;
        [NonSerialized] public bool DEBUG_EnableArtificialNetworkLatency;
        [NonSerialized] public float DEBUG_ArtificialNetworkLatencyInMs;

        /// <summary>
        /// Returns the live list itself, so any change the caller makes affects which messages get
        /// processed.
        /// </summary>
        public List<string> DEBUG_GetMessageQueue()
        {
            return mMessageQueue;
        }

        public List<MessageWithArtificialDelay> DEBUG_GetArtificiallyDelayedMessages()
        {
            return mArtificiallyDelayedMessages;
        }

        /// <summary>
        /// Wires the menu, settings and button events before Start runs, and hides the match
        /// display until a match begins.
        /// </summary>
        private void Awake()
        {
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

            mFrontEndUI.InProcessEngineClicked += OnInProcessEngineClicked;
            mFrontEndUI.ConnectToRemoteClicked += OnConnectToServerClicked;
            mFrontEndUI.HostFriendGameClicked += OnHostFriendMatchClicked;
            mFrontEndUI.JoinFriendGameClicked += OnJoinFriendMatchClicked;
            mFrontEndUI.PlayAgainstAiClicked += OnPlayAgainstAiClicked;

            mSettingsPanel.ConcedePressed += OnConcedeButtonClicked;
            mSettingsButton.onClick.AddListener(() => { ToggleSettingsPanel(); });
            // Reloading scene 0 throws away the whole match state instead of resetting each field.
            mLeaveGameButton.onClick.AddListener(() => { SceneManager.LoadScene(0); });
            mGenerateLogButton.onClick.AddListener(() => { GeneratePlayerLog(); });
            // Toggles the pause-once flag. HandlePendingRequest clears it at timing or click
            // windows, and the pass-and-pause button or a Ctrl-held response sets it.
            mPauseOnceButton.onClick.AddListener(() => { AutoPassSettings.FullControlUntilNextPAWOrActionWindow = !AutoPassSettings.FullControlUntilNextPAWOrActionWindow; });
            mFullControllButton.onClick.AddListener(() => { AutoPassSettings.FullControlAlways = !AutoPassSettings.FullControlAlways; });

            mMatchDisplay.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the commit reference for the replay. If the asset is missing, only an error is
        /// logged and GitCommitReference stays empty.
        /// </summary>
        private void Start()
        {
            //Hard code the value for the GitCommitLoader text asset inside the Resources folder
            String FilePathForGitHash = "GitInfo/git_commit";
            TextAsset gitCommitAsset = UnityEngine.Resources.Load<TextAsset>(FilePathForGitHash);

            if (gitCommitAsset != null)
            {
                GitCommitReference = gitCommitAsset.text.Trim(); // Remove any whitespace or newlines
                Debug.Log("Current Git Commit (from Unity): " + GitCommitReference);
            }
            else
            {
                Debug.LogError("Git commit TextAsset not found at Resources/" + FilePathForGitHash + ".txt");
            }

            // Card loading runs as a coroutine because some platforms must download the file
            // before it can be read.
            StartCoroutine(StartupSequence());
        }

        private System.Collections.IEnumerator StartupSequence()
        {
            string cardFileText = "";

            string cardFilePath = Path.Combine(Application.streamingAssetsPath, "cards.json");

            //Android and WebGL
            //  Trick to load streaming assets on all platforms: https://stackoverflow.com/questions/30230808/how-do-i-access-streaming-assets-on-android-unity
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                var dl = new WebTextFileDownloader(cardFilePath);
                yield return dl.Coroutine_Wait();
                cardFileText = dl.Text;
            }
            else
            {
                // Other platforms read the file synchronously from disk.
                cardFileText = File.ReadAllText(cardFilePath);
            }

            // Both branches reach this point with the full text, so the game setup is the same on
            // every platform.
            InitializeGame(cardFileText);
        }


        /// <summary>
        /// Builds the card database first, because the deck repository, the image cache and the
        /// front end all depend on it.
        /// </summary>
        private void InitializeGame(string cardFileText)
        {
            mCardDatabase = new CardDatabase(cardFileText);

            mDeckRepository = new DeckRepository(mCardDatabase);

            // On Android and WebGL the built-in starter decks are used instead of scanning
            // folders.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                mDeckRepository.AddStarterDecks();
            }
            else
            {
                string runnerDeckPath = Path.Combine(Application.streamingAssetsPath, "Decks", "Runner");
                string corpDeckPath = Path.Combine(Application.streamingAssetsPath, "Decks", "Corp");
                // Desktop builds find decks by scanning the Runner and Corp subfolders of the
                // streaming assets Decks folder.
                mDeckRepository.ScanForDecksInPaths(new[] { runnerDeckPath, corpDeckPath });
            }

            mImageCache = new ImageCache();
            mImageCache.LoadImagesForCards(mCardDatabase.GetSupportedCards());

            mFrontEndUI.Init(mDeckRepository, mCardDatabase, mImageCache);

            mEncounterPanel.SelectionMade += OnEncounterPanelSelectionMade;
        }

        /// <summary>
        /// Each frame it applies connection flags, polls messages, handles at most one network
        /// message and one game state or pending request, advances the AIs, and then handles
        /// match-only input and button styling.
        /// </summary>
        private void Update()
        {
            lock (mLock)
            {
                // Only a change triggers work. A switch to connected moves the state to Connected
                // and updates the menu, while a switch to disconnected only records the new value.
                if (mIsConnected != mLastIsConnected)
                {
                    mLastIsConnected = mIsConnected;

                    if (mIsConnected)
                    {
                        mMatchmakingState = MatchmakingState.Connected;
                        mFrontEndUI.ShowConnected();

                        mLastIsConnected = mIsConnected;
                    }
                }

                // Failure returns the state to None, so the early return below stops polling the
                // connection.
                if (mConnectionFailed)
                {
                    mConnectionFailed = false;
                    mMatchmakingState = MatchmakingState.None;
                    mFrontEndUI.ShowError("Failed to connect");
                    mMatchRequestMessage = null;
                }
            }

            // Ctrl+Shift+D toggles the global debug tools flag.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.D))
            {
                UnityGlobals.EnableDebugTools = !UnityGlobals.EnableDebugTools;
            }

            if (mNewTestUI != null)
            {
                mShowAllOptionsBlocker.SetActive(mNewTestUI.IsShowAllOptionsEnabled);
            }

            // Before Connected there may be no connection object to poll. Local engine games set
            // InMatch directly and so always pass this check.
            if (mMatchmakingState < MatchmakingState.Connected)
            {
                return;
            }

            //Step 0: Retrieve any new messages
            var newMessages = mNetworkConnection.RetrieveMessages();
            // A null result counts as no new messages.
            if (newMessages == null)
            {
                newMessages = new List<string>();
            }

            var newMessagesThisFrame = newMessages;

            //This is a hack to have delayed messages, used for debugging (simulating latency and testing the UI/animation manager).
            //Start testing it around Game State Message 25
            if (DEBUG_EnableArtificialNetworkLatency)
            {
                newMessagesThisFrame = new List<string>();

                while (true)
                {
                    var msgToFlush = mArtificiallyDelayedMessages.FirstOrDefault();
                    // Flushing stops at the first message that is still delayed, so arrival order
                    // is kept even if the latency setting changes between messages.
                    if (msgToFlush == null || msgToFlush.DelayInMs > 0)
                    {
                        break;
                    }

                    mArtificiallyDelayedMessages.RemoveAt(0);
                    newMessagesThisFrame.Add(msgToFlush.MessageString);
                }

                foreach (var msg in mArtificiallyDelayedMessages)
                {
                    msg.DelayInMs -= Time.deltaTime * 1000;
                }

                mArtificiallyDelayedMessages.AddRange(newMessages.Select((m) =>
                {
                    return new MessageWithArtificialDelay()
                    {
                        DelayInMs = DEBUG_ArtificialNetworkLatencyInMs, MessageString = m
                    };
                }));
            }
            else if (mArtificiallyDelayedMessages.Any())
            {
                mMessageQueue.AddRange(mArtificiallyDelayedMessages.Select((m) => m.MessageString));
                mArtificiallyDelayedMessages.Clear();
            }


            mMessageQueue.AddRange(newMessagesThisFrame);


            //Step 1: For each network message, handle messages, one message at a time, but don't process all of them this frame
            //Once we reach the point where the layout is initialized, clients will only be fed GameState
            HandleNextNetworkMessage();

            //Step 2: Handle game states one message at a time, but don't process all of them this frame
            //Note you may get a state here before the layout has been initialized.
            if (mLayoutRoot?.IsReady() ?? false)
            {
                if (mGameStateQueue.Any())
                {
                    HandleNextGameStateMessage();
                }
                else if (mPendingRequest != null)
                {
                    //In the event that we have no state to communicate (i.e. that client was just waiting for effect resolution)
                    //But there IS a pending request that can now be issued to the layout and the user, we should do that as well
                    HandlePendingRequest();
                }
            }

            //Step 3: Update AI if it's running
            UpdateAi();

            // Everything below needs a running match and the objects created by StartMatchDisplay.
            if (mMatchmakingState < MatchmakingState.InMatch)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ToggleSettingsPanel();
            }

            // The backquote key swaps the viewed side and redraws with the current request, so the
            // prompt colour and text follow the new side.
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                mViewSide = mViewSide == PlayerSide.Corporation ? PlayerSide.Runner : PlayerSide.Corporation;
                mLayoutRoot.SetViewSide(mViewSide);
                mTempMainUI.SetViewSide(mViewSide);
                mFancyLog.SetViewSide(mViewSide);
                PopulateViews(mLastGameStateReceived, mCurrentRequest);
            }

            // Space passes priority, but only in a timing window and only when the current request
            // offers a PassPriority action.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                var request = mCurrentRequest as AvailableActionsRequest;
                if (request != null)
                {
                    if (mLastGameStateReceived.WaitReason == WaitReason.TimingWindow)
                    {
                        var pass =
                            request.Actions.FirstOrDefault((a) => a.Type == PlayerActionType.PassPriority);
                        if (pass != null)
                        {
                            OnResponseSelected(new AvailableActionsResponse()
                            {
                                ChosenAction = pass
                            });
                        }
                    }
                }
            }

            {
                // Shows each toggle's state through its colours: green tints while the flag is on,
                // and white and grey while it is off.
                var colorBlock = mFullControllButton.colors;
                if (AutoPassSettings.FullControlAlways)
                {
                    colorBlock.pressedColor = new Color(0f, 0.5f, 0f);
                    colorBlock.normalColor = new Color(0f, 0.9f, 0f);
                    colorBlock.highlightedColor = new Color(0f, 1f, 0f);
                }
                else
                {
                    colorBlock.pressedColor = new Color(0.78f, 0.78f, 0.78f);
                    colorBlock.normalColor = new Color(1f, 1f, 1f);
                    colorBlock.highlightedColor = new Color(0.96f, 0.96f, 0.96f);
                }

                mFullControllButton.colors = colorBlock;

                colorBlock = mPauseOnceButton.colors;
                if (AutoPassSettings.FullControlUntilNextPAWOrActionWindow)
                {
                    colorBlock.pressedColor = new Color(0f, 0.5f, 0f);
                    colorBlock.normalColor = new Color(0f, 0.9f, 0f);
                    colorBlock.highlightedColor = new Color(0f, 1f, 0f);
                }
                else
                {
                    colorBlock.pressedColor = new Color(0.78f, 0.78f, 0.78f);
                    colorBlock.normalColor = new Color(1f, 1f, 1f);
                    colorBlock.highlightedColor = new Color(0.96f, 0.96f, 0.96f);
                }

                mPauseOnceButton.colors = colorBlock;

                // Full control turns both buttons off. Turning it off re-enables only pause-once,
                // because pass-and-pause is enabled by HandlePendingRequest and only when a pass
                // is available.
                if (AutoPassSettings.FullControlAlways)
                {
                    mPassAndPauseButton.interactable = false;
                    mPauseOnceButton.interactable = false;
                }
                else
                {
                    mPauseOnceButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Chooses each side's stat panel by the viewed side, then polls each waiting AI for an
        /// error or a finished result. Panels of sides with no AI thinking get an empty progress
        /// map.
        /// </summary>
        private void UpdateAi()
        {
            var runnerStatPanel = (mViewSide == PlayerSide.Runner ? mLocalStatPanel : mOpponentStatPanel);
            var corpStatPanel = (mViewSide == PlayerSide.Corporation ? mLocalStatPanel : mOpponentStatPanel);

            if (mWaitingForCorpAi)
            {
                // On an AI error the waiting flag stays set, so no response is submitted for this
                // request. Only the first error in the session dumps the recorded replay to a file
                // with a random name in the persistent data folder.
                if (mCorpAI.IsError())
                {
                    //Log the replay that caused the issue
                    if (!mAiErrorHasOcurred)
                    {
                        mAiErrorHasOcurred = true;
                        var replayText = JsonConvert.SerializeObject(ReplayBeingRecorded, Formatting.Indented);
                        var fileName = String.Format("replay_{0}.json", Guid.NewGuid());
                        string filePath = Path.Combine(Application.persistentDataPath, fileName);
                        File.WriteAllText(filePath, replayText);
                        Debug.LogError(String.Format("Exception occured in AI: {0}.\nReplay saved to {1}\nDetails: {2}", mCorpAI.Exception.Message,
                            filePath, mCorpAI.Exception));
                    }
                }
                else if (mCorpAI.IsDone())
                {
                    // Logs the think time and the clone statistics, then resets the shared static
                    // counters, so each log covers one think.
                    Debug.Log(
                        $"Think thread: {mCorpAI.LastThinkTimeMs}ms\n" +
                        $"     Cloning: {GameSession.s_cloneElapsedMs}ms / {GameSession.s_cloneCount} = {GameSession.s_cloneElapsedMs / GameSession.s_cloneCount}");
                    GameSession.s_cloneCount = 0;
                    GameSession.s_cloneElapsedMs = 0;

                    // An acting AI submits its own answer. An observe-only AI's answer is
                    // discarded, and the next replay response is submitted instead if one remains.
                    if (!mCorpAI.ObserveOnly)
                    {
                        SubmitResponse(mCorpAI.CalculatedResponse);
                    }
                    else if (ReplayToPlayBack != null && ReplayToPlayBack.ResponseStrings.Any())
                    {
                        var nextResponse = PopCurrentReplayResponse();
                        SubmitResponse(nextResponse);
                    }

                    mWaitingForCorpAi = false;
                    // A fresh empty map clears the progress shown on the panel.
                    mCorpAiProgress = new ConcurrentDictionary<int, float>();
                }

                corpStatPanel.SetAiProgress(mCorpAiProgress);
            }
            else
            {
                corpStatPanel.SetAiProgress(new ConcurrentDictionary<int, float>());
            }

            if (mWaitingForRunnerAi)
            {
                if (mRunnerAI.IsError())
                {
                    //Log the replay that caused the issue
                    if (!mAiErrorHasOcurred)
                    {
                        mAiErrorHasOcurred = true;
                        var replayText = JsonConvert.SerializeObject(ReplayBeingRecorded, Formatting.Indented);
                        var fileName = String.Format("replay_{0}.json", Guid.NewGuid());
                        string filePath = Path.Combine(Application.persistentDataPath, fileName);
                        File.WriteAllText(filePath, replayText);
                        Debug.LogError(String.Format("Exception occured in AI: {0}.\nReplay saved to {1}\nDetails: {2}", mRunnerAI.Exception.Message,
                            filePath, mRunnerAI.Exception));
                    }
                }
                else if (mRunnerAI.IsDone())
                {
                    Debug.Log(
                        $"Think thread: {mRunnerAI.LastThinkTimeMs}ms\n" +
                        $"     Cloning: {GameSession.s_cloneElapsedMs}ms / {GameSession.s_cloneCount} = {GameSession.s_cloneElapsedMs / GameSession.s_cloneCount}");
                    GameSession.s_cloneCount = 0;
                    GameSession.s_cloneElapsedMs = 0;

                    if (!mRunnerAI.ObserveOnly)
                    {
                        SubmitResponse(mRunnerAI.CalculatedResponse);
                    }
                    else if (ReplayToPlayBack != null && ReplayToPlayBack.ResponseStrings.Any())
                    {
                        var nextResponse = PopCurrentReplayResponse();
                        SubmitResponse(nextResponse);
                    }

                    mWaitingForRunnerAi = false;
                    mRunnerAiProgress = new ConcurrentDictionary<int, float>();
                }

                runnerStatPanel.SetAiProgress(mRunnerAiProgress);
            }
            else
            {
                runnerStatPanel.SetAiProgress(new ConcurrentDictionary<int, float>());
            }
        }

        /// <summary>
        /// Handles at most one queued message per call; game states and requests are only queued or
        /// stored here, not shown.
        /// </summary>
        private void HandleNextNetworkMessage()
        {
            if (!mMessageQueue.Any())
            {
                return;
            }

            if (DEBUG_IsGating)
            {
                if (DEBUG_AllowNextMessage)
                {
                    DEBUG_AllowNextMessage = false;
                }
                else
                {
                    return;
                }
            }

            var msg = mMessageQueue.First();
            mMessageQueue.RemoveAt(0);

            DEBUG_LastMessageReceived = msg;

            // The connection, match-created, friend-waiting and error kinds are checked in that
            // order, and only the first one present is handled. Every other message goes to the
            // last branch, where game states, a request, log events and the match end may arrive
            // together.
            var deserializedMessage = JsonConvert.DeserializeObject<ServerToClientMessage>(msg);

            if (deserializedMessage.ConnectionInfoMsg != null)
            {
                Debug.Log($"Connected as ID {deserializedMessage.ConnectionInfoMsg.ClientId}");

                // A version mismatch disconnects and returns to the menu, unless the global ignore
                // flag is set.
                if (deserializedMessage.ConnectionInfoMsg.ServerVersion != NetrunnerGlobals.ServerVersion)
                {
                    if (!UnityGlobals.IgnoreVersionMismatch)
                    {
                        var errorMsg = $"Version mismatch (Client:{NetrunnerGlobals.ServerVersion}  Server:{deserializedMessage.ConnectionInfoMsg.ServerVersion})";
                        mFrontEndUI.ShowError(errorMsg);
                        mNetworkConnection.Disconnect();
                        mIsConnected = false;
                        mMatchmakingState = MatchmakingState.None;
                        mMatchRequestMessage = null;
                        Debug.LogError(errorMsg);
                        return;
                    }
                }

                // The stored match request is sent only now, after the server has identified
                // itself; clearing it keeps it from being sent twice.
                var matchRequestString = JsonConvert.SerializeObject(mMatchRequestMessage, Formatting.Indented, JSON_SETTINGS);
                mMatchRequestMessage = null;
                mNetworkConnection.Send(matchRequestString);
                mMatchmakingState = MatchmakingState.WaitingForMatch;
                mFrontEndUI.ShowWaitingForMatch();
            }
            else if (deserializedMessage.MatchCreatedMsg != null)
            {
                mMatchId = deserializedMessage.MatchCreatedMsg.MatchId;
                Debug.Log(
                    $"Match started. We are {deserializedMessage.MatchCreatedMsg.AssignedSide}.\nMatch ID:{mMatchId}");
                // The side is set before StartMatchDisplay so the new views start from the
                // assigned side.
                mViewSide = deserializedMessage.MatchCreatedMsg.AssignedSide;
                StartMatchDisplay();
                mMatchmakingState = MatchmakingState.InMatch;
            }
            else if (deserializedMessage.FriendMatchWaitingMessage != null)
            {
                mFrontEndUI.ShowWaitingForRunner(deserializedMessage.FriendMatchWaitingMessage.FriendMatchCode);
            }
            else if (deserializedMessage.ErrorMessage != null)
            {
                mNetworkConnection.Disconnect();
                mIsConnected = false;
                mMatchmakingState = MatchmakingState.None;
                mMatchRequestMessage = null;
                mFrontEndUI.ShowError(deserializedMessage.ErrorMessage.Text);
                Debug.LogError(deserializedMessage.ErrorMessage.Text);
            }
            else
            {
                // Any gameplay message counts as the reply to the last response when measuring
                // ping.
                if (mPingTimer.IsRunning)
                {
                    mPingTimer.Stop();
                    mPingTimes.Add(mPingTimer.ElapsedMilliseconds);
                    mPingTimer.Reset();
                }

                if (deserializedMessage.GameStates != null)
                {
                    mGameStateQueue.AddRange(deserializedMessage.GameStates);
                }

                // The request is read in two stages: its loose payload is serialized back to JSON
                // and then read as the concrete type named in the message, which
                // ResolveMessageType checks against DecisionRequest.
                if (deserializedMessage.Request != null)
                {
                    var requestType = ResolveMessageType(deserializedMessage.Request.Type, typeof(DecisionRequest));
                    var jsonString = JsonConvert.SerializeObject(deserializedMessage.Request.Request);
                    mPendingRequest =
                        (DecisionRequest)JsonConvert.DeserializeObject(jsonString, requestType);
                }

                if (deserializedMessage.GameLogEvents != null)
                {
                    var logs = new List<string>();
                    foreach (var log in deserializedMessage.GameLogEvents)
                    {
                        // Corporation lines are tinted blue and Runner lines red in the text log,
                        // while the fancy log receives the raw events.
                        switch (log.SourcePlayer)
                        {
                            case PlayerSide.Corporation:
                            {
                                logs.Add("<color=#5860FFFF>" + log.Text +
                                         "</color>");
                                break;
                            }
                            case PlayerSide.Runner:
                            {
                                logs.Add("<color=#FF4747FF>" + log.Text + "</color>");
                                break;
                            }
                            default:
                            {
                                logs.Add(log.Text);
                                break;
                            }
                        }

                        mFancyLog.AddLogEntry(log);
                    }

                    mTempMainUI.AddLogMessages(logs);
                }

                // At match end the settings button is hidden and the leave and log buttons are
                // shown.
                if (deserializedMessage.MatchEndedMessage != null)
                {
                    mLeaveGameButton.gameObject.SetActive(true);
                    mGenerateLogButton.gameObject.SetActive(true);
                    mSettingsButton.gameObject.SetActive(false);

                    if (deserializedMessage.MatchEndedMessage.Error != null)
                    {
                        mMatchEndPanel.ShowError(deserializedMessage.MatchEndedMessage.Error);
                    }
                    else
                    {
                        // Without an error, the winner must be one of the two sides, never Both or
                        // another value.
                        Asserts.True(deserializedMessage.MatchEndedMessage.Winner == PlayerSide.Corporation ||
                                     deserializedMessage.MatchEndedMessage.Winner == PlayerSide.Runner);
                        mMatchEndPanel.ShowWinner(deserializedMessage.MatchEndedMessage.Winner,
                            MatchEndReason.None);
                    }
                }
            }
        }

        /// <summary>
        /// Cards present in the previous model but missing from the new one are appended to it, so
        /// an update that lists only some cards still holds the full set. For example, if the
        /// previous model had ids 1, 2 and 3 and the update lists only 2, the result is the new 2
        /// plus the old 1 and 3.
        /// </summary>
        private void HandleNextGameStateMessage()
        {
            var gameStateModel = mGameStateQueue.First();
            mGameStateQueue.RemoveAt(0);

            if (mLastModelReceived != null)
            {
                foreach (var previouslyExistingCard in mLastModelReceived.Cards)
                {
                    //Is the card already in our update?
                    var cardAlreadyInModel =
                        gameStateModel.Cards.Any((card) =>
                            card.InstanceId == previouslyExistingCard.InstanceId);

                    //If it isn't, copy it over into the current game state model
                    if (!cardAlreadyInModel)
                    {
                        gameStateModel.Cards.Add(previouslyExistingCard);
                    }
                }
            }

            var gameState = ClientGameStateConversion.ModelToClientState(gameStateModel, mCardDatabase);

            // The merged model is stored, so a card left out of several updates in a row keeps
            // being carried forward.
            mLastModelReceived = gameStateModel;
            mLastGameStateReceived = gameState;

            // Drawn without a request, so the prompt shows the opponent text in grey until the
            // pending request is issued.
            PopulateViews(mLastGameStateReceived, null);
        }

        /// <summary>
        /// Removes and decodes the first stored response; callers check that the list is not empty
        /// first. The decoded Response field is a JObject, which is converted to the type named
        /// alongside it.
        /// </summary>
        private DecisionResponse PopCurrentReplayResponse()
        {
            var responseString = ReplayToPlayBack.ResponseStrings.First();
            ReplayToPlayBack.ResponseStrings.RemoveAt(0);

            var deserializedMessage = JsonConvert.DeserializeObject<ClientToServerMessage>(responseString);
            if (deserializedMessage.Response != null)
            {
                var responseType = ResolveMessageType(deserializedMessage.Response.Type, typeof(DecisionResponse));
                var response = deserializedMessage.Response.Response;
                var decodedResponse = (response as Newtonsoft.Json.Linq.JObject).ToObject(responseType);

                return (DecisionResponse)decodedResponse;
            }

            // Every stored string comes from SubmitResponse and so has a Response; the null return
            // only follows the assertion.
            Asserts.Unreachable();
            return null;
        }

        /// <summary>
        /// Rejects an empty name, a name Type.GetType cannot resolve, or a type that does not
        /// derive from baseType, and throws InvalidDataException for any of these. The names come
        /// from GetType().ToString(), as written by SubmitResponse.
        /// </summary>
        private static Type ResolveMessageType(string typeName, Type baseType)
        {
            var type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
            if (type == null || !baseType.IsAssignableFrom(type))
            {
                throw new InvalidDataException($"Unexpected message type '{typeName}'");
            }

            return type;
        }

        /// <summary>
        /// Issues the pending request. A replay response comes first, then an acting AI for the
        /// deciding side, then an auto-pass response, and otherwise the user is asked through the
        /// UI.
        /// </summary>
        private void HandlePendingRequest()
        {
            var request = mPendingRequest as ChooseCardsRequest;
            if (request != null)
            {
                if (1 == request.Constraints?.Count)
                {
                    var combos = WeightAlgorithms.MinimalCombinations(request.Constraints[0].MinimumSum, request.Constraints[0].MaximumSum,
                        request.OptionIds,
                        request.Constraints[0].Weights);
                    foreach (var combo in combos)
                    {
                        var comboString = combo.Select((id) => mLastGameStateReceived.GetCardInstanceById(id).Info.Title);
                    }
                }

                if (null == request.Constraints || 0 == request.Constraints.Count)
                {
                    var allCombos = WeightAlgorithms.UnweightedCombinations(request.MinToChoose, request.MaxToChoose, request.OptionIds);
                    foreach (var combo in allCombos)
                    {
                        var comboString = combo.Select((id) => mLastGameStateReceived.GetCardInstanceById(id).Info.Title);
                    }
                }
            }

            // The pending slot is emptied before the views are drawn, so Update does not issue the
            // same request again.
            mCurrentRequest = mPendingRequest;
            mPendingRequest = null;

            PopulateViews(mLastGameStateReceived, mCurrentRequest);

            if (mCurrentRequest != null)
            {
                // Computed up front but used only when neither a replay nor an acting AI takes the
                // request.
                var defaultResponse = GetAutoResponse(mCurrentRequest);

                if (ReplayToPlayBack != null && ReplayToPlayBack.ResponseStrings.Any())
                {
                    var replayResponse = PopCurrentReplayResponse();

                    SubmitResponse(replayResponse);
                }
                else if (mCurrentRequest.DecidingPlayer == PlayerSide.Corporation && mCorpAI != null && !mCorpAI.ObserveOnly)
                {
                    mCorpAI.StartThinking(mCurrentRequest);
                    mWaitingForCorpAi = true;
                }
                else if (mCurrentRequest.DecidingPlayer == PlayerSide.Runner && mRunnerAI != null && !mRunnerAI.ObserveOnly)
                {
                    mRunnerAI.StartThinking(mCurrentRequest);
                    mWaitingForRunnerAi = true;
                }
                else if (defaultResponse != null)
                {
                    SubmitResponse(defaultResponse);
                }
                else
                {
                    //submit a spoofed log, but let it think regardless
                    if (mCurrentRequest.DecidingPlayer == PlayerSide.Corporation && mCorpAI != null && mCorpAI.ObserveOnly)
                    {
                        mCorpAI.StartThinking(mCurrentRequest);
                        mWaitingForCorpAi = true;
                    }
                    else if (mCurrentRequest.DecidingPlayer == PlayerSide.Runner && mRunnerAI != null && mRunnerAI.ObserveOnly)
                    {
                        mRunnerAI.StartThinking(mCurrentRequest);
                        mWaitingForRunnerAi = true;
                    }

                    // Reaching a timing window or a click window clears pause-once.
                    if (mLastGameStateReceived.WaitReason == WaitReason.TimingWindow || mLastGameStateReceived.WaitReason == WaitReason.Click) //we should stop at certain windows by default
                    {
                        AutoPassSettings.FullControlUntilNextPAWOrActionWindow = false;
                    }
                    mNewTestUI.SetCurrentRequest(mCurrentRequest, mLastGameStateReceived);
                    mLayoutRoot.SetCurrentRequest(mCurrentRequest);

                    var availableActionsRequest = mCurrentRequest as AvailableActionsRequest;
                    if (availableActionsRequest != null)
                    {
                        if (mLastGameStateReceived.WaitReason == WaitReason.TimingWindow)
                        {
                            var pass =
                                availableActionsRequest.Actions.FirstOrDefault((a) => a.Type == PlayerActionType.PassPriority);

                            // Pass-and-pause is offered only without full control and when a pass
                            // exists. Clicking it passes and sets pause-once, and SubmitResponse
                            // removes the listener again.
                            if (!AutoPassSettings.FullControlAlways)
                            {
                                if (pass != null)
                                {
                                    mPassAndPauseButton.interactable = true;
                                    mPassAndPauseButton.onClick.AddListener(() =>
                                    {
                                        OnResponseSelected(new AvailableActionsResponse()
                                        {
                                            ChosenAction = pass
                                        });
                                        AutoPassSettings.FullControlUntilNextPAWOrActionWindow = true;
                                    });
                                }
                            }
                        }
                    }

                    var subRequest = mCurrentRequest as SelectSubroutinesRequest;
                    // A subroutine choice for exactly one card opens the encounter panel with that
                    // card's options and limits.
                    if (subRequest != null && subRequest.OptionsPerCard.Count == 1)
                    {
                        mEncounterPanel.BeginSelection(subRequest.OptionsPerCard.Single(), subRequest.Minimum,
                            subRequest.Maximum, subRequest.MaxBreakSet, subRequest.MaxBreaksFromSet, EncounterPanel.SelectionIconType.Break);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws every view from one state. The request decides the encounter panel title and the
        /// prompt text and colour.
        /// </summary>
        private void PopulateViews(ClientGameState gameState, DecisionRequest request)
        {
            mLayoutRoot.Populate(gameState);
            mTempMainUI.Populate(gameState);

            mLocalStatPanel.Populate(gameState, mViewSide);
            mOpponentStatPanel.Populate(gameState, mViewSide.GetOpponent());
            mWorldSpaceStats.Populate(gameState, mViewSide);

            // The run ladder shows during a run or an encounter. Encounter states are checked
            // before run states, so an encounter highlight wins when both apply.
            var displayRunLadder = gameState.EncounterState != EncounterState.None || gameState.RunState != RunState.None;
            mRunLadder.gameObject.SetActive(displayRunLadder);

            if (gameState.EncounterState == EncounterState.EncounteredIcePaidAbility)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Encounter);
            }
            else if (gameState.EncounterState == EncounterState.EncounterIceTrigger)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Encounter);
            }
            else if (gameState.EncounterState == EncounterState.ResolveUnbrokenSubroutines)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Subroutines);
            }
            else if (gameState.RunState == RunState.ApproachIce_Window_RezIce)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Approach);
            }
            else if (gameState.RunState == RunState.Movement_PaidAbility1)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Window1);
            }
            else if (gameState.RunState == RunState.Movement_JackOut)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.JackOut);
            }
            else if (gameState.RunState == RunState.Movement_MoveToNextPosition)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Move);
            }
            else if (gameState.RunState == RunState.Movement_PaidAbility2)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Window2);
            }
            else if (gameState.RunState == RunState.Success_Breach)
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.Breach);
            }
            else
            {
                mRunLadder.SetHighlight(RunLadder.HighlightType.None);
            }

            mTurnSequence.SetSide(gameState.ActivePlayer);
            // The turn sequence shows only outside runs and only while the match is in progress.
            mTurnSequence.gameObject.SetActive(gameState.RunState == RunState.None && gameState.MatchState == MatchState.InProgress);
            if (gameState.TurnState == TurnState.RunnerPreTurnBeginsWindow)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.PreTurn);
            }
            else if (gameState.TurnState == TurnState.RunnerTurnBegins)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.RunnerTurnStart);
            }
            else if (gameState.TurnState == TurnState.RunnerAction)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.Click);
            }
            else if (gameState.TurnState == TurnState.RunnerDiscard)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.Discard);
            }
            else if (gameState.TurnState == TurnState.RunnerPreEndOfTurnWindow)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.PostDiscard);
            }
            else if (gameState.TurnState == TurnState.RunnerEndOfTurn)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.End);
            }
            else if (gameState.TurnState == TurnState.CorpPreTurnBeginsWindow)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.PreTurn);
            }
            else if (gameState.TurnState == TurnState.CorpTurnBeginsCheckpoint)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.CorpTurnStart);
            }
            else if (gameState.TurnState == TurnState.CorpAction)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.Click);
            }
            else if (gameState.TurnState == TurnState.CorpDiscardAndCheckpoint)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.Discard);
            }
            else if (gameState.TurnState == TurnState.CorpPreEndOfTurnWindow)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.PostDiscard);
            }
            else if (gameState.TurnState == TurnState.CorpEndOfTurnCheckpoint)
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.End);
            }
            else if (gameState.TurnState == TurnState.RunnerActionPhaseTimingWindow)
            {
                if (gameState.RunnerRemainingClicks == 0)
                {
                    mTurnSequence.SetPhase(TurnSequence.PhaseType.PostClick);
                }
                else
                {
                    mTurnSequence.SetPhase(TurnSequence.PhaseType.PreClick);
                }
            }
            else if (gameState.TurnState == TurnState.CorpActionPhaseTimingWindow)
            {
                if (gameState.CorpRemainingClicks == 0)
                {
                    mTurnSequence.SetPhase(TurnSequence.PhaseType.PostClick);
                }
                else
                {
                    mTurnSequence.SetPhase(TurnSequence.PhaseType.PreClick);
                }
            }
            else
            {
                mTurnSequence.SetPhase(TurnSequence.PhaseType.None);
            }

            // With no card being encountered, a single-card subroutine request supplies the card
            // instead. In that case subRequest is set, which makes every subroutine show as
            // Normal.
            var encounteredCard = gameState.EncounteredCard;
            SelectSubroutinesRequest subRequest = null;
            if (encounteredCard == null)
            {
                subRequest = request as SelectSubroutinesRequest;
                if (subRequest != null && subRequest.OptionsPerCard.Count == 1)
                {
                    encounteredCard = gameState.GetCardInstanceById(subRequest.Cards[0]);
                }
            }

            mEncounterPanel.gameObject.SetActive(encounteredCard != null);

            if (encounteredCard != null)
            {
                var subs = new List<EncounterPanel.SubroutineDisplayState>();
                for (int i = 0; i < encounteredCard.Subroutines.Count; ++i)
                {
                    // BrokenSubroutines is indexed by subroutine position, so it must have at
                    // least as many entries as the card has subroutines.
                    var broken = subRequest == null && gameState.BrokenSubroutines[i];
                    var active = subRequest == null && gameState.ResolvingSubroutineIndex == i;
                    var sub = encounteredCard.Subroutines[i];
                    subs.Add(new EncounterPanel.SubroutineDisplayState()
                    {
                        State = broken ? EncounterPanel.SubroutineState.Broken : active ? EncounterPanel.SubroutineState.Current : EncounterPanel.SubroutineState.Normal,
                        Text = sub
                    });
                }

                mEncounterPanel.SetSubroutines(subs);
                mEncounterPanel.SetTitleText(subRequest != null
                    ? "Activate a subroutine on " + encounteredCard.Info.Title + "?"
                    : "Encountering " + encounteredCard.Info.Title);
            }

            // When the viewed side is the one deciding, its own prompt is shown in a green frame;
            // otherwise the opponent prompt is shown in grey.
            if (request != null && request.DecidingPlayer == mViewSide)
            {
                mPromptPanel.SetTitleText(gameState.Prompt);
                mPromptPanel.SetFrameColor(Color.green);
            }
            else
            {
                mPromptPanel.SetTitleText(gameState.OpponentPrompt);
                mPromptPanel.SetFrameColor(Color.grey);
            }
        }

        /// <summary>
        /// Starts a local game with no AI, using the decks chosen in the front end, so both sides
        /// are played by hand.
        /// </summary>
        private void OnInProcessEngineClicked()
        {
            mCorpDeck = mFrontEndUI.CorpDeck;
            mRunnerDeck = mFrontEndUI.RunnerDeck;

            StartGameWithInProcessEngine(false, false);
        }

        /// <summary>
        /// Each report is written to both maps; only the map of the side being waited on reaches a
        /// panel.
        /// </summary>
        private void OnAiProgress(int taskId, float percent)
        {
            mCorpAiProgress[taskId] = percent;
            mRunnerAiProgress[taskId] = percent;
        }

        /// <summary>
        /// The chosen side is the human one: Corporation adds a Runner AI, Runner adds a Corp AI,
        /// and Both adds two AIs and views as Corporation.
        /// </summary>
        private void OnPlayAgainstAiClicked(PlayerSide side)
        {
            mViewSide = side == PlayerSide.Both ? PlayerSide.Corporation : side;
            mCorpDeck = mFrontEndUI.CorpDeck;
            mRunnerDeck = mFrontEndUI.RunnerDeck;

            var usingRunnerAi = side == PlayerSide.Corporation || side == PlayerSide.Both;
            var usingCorpAi = side == PlayerSide.Runner || side == PlayerSide.Both;
            StartGameWithInProcessEngine(usingRunnerAi, usingCorpAi);
        }

        /// <summary>
        /// Replaces the network with a local host. It sets the human side only when exactly one AI
        /// plays, applies the replay seed before an explicit seed, records the replay header,
        /// starts the host, and then creates the AIs on the host's game state.
        /// </summary>
        private void StartGameWithInProcessEngine(bool usingRunnerAi, bool usingCorpAi, int corpDeckSeed = -1,
            int runnerDeckSeed = -1, int gameStateSeed = -1)
        {
            var noisy = false;

            var runnerTitles = mRunnerDeck.GetTitleList();
            var corpTitles = mCorpDeck.GetTitleList();

            var fakeHost = new FakeHost(runnerTitles, corpTitles, mCardDatabase, noisy);
            if (usingRunnerAi != usingCorpAi)
            {
                fakeHost.HumanSide = usingRunnerAi ? PlayerSide.Corporation : PlayerSide.Runner;
            }
            if (ReplayToPlayBack != null)
            {
                // A replay's seed is applied both to the session and to a new RNG for the game
                // state, so the shuffles repeat.
                fakeHost.GetGameSession().RandomSeed = ReplayToPlayBack.RandomSeed;
                fakeHost.GetGameSession().GameState.RNG = new System.Random(ReplayToPlayBack.RandomSeed);
            }
            else if (gameStateSeed > -1)
            {
                fakeHost.GetGameSession().RandomSeed = gameStateSeed;
                fakeHost.GetGameSession().GameState.RNG = new System.Random(gameStateSeed);
            }

            mMatchId = Guid.NewGuid();

            // Read back from the session, so the recording holds whichever seed the host ends up
            // with.
            ReplayBeingRecorded.RandomSeed = fakeHost.GetGameSession().RandomSeed;
            ReplayBeingRecorded.CorpDeck = corpTitles;
            ReplayBeingRecorded.RunnerDeck = runnerTitles;
            ReplayBeingRecorded.MatchId = mMatchId;


            // The host is started with true only when an explicit game state seed was given.
            fakeHost.Start(gameStateSeed > -1);
            // From here the host is polled and sent to exactly like a network connection.
            mNetworkConnection = fakeHost;

            StartMatchDisplay();
            mMatchmakingState = MatchmakingState.InMatch;

            ReplayBeingRecorded.GitCommit = GitCommitReference;

            ReplayBeingRecorded.UsingRunnerAi = usingRunnerAi;
            ReplayBeingRecorded.UsingCorpAi = usingCorpAi;

            if (usingRunnerAi)
            {
                // The global strategy instance is cleared before a new one is built for this game.
                RunnerStrategy.ClearGlobalInstance();
                var innerAi = new RunnerStrategy(mCardDatabase, FakeHost.Instance.GetGameSession().GameState, OnAiProgress, true);
                mRunnerAI = new AsyncAi(innerAi);

                // During playback the AI only observes, and the replay supplies its side's
                // answers.
                mRunnerAI.ObserveOnly = ReplayToPlayBack != null;
            }

            if (usingCorpAi)
            {
                CorpStrategy.ClearGlobalInstance();
                var innerAi = new CorpStrategy(mCardDatabase, FakeHost.Instance.GetGameSession().GameState, OnAiProgress, true);
                mCorpAI = new AsyncAi(innerAi);

                mCorpAI.ObserveOnly = ReplayToPlayBack != null;
            }
        }

        /// <summary>
        /// The request is only stored here; HandleNextNetworkMessage sends it once the server's
        /// ConnectionInfo arrives.
        /// </summary>
        private void ConnectAndFindMatch(string ipAddress, int port)
        {
            mMatchRequestMessage = new ClientToServerMessage()
            {
                RequestMatchMsg = new RequestMatchMessage()
                {
                    CorpDeckList = mCorpDeck.GetTitleList().ToArray(),
                    RunnerDeckList = mRunnerDeck.GetTitleList().ToArray()
                }
            };

            ConnectToServer(ipAddress, port);
        }

        private void OnConnectToServerClicked(string ipAddress, int port)
        {
            mCorpDeck = mFrontEndUI.CorpDeck;
            mRunnerDeck = mFrontEndUI.RunnerDeck;

            ConnectAndFindMatch(ipAddress, port);
        }

        private void OnHostFriendMatchClicked(string ipAddress, int port)
        {
            mCorpDeck = mFrontEndUI.CorpDeck;
            mRunnerDeck = mFrontEndUI.RunnerDeck;

            mMatchRequestMessage = new ClientToServerMessage()
            {
                RequestFriendMatchMsg = new RequestFriendMatchMessage()
                {
                    CorpDeckList = mCorpDeck.GetTitleList().ToArray(),
                    RunnerDeckList = mRunnerDeck.GetTitleList().ToArray()
                }
            };

            ConnectToServer(ipAddress, port);
        }

        private void OnJoinFriendMatchClicked(string ipAddress, int port, string code)
        {
            mCorpDeck = mFrontEndUI.CorpDeck;
            mRunnerDeck = mFrontEndUI.RunnerDeck;

            mMatchRequestMessage = new ClientToServerMessage()
            {
                JoinFriendMatchMsg = new JoinFriendMatchMessage()
                {
                    CorpDeckList = mCorpDeck.GetTitleList().ToArray(),
                    RunnerDeckList = mRunnerDeck.GetTitleList().ToArray(),
                    FriendMatchCode = code
                }
            };

            ConnectToServer(ipAddress, port);
        }

        /// <summary>
        /// Only sets a flag under mLock; Update applies the change on the next frame.
        /// </summary>
        private void OnConnectionSuccess()
        {
            lock (mLock)
            {
                mIsConnected = true;
            }
        }

        private void OnConnectionFail()
        {
            lock (mLock)
            {
                mConnectionFailed = true;
            }
        }

        /// <summary>
        /// Subscribes to both callbacks before the non-blocking connect starts, so neither outcome
        /// is missed. Surrounding spaces are trimmed from the address.
        /// </summary>
        private void ConnectToServer(String ipAddress, int port)
        {
            var conn = new NetworkClient();
            mNetworkConnection = conn;
            mMatchmakingState = MatchmakingState.Connecting;
            Debug.Log("Connecting");
            mFrontEndUI.ShowConnecting();

            conn.Connected += OnConnectionSuccess;
            conn.ConnectFailed += OnConnectionFail;
            conn.DirectConnectNonBlocking(ipAddress.Trim(), port);
        }


        /// <summary>
        /// Hides the front end, wires the scene's LayoutRoot and creates the two helper UIs. Both
        /// the layout and NewTestUI route user choices to OnResponseSelected, and all views then
        /// get the current view side.
        /// </summary>
        private void StartMatchDisplay()
        {
            mFrontEndUI.Hide();
            mMatchDisplay.gameObject.SetActive(true);
            mLayoutCamera.gameObject.SetActive(true);

            mLayoutRoot = FindObjectOfType<LayoutRoot>();
            mLayoutRoot.Inject(mLayoutCamera, GameObject.Find("CardPreview"), mImageCache);
            mLayoutRoot.ResponseSelected += OnResponseSelected;
            mTempMainUI = new GameObject("TempMainUI").AddComponent<TempMainUI>();
            mTempMainUI.SetViewSide(PlayerSide.Corporation);
            mNewTestUI = new GameObject("NewTestUI").AddComponent<NewTestUI>();
            mNewTestUI.ResponseSelected += OnResponseSelected;
            mNewTestUI.Init(mCardDatabase);

            mLayoutRoot.SetViewSide(mViewSide);
            mTempMainUI.SetViewSide(mViewSide);
            mFancyLog.SetViewSide(mViewSide);
        }

        /// <summary>
        /// Closes an open panel; opening it needs a received state and a match that has not ended.
        /// </summary>
        private void ToggleSettingsPanel()
        {
            if (mSettingsPanel.gameObject.activeInHierarchy)
            {
                mSettingsPanel.gameObject.SetActive(false);
            }
            else
            {
                if (mLastGameStateReceived != null && mLastGameStateReceived.MatchState != MatchState.Ended)
                    mSettingsPanel.Show(true);
            }
        }

        /// <summary>
        /// Writes the recorded replay to a new file with a random name in the persistent data
        /// folder, logged at error level.
        /// </summary>
        private void GeneratePlayerLog()
        {
            var replayText = JsonConvert.SerializeObject(ReplayBeingRecorded, Formatting.Indented);
            var fileName = String.Format("replay_{0}.json", Guid.NewGuid());
            string filePath = Path.Combine(Application.persistentDataPath, fileName);
            File.WriteAllText(filePath, replayText);
            Debug.LogError("Log generated manually by user.\nReplay saved to " + filePath);
        }

        /// <summary>
        /// Requires the current request to be a SelectSubroutinesRequest for exactly one card,
        /// because Single throws otherwise.
        /// </summary>
        private void OnEncounterPanelSelectionMade(List<int> selectedIndices)
        {
            var card = (mCurrentRequest as SelectSubroutinesRequest).Cards.Single();
            OnResponseSelected(SelectSubroutinesResponse.FromRequestAndSubList(mCurrentRequest, selectedIndices));
        }

        /// <summary>
        /// The concede message is sent directly, so it is not added to the replay and does not
        /// start the ping timer.
        /// </summary>
        private void OnConcedeButtonClicked()
        {
            var msg = new ClientToServerMessage()
            {
                ConcedeMsg = new ConcedeMessage()
            };
            var msgString = JsonConvert.SerializeObject(msg, Formatting.Indented, JSON_SETTINGS);
            mNetworkConnection.Send(msgString);
        }

        /// <summary>
        /// The user's path to SubmitResponse. Holding either Ctrl key sets pause-once. A face-down
        /// Corp install of an agenda, asset or upgrade, with the always-stop setting on, asks to
        /// stop at the next rez window.
        /// </summary>
        private void OnResponseSelected(DecisionResponse response)
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                AutoPassSettings.FullControlUntilNextPAWOrActionWindow = true;
            }

            var asAvailableAction = response as AvailableActionsResponse;
            if (asAvailableAction != null && asAvailableAction.ChosenAction.Type == PlayerActionType.InstallCorp)
            {
                var cardToInstall = mLastGameStateReceived.GetCardInstanceById(asAvailableAction.ChosenAction.Card1Id);
                if ((cardToInstall.Info.Type == CardType.Agenda || cardToInstall.Info.Type == CardType.Asset ||
                     cardToInstall.Info.Type == CardType.Upgrade)
                    && AutoPassSettings.AlwaysStopToRezNewInstall && !asAvailableAction.ChosenAction.FaceUp)
                {
                    AutoPassSettings.StopAtNextRezWindow = true;
                }
            }

            SubmitResponse(response);
        }

        /// <summary>
        /// Clears the request in both UIs before sending, so a second choice cannot answer it
        /// again, and removes the pass listeners added by HandlePendingRequest.
        /// </summary>
        private void SubmitResponse(DecisionResponse response)
        {
            mCurrentRequest = null;
            mNewTestUI.SetCurrentRequest(null, null);
            mLayoutRoot.SetCurrentRequest(null);

            //Remove pass listener
            mPassAndPauseButton.interactable = false;
            mPassAndPauseButton.onClick.RemoveAllListeners();

            // The runtime type name travels with the response so the receiver can rebuild the
            // concrete type.
            var responseObject = new ClientToServerResponse()
            {
                Response = response,
                Type = response.GetType().ToString()
            };

            var responseMessage = new ClientToServerMessage()
            {
                Response = responseObject
            };

            var responseMessageString = JsonConvert.SerializeObject(responseMessage, Formatting.Indented, JSON_SETTINGS);

            // The exact sent string is recorded, which is what PopCurrentReplayResponse later
            // decodes.
            ReplayBeingRecorded.ResponseStrings.Add(responseMessageString);

            mNetworkConnection.Send(responseMessageString);

            // Starting an already running stopwatch has no effect, so back-to-back responses are
            // timed from the first one.
            mPingTimer.Start();
        }

        /// <summary>
        /// Auto-pass rules see the current settings, the last received state and the request.
        /// </summary>
        private DecisionResponse GetAutoResponse(DecisionRequest req)
        {
            return AutoPass.GetAutoResponse(new AutoPassRequest(AutoPassSettings, mLastGameStateReceived, req));
        }


        /// <summary>
        /// Holding Ctrl+Shift+F4 shows the average ping in a 200 by 20 label at the bottom right;
        /// with no samples the average is 0.
        /// </summary>
        void OnGUI()
        {
            if (Input.GetKey(KeyCode.F4) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
            {
                var avg = mPingTimes.Any() ? mPingTimes.Average() : 0;
                var text = $"Average Ping: {avg:0.00}ms";
                GUI.Label(new Rect(Screen.width - 200, Screen.height - 20, 200, 20), text);
            }
        }
    }
}
