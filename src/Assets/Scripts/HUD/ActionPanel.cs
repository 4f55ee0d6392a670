using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActionPanel : MonoBehaviour
{
    /// <summary>
    /// Only OnlyChoice recolours the pass button; Warning, Danger and OnlyChoice each switch on a
    /// matching icon, and Normal shows none.
    /// </summary>
    public enum PassButtonStyle
    {
        Normal,
        OnlyChoice,
        Warning,
        Danger,
    }
    [SerializeField] private UnityEngine.RectTransform mBasicActionPanel;
    [SerializeField] private UnityEngine.RectTransform mOptionPanel;
    [SerializeField] private UnityEngine.RectTransform mActionListPanel;
    [SerializeField] private UnityEngine.RectTransform mJackOutContinuePanel;
    [SerializeField] private UnityEngine.RectTransform mPassPanel;
    [SerializeField] private ScrollRect mScrollRect;
    [SerializeField] private Button mCreditButton;
    [SerializeField] private Button mDrawButton;
    [SerializeField] private Button mContinueRunButton;
    [SerializeField] private Button mJackOutButton;
    [SerializeField] private Button mThirdBasicActionButton;
    [SerializeField] private Button mPassButton;
    [SerializeField] private GameObject mDangerIcon;
    [SerializeField] private GameObject mWarningIcon;
    [SerializeField] private GameObject mDoneIcon;

    [SerializeField] private TextMeshProUGUI mPassInfoText;
    [SerializeField] private RectTransform mListContentRoot;
    [SerializeField] private Button mListButtonPrefab;

    [SerializeField] private Button mOptionButton1;
    [SerializeField] private Button mOptionButton2;
    [SerializeField] private Button mOptionButton3;

    /// <summary>
    /// Replaced on each matching Show call; the Awake listeners read these fields at click time,
    /// and a null callback makes the click do nothing.
    /// </summary>
    Action OnCreditClicked;
    Action OnDrawClicked;
    Action OnContinueRunClicked;
    Action OnJackOutClicked;
    Action OnThirdBasicActionClicked;
    Action OnPassButtonClicked;
    List<Action> OnListButtonClicked;
    List<Button> mButtonList = new();
    ColorBlock mInitialPassButtonColors;

    public void Awake()
    {
        mCreditButton.onClick.AddListener(() => { OnCreditClicked?.Invoke(); });
        mDrawButton.onClick.AddListener(() => { OnDrawClicked?.Invoke(); });
        mThirdBasicActionButton.onClick.AddListener(() => { OnThirdBasicActionClicked?.Invoke(); });
        mContinueRunButton.onClick.AddListener(() => { OnContinueRunClicked?.Invoke(); });
        mJackOutButton.onClick.AddListener(() => { OnJackOutClicked?.Invoke(); });
        mPassButton.onClick.AddListener(() => { OnPassButtonClicked?.Invoke(); });

        // Saved before any recolouring so every style other than OnlyChoice can restore the
        // inspector's colours.
        mInitialPassButtonColors = mPassButton.colors;
    }

    public void ShowBasicActions(bool creditEnabled, bool drawEnabled, bool thirdActionEnabled, string thirdActionText,
        Action onCreditClicked, Action onDrawClicked, Action onThirdBasicActionClicked)
    {
        mActionListPanel.gameObject.SetActive(false);
        mBasicActionPanel.gameObject.SetActive(true);
        mOptionPanel.gameObject.SetActive(false);
        mJackOutContinuePanel.gameObject.SetActive(false);
        mPassPanel.gameObject.SetActive(false);

        OnCreditClicked = onCreditClicked;
        OnDrawClicked = onDrawClicked;
        OnThirdBasicActionClicked = onThirdBasicActionClicked;
        mCreditButton.interactable = creditEnabled;
        mDrawButton.interactable = drawEnabled;
        mThirdBasicActionButton.interactable = thirdActionEnabled;
        // Expects the label at child path Image/Text; Find returns null and the call throws if the
        // hierarchy differs.
        mThirdBasicActionButton.transform.Find("Image/Text").GetComponent<TextMeshProUGUI>().text = thirdActionText;
    }

    public void ShowPassButton(PassButtonStyle style, Action onPassClicked, string infoText)
    {
        mActionListPanel.gameObject.SetActive(false);
        mBasicActionPanel.gameObject.SetActive(false);
        mOptionPanel.gameObject.SetActive(false);
        mJackOutContinuePanel.gameObject.SetActive(false);
        mPassPanel.gameObject.SetActive(true);

        OnPassButtonClicked = onPassClicked;
        mPassButton.interactable = true;
        mPassInfoText.text = infoText;
        mDangerIcon.SetActive(style == PassButtonStyle.Danger);
        mWarningIcon.SetActive(style == PassButtonStyle.Warning);
        mDoneIcon.SetActive(style == PassButtonStyle.OnlyChoice);
        // OnlyChoice tints the button green in its normal, highlighted and pressed states; the
        // assigned ColorBlock replaces the old one entirely.
        if (style == PassButtonStyle.OnlyChoice)
        {
            ColorBlock buttonBlock = mPassButton.colors;
            buttonBlock.pressedColor = new Color(0.0f, 0.5f, 0.0f, 1.0f);
            buttonBlock.normalColor = new Color(0.0f, 0.9f, 0.0f, 1.0f);
            buttonBlock.highlightedColor = new Color(0.0f, 1f, 0.0f, 1.0f);
            mPassButton.colors = buttonBlock;
        }
        else
        {
            mPassButton.colors = mInitialPassButtonColors;
        }
    }

    public void ShowJackOutContinue(bool continueEnabled, bool jackOutEnabled, Action onContinueRunClicked,
        Action onJackOutClicked)
    {
        mActionListPanel.gameObject.SetActive(false);
        mBasicActionPanel.gameObject.SetActive(false);
        mOptionPanel.gameObject.SetActive(false);
        mJackOutContinuePanel.gameObject.SetActive(true);
        mPassPanel.gameObject.SetActive(false);

        OnContinueRunClicked = onContinueRunClicked;
        OnJackOutClicked = onJackOutClicked;
        mContinueRunButton.interactable = continueEnabled;
        mJackOutButton.interactable = jackOutEnabled;
    }

    /// <summary>
    /// Up to three options use the fixed option row and four or more use the scrolling list; an
    /// empty list shows the option row with all three buttons hidden. onListButtonClicked, and
    /// enabled when given, must have an entry for each option index.
    /// </summary>
    public void ShowActionList(List<string> options, List<Action> onListButtonClicked, List<bool> enabled = null)
    {
        mActionListPanel.gameObject.SetActive(options.Count >= 4);
        mBasicActionPanel.gameObject.SetActive(false);
        mOptionPanel.gameObject.SetActive(options.Count < 4);
        mJackOutContinuePanel.gameObject.SetActive(false);
        mPassPanel.gameObject.SetActive(false);

        OnListButtonClicked = onListButtonClicked;

        if (options.Count <= 3)
        {
            List<Button> choiceButtons = new() { mOptionButton1, mOptionButton2, mOptionButton3 };
            // Options fill the row from the right: with two options the offset is 1, so button 1
            // is hidden and options 0 and 1 land on buttons 2 and 3.
            var offset = choiceButtons.Count - options.Count;
            for (int i = 0; i < offset; i++)
            {
                choiceButtons[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < options.Count; i++)
            {
                var index = i + offset;
                // Copied into a local so each lambda captures its own option index rather than the
                // shared loop variable.
                var optionIndex = i;
                choiceButtons[index].gameObject.SetActive(true);
                choiceButtons[index].GetComponentInChildren<TextMeshProUGUI>().text = options[optionIndex];
                choiceButtons[index].interactable = enabled == null || enabled[optionIndex];
                // The fixed option buttons are reused, so old listeners are cleared before binding
                // the new index.
                choiceButtons[index].onClick.RemoveAllListeners();
                choiceButtons[index].onClick.AddListener(() => { OnListButtonClicked[optionIndex]?.Invoke(); });
            }

            return;
        }

        // Grows the pooled list buttons to the option count; buttons are never destroyed, so the
        // pool keeps its largest size.
        while (mButtonList.Count < options.Count)
        {
            Button newButton = GameObject.Instantiate(mListButtonPrefab);
            mButtonList.Add(newButton);
            newButton.transform.SetParent(mListContentRoot);
            // Each pooled button is bound once to its own slot index and looks up the current
            // OnListButtonClicked at click time, so its listener never needs rebinding.
            int capturedButtonIndex = mButtonList.Count - 1;
            newButton.onClick.AddListener(() => { OnListButtonClicked[capturedButtonIndex]?.Invoke(); });
        }

        // Surplus pooled buttons from an earlier, longer list are hidden rather than removed.
        for (int i = options.Count; i < mButtonList.Count; i++)
        {
            mButtonList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < options.Count; i++)
        {
            Button button = mButtonList[i];
            button.gameObject.SetActive(true);
            button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = options[i];
            button.interactable = enabled == null || enabled[i];
        }

        // Forces layout to rebuild with the new buttons before scrolling, so the scroll position
        // is applied to the updated content size.
        Canvas.ForceUpdateCanvases();
        // A normalized position of (0, 1) scrolls the list to its top, so the first option is in
        // view.
        mScrollRect.normalizedPosition = Vector2.up;
    }

    /// <summary>
    /// Deactivates all five panels but leaves stored callbacks in place, so listeners still point
    /// at the last bound actions.
    /// </summary>
    public void Hide()
    {
        mActionListPanel.gameObject.SetActive(false);
        mBasicActionPanel.gameObject.SetActive(false);
        mOptionPanel.gameObject.SetActive(false);
        mJackOutContinuePanel.gameObject.SetActive(false);
        mPassPanel.gameObject.SetActive(false);
    }
}
