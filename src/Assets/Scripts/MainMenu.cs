/*
 * Drives the main menu screen and reports the player's choices through C# events rather than
 * starting matches itself. Awake wires every button to either raise one of those events or switch
 * the screen locally. Outside code then calls the Show methods, which all route through GoToMode
 * so that only one view's containers are visible at a time. Init must run before SetRunnerDeck or
 * SetCorpDeck, because those use the stored deck repository and image cache. Each deck setter
 * records whether its deck is supported and recomputes which play buttons are enabled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private GameObject mWaitingForFriendContainer;
    [SerializeField] private GameObject mJoiningFriendContainer;
    [SerializeField] private GameObject mConnectingContainer;
    [SerializeField] private GameObject mWaitingForMatchContainer;

    [SerializeField] private Button mSettingsButton;

    [SerializeField] private Button mPlayFriendAsCorpButton;
    [SerializeField] private Button mPlayFriendAsRunnerButton;
    [SerializeField] private Button mPlayAiAsCorpButton;
    [SerializeField] private Button mPlayAiAsRunnerButton;
    [SerializeField] private Button mPlayAiAsRandomButton;
    [SerializeField] private Button mLocalTestButton;
    [SerializeField] private Button mMatchmakingButton;
    [SerializeField] private TMP_Text mErrorMessage;
    
    [SerializeField] private Button mManageDecksButton;

    [SerializeField] private DeckWidget mRunnerDeckWidget;
    [SerializeField] private DeckWidget mCorpDeckWidget;

    [SerializeField] private GameObject mCorpDeckPanel;
    [SerializeField] private GameObject mRunnerDeckPanel;

    [SerializeField] private GameObject mMainMenuButtonContainer;

    [SerializeField] private Button mChangeCorpDeckButton;
    [SerializeField] private Button mChangeRunnerDeckButton;
    
    [SerializeField] private SettingsPanel mSettingsPanel;

    [SerializeField] private TMP_Text mNewVersionText;

    [SerializeField] private Button mJoinButton;
    [SerializeField] private Button mCancelJoinFriendButton;
    [SerializeField] private TMP_InputField mFriendCodeInputField;
    [SerializeField] private TMP_InputField mFriendCodeReadOnlyField;
    [SerializeField] private Button mCopyToClipboardButton;

    public event Action PlayFriendAsCorpClicked;
    public event Action<string> JoinWithFriendCodeClicked;
    public event Action PlayAiAsCorpClicked;
    public event Action PlayAiAsRunnerClicked;
    public event Action LocalTestClicked;
    public event Action ManageDecksClicked;
    public event Action MatchmakingClicked;
    public event Action ChangeCorpDeckClicked;
    public event Action ChangeRunnerDeckClicked;
    /// <summary>
    /// Selects which containers GoToMode shows; Error matches no container, so it hides all of
    /// them.
    /// </summary>
    private enum MainMenuMode { MainMenu, Connecting, WaitingForFriend, WaitingForMatch, EnterFriendCode, Error }

    /// <summary>
    /// Both flags start false and are only updated by SetRunnerDeck and SetCorpDeck, so they
    /// reflect the last deck passed to each.
    /// </summary>
    private bool mRunnerDeckSupported;
    private bool mCorpDeckSupported;

    private DeckRepository mDeckRepository;
    private ImageCache mImageCache;
    
    private void Awake()
    {
        // The Join button stays disabled until the code field's text changes to something
        // non-empty, enforced by the listener at the end of Awake.
        mJoinButton.interactable = false;
        
        mPlayFriendAsCorpButton.onClick.AddListener(() => { PlayFriendAsCorpClicked?.Invoke(); });
        // Playing a friend as Runner raises no event here; it opens the code entry view, and the
        // Join button later raises JoinWithFriendCodeClicked with the typed code.
        mPlayFriendAsRunnerButton.onClick.AddListener(ShowEnterFriendCode);
        mPlayAiAsCorpButton.onClick.AddListener(() => { PlayAiAsCorpClicked?.Invoke(); });
        mPlayAiAsRunnerButton.onClick.AddListener(() => { PlayAiAsRunnerClicked?.Invoke(); });
        // Range with int arguments excludes the upper bound, so the roll is 0 or 1 and each side
        // is chosen with even odds.
        mPlayAiAsRandomButton.onClick.AddListener(() => { if (UnityEngine.Random.Range(0, 2) == 0) PlayAiAsCorpClicked?.Invoke(); else PlayAiAsRunnerClicked?.Invoke(); });
        mChangeCorpDeckButton.onClick.AddListener(() => { ChangeCorpDeckClicked?.Invoke(); });
        mChangeRunnerDeckButton.onClick.AddListener(() => { ChangeRunnerDeckClicked?.Invoke(); });
        mSettingsButton.onClick.AddListener(() => { ToggleSettingsPanel(); });
        mLocalTestButton.onClick.AddListener(() => { LocalTestClicked?.Invoke(); });
        mMatchmakingButton.onClick.AddListener(() => { MatchmakingClicked?.Invoke(); });
        mManageDecksButton.onClick.AddListener(() => { ManageDecksClicked?.Invoke(); });
        mJoinButton.onClick.AddListener(() => { JoinWithFriendCodeClicked?.Invoke(mFriendCodeInputField.text); });
        mCopyToClipboardButton.onClick.AddListener(() => { GUIUtility.systemCopyBuffer = mFriendCodeReadOnlyField.text; });
        mCancelJoinFriendButton.onClick.AddListener(() => { ShowMainMenu(); });
        // A field cleared back to length 0 disables Join again.
        mFriendCodeInputField.onValueChanged.AddListener((string s) => { mJoinButton.interactable = s.Length > 0; });
    }

    public void Init(DeckRepository deckRepository, ImageCache imageCache)
    {
        mDeckRepository = deckRepository;
        mImageCache = imageCache;
    }

    /// <summary>
    /// Each container is active only for its own mode; the deck panels and button container appear
    /// only in MainMenu, so every other mode hides the menu itself.
    /// </summary>
    private void GoToMode(MainMenuMode mode)
    {
        mWaitingForFriendContainer.SetActive(mode == MainMenuMode.WaitingForFriend);
        mJoiningFriendContainer.SetActive(mode == MainMenuMode.EnterFriendCode);
        mConnectingContainer.SetActive(mode == MainMenuMode.Connecting);
        mWaitingForMatchContainer.SetActive(mode == MainMenuMode.WaitingForMatch);
        mCorpDeckPanel.SetActive(mode == MainMenuMode.MainMenu);
        mRunnerDeckPanel.SetActive(mode == MainMenuMode.MainMenu);
        mMainMenuButtonContainer.SetActive(mode == MainMenuMode.MainMenu);
    }

    /// <summary>
    /// The error message's visibility is left as is, so an error shown earlier stays visible after
    /// returning here.
    /// </summary>
    public void ShowMainMenu()
    {
        GoToMode(MainMenuMode.MainMenu);
    }
    
    public void ShowConnecting()
    {
        GoToMode(MainMenuMode.Connecting);
        mErrorMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// The mode is not changed; the message is shown on top of whatever view is current until a
    /// later Show call hides it.
    /// </summary>
    public void ShowError(string error)
    {
        mErrorMessage.text = error;
        mErrorMessage.gameObject.SetActive(true);
    }

    /// <summary>
    /// The code is written into the read-only field, and the copy button copies it from there to
    /// the system clipboard.
    /// </summary>
    public void ShowWaitingForFriend(string code)
    {
        mFriendCodeReadOnlyField.text = code;
        GoToMode(MainMenuMode.WaitingForFriend);
        mErrorMessage.gameObject.SetActive(false);
    }

    public void ShowWaitingForMatch()
    {
        GoToMode(MainMenuMode.WaitingForMatch);
    }
    
    public void ShowEnterFriendCode()
    {
        GoToMode(MainMenuMode.EnterFriendCode);
        mErrorMessage.gameObject.SetActive(false);
    }

    public void SetRunnerDeck(Deck deck)
    {
        mRunnerDeckWidget.SetDeck(deck, mImageCache);
        mRunnerDeckSupported = mDeckRepository.IsDeckSupported(deck);
        RefreshButtonInteractability();
    }
    
    public void SetCorpDeck(Deck deck)
    {
        mCorpDeckWidget.SetDeck(deck, mImageCache);
        mCorpDeckSupported = mDeckRepository.IsDeckSupported(deck);
        RefreshButtonInteractability();
    }

    /// <summary>
    /// AI games and the local test need both decks supported, while each friend button needs only
    /// its own side's deck. For example, a supported Corp deck and an unsupported Runner deck
    /// enable only Play Friend as Corp among these buttons.
    /// </summary>
    private void RefreshButtonInteractability()
    {
        var canPlayAi = mRunnerDeckSupported && mCorpDeckSupported;
        mPlayAiAsCorpButton.interactable = canPlayAi;
        mPlayAiAsRunnerButton.interactable = canPlayAi;
        mPlayAiAsRandomButton.interactable = canPlayAi;
        mLocalTestButton.interactable = canPlayAi;

        mPlayFriendAsCorpButton.interactable = mCorpDeckSupported;
        mPlayFriendAsRunnerButton.interactable = mRunnerDeckSupported;
    }

    /// <summary>
    /// An open panel is hidden directly; a closed one is opened through the panel's own Show
    /// method.
    /// </summary>
    public void ToggleSettingsPanel()
    {
        if (mSettingsPanel.gameObject.activeInHierarchy)
        {
            mSettingsPanel.gameObject.SetActive(false);
            return;
        }
        
        mSettingsPanel.Show(false);
    }

    public void ShowNewVersionText()
    {
        mNewVersionText.gameObject.SetActive(true);
    }
}
