/*
 * Links the settings panel's dropdowns, toggles and buttons to the client's auto-pass settings and
 * to UnityGlobals display flags. Awake fills the four stop dropdowns and registers listeners that
 * write each control's value straight into mAutoPassSettings. Show fetches that settings object
 * from the scene's EntryPoint and loads the current values into the controls. So Show must run
 * before the listeners can write anywhere. The Concede button raises ConcedePressed so another
 * component can end the match.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    public TMP_Dropdown StopToRezIceWhenApproachingDropDown;
    public TMP_Dropdown StopToRezServerCardWhenApproaching;
    public TMP_Dropdown StopToRezAtStartOfTurn;
    public TMP_Dropdown StopToRezBeforeAccess;
    public TMP_Dropdown AutoTriggerType;
    public Toggle UseAssumedTriggers;
    public Toggle AutoselectCreditSpending;
    public Toggle DontPromptForInstallTrashWhenNotRequired;
    public Toggle AlwaysStopToRezNewInstall;
    public Toggle PassRunnerEncounterWindowWhenAllSubsBroken;
    public Toggle ShowNameplates;
    public Toggle UseFullCardsOnBoard;
    public Toggle FullScreenToggle;
    public Button CloseButton;
    public Button ConcedeButton;
    public Button ExitButton;
    public GameObject GameControlsContainer;

    /// <summary>
    /// Raised after the panel hides itself when Concede is clicked.
    /// </summary>
    public event Action ConcedePressed;

    /// <summary>
    /// Fetched from the EntryPoint in Show; every listener registered in Awake writes into it.
    /// </summary>
    private Netrunner.Client.AutoPassSettings mAutoPassSettings;

    private bool mMatchIsEnded;

    /// <summary>
    /// Each listener turns a UI change into a setting at once; the panel has no separate save step.
    /// </summary>
    private void Awake()
    {
        PopulateDropDownWithStopTypes(StopToRezIceWhenApproachingDropDown);
        PopulateDropDownWithStopTypes(StopToRezServerCardWhenApproaching);
        PopulateDropDownWithStopTypes(StopToRezAtStartOfTurn);
        PopulateDropDownWithStopTypes(StopToRezBeforeAccess);

        // The dropdown index is cast straight to StopType, so the option order in
        // PopulateDropDownWithStopTypes must match the enum. For example, index 2 ("Bluff")
        // becomes (StopType)2.
        StopToRezIceWhenApproachingDropDown.onValueChanged.AddListener((int v) => {
            mAutoPassSettings.StopToRezIceWhenApproaching = (Netrunner.Client.StopType)v;
        });
        StopToRezServerCardWhenApproaching.onValueChanged.AddListener((int v) =>
        {
            mAutoPassSettings.StopToRezServerCardWhenApproaching = (Netrunner.Client.StopType)v;
        });
        StopToRezAtStartOfTurn.onValueChanged.AddListener((int v) =>
        {
            mAutoPassSettings.StopToRezAtStartOfTurn = (Netrunner.Client.StopType)v;
        });
        StopToRezBeforeAccess.onValueChanged.AddListener((int v) => {
            mAutoPassSettings.StopToRezBeforeAccess = (Netrunner.Client.StopType)v;
        });

        // AutoTriggerType gets no options in this class, so its index maps to the enum through
        // whatever options the dropdown already holds.
        AutoTriggerType.onValueChanged.AddListener((int v) =>
        {
            mAutoPassSettings.AutoTriggerType = (Netrunner.Client.AutoTriggerType)v;
        });

        UseAssumedTriggers.onValueChanged.AddListener((bool b) => {
            mAutoPassSettings.AutomaticallyUseAssumedTriggers = b;
        });
        AutoselectCreditSpending.onValueChanged.AddListener((bool b) => {
            mAutoPassSettings.AutoselectCreditSpending = b;
        });
        // The toggle is phrased negatively, so its value is inverted: on means
        // PromptForInstallTrashWhenNotRequired is false.
        DontPromptForInstallTrashWhenNotRequired.onValueChanged.AddListener((bool b) => {
            mAutoPassSettings.PromptForInstallTrashWhenNotRequired = !b;
        });
        AlwaysStopToRezNewInstall.onValueChanged.AddListener((bool b) => {
            mAutoPassSettings.AlwaysStopToRezNewInstall = b;
        });
        PassRunnerEncounterWindowWhenAllSubsBroken.onValueChanged.AddListener((bool b) => {
            mAutoPassSettings.PassRunnerEncounterWindowWhenAllSubsBroken = b;
        });

        FullScreenToggle.onValueChanged.AddListener(ToggleFullScreen);
        ShowNameplates.onValueChanged.AddListener((bool b) => {
            UnityGlobals.ShowNameplates = b;
        });
        UseFullCardsOnBoard.onValueChanged.AddListener((bool b) => {
            UnityGlobals.UseFullCardsOnBoard = b;
        });

        CloseButton.onClick.AddListener(() => {
            this.gameObject.SetActive(false);
        });
        // The panel hides before the event is raised, so handlers see it closed.
        ConcedeButton.onClick.AddListener(() => {
            this.gameObject.SetActive(false);
            ConcedePressed?.Invoke();
        });
        ExitButton.onClick.AddListener(() => {
            Application.Quit();
        });
    }

    private void ToggleFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }

    /// <summary>
    /// Replaces any options set in the editor. The four labels sit at indexes 0 to 3 and are cast
    /// to StopType by position.
    /// </summary>
    private void PopulateDropDownWithStopTypes(TMP_Dropdown dropdown)
    {
        dropdown.options = new List<TMP_Dropdown.OptionData>() {
            new TMP_Dropdown.OptionData("Never"),
            new TMP_Dropdown.OptionData("Always"),
            new TMP_Dropdown.OptionData("Bluff"),
            new TMP_Dropdown.OptionData("Smart"),
        };
    }

    /// <summary>
    /// Loads current settings into the controls each time the panel opens. When showGameControls is
    /// false the game controls stay hidden and are not refreshed.
    /// </summary>
    public void Show(bool showGameControls)
    {
        // Reassigned on every Show, so later listener writes go to the settings object of the
        // EntryPoint found at this moment.
        mAutoPassSettings = GameObject.FindObjectOfType<Netrunner.Client.EntryPoint>().AutoPassSettings;

        gameObject.SetActive(true);

        GameControlsContainer.SetActive(showGameControls);

        if (showGameControls)
        {
            // SetValueWithoutNotify fills the dropdowns without firing their listeners, so loading
            // values does not write them back.
            StopToRezIceWhenApproachingDropDown.SetValueWithoutNotify((int)mAutoPassSettings.StopToRezIceWhenApproaching);
            StopToRezServerCardWhenApproaching.SetValueWithoutNotify((int)mAutoPassSettings.StopToRezServerCardWhenApproaching);
            StopToRezAtStartOfTurn.SetValueWithoutNotify((int)mAutoPassSettings.StopToRezAtStartOfTurn);
            StopToRezBeforeAccess.SetValueWithoutNotify((int)mAutoPassSettings.StopToRezBeforeAccess);

            AutoTriggerType.SetValueWithoutNotify((int)mAutoPassSettings.AutoTriggerType);

            // Setting isOn fires the toggle listeners, which write the same value back into the
            // settings. The inverted toggle inverts again, so the stored value does not change.
            UseAssumedTriggers.isOn = mAutoPassSettings.AutomaticallyUseAssumedTriggers;
            AutoselectCreditSpending.isOn = mAutoPassSettings.AutoselectCreditSpending;
            DontPromptForInstallTrashWhenNotRequired.isOn = !mAutoPassSettings.PromptForInstallTrashWhenNotRequired;
            AlwaysStopToRezNewInstall.isOn = mAutoPassSettings.AlwaysStopToRezNewInstall;
            PassRunnerEncounterWindowWhenAllSubsBroken.isOn = mAutoPassSettings.PassRunnerEncounterWindowWhenAllSubsBroken;

            // These two use SetIsOnWithoutNotify, so loading them does not write back to
            // UnityGlobals.
            ShowNameplates.SetIsOnWithoutNotify(UnityGlobals.ShowNameplates);
            UseFullCardsOnBoard.SetIsOnWithoutNotify(UnityGlobals.UseFullCardsOnBoard);
        }
    }

    public void SetMatchIsEnded(bool matchIsEnded)
    {
        mMatchIsEnded = matchIsEnded;
    }
}
