/*
 * Controls one subroutine row in the encounter UI: its text, a state icon and an optional select
 * control. Awake forwards clicks on the select button and changes to the checkbox as the two
 * parameterless events. A listener must call IsSelected to read the checkbox state.
 * SetSelectionMode chooses which of the two controls is visible, and SetState picks one of three
 * icons and greys the text for broken subroutines.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubroutineRow : MonoBehaviour
{
    public enum SelectionMode
    {
        None,
        Button,
        Checkbox
    }

    [SerializeField] private Button mSelectButton = null;
    [SerializeField] private Toggle mSelectionToggle = null;
    [SerializeField] private Image mSubroutineIcon = null;
    [SerializeField] private Image mBrokenSubroutineIcon = null;
    [SerializeField] private Image mCurrentSubroutineIcon = null;
    [SerializeField] private TextMeshProUGUI mSubroutineText = null;

    public event Action SelectionButtonClicked;
    public event Action SelectedChanged;

    public void Awake()
    {
        mSelectButton.onClick.AddListener(OnSelectionButtonClicked);
        mSelectionToggle.onValueChanged.AddListener(OnSelectionToggleValueChanged);
    }

    /// <summary>
    /// The new toggle value is dropped; listeners must read it back through IsSelected.
    /// </summary>
    private void OnSelectionToggleValueChanged(bool arg0)
    {
        SelectedChanged?.Invoke();
    }

    private void OnSelectionButtonClicked()
    {
        SelectionButtonClicked?.Invoke();
    }

    /// <summary>
    /// Reads the checkbox even when it is hidden by SetSelectionMode, so the result may be a
    /// leftover value.
    /// </summary>
    public bool IsSelected()
    {
        return mSelectionToggle.isOn;
    }

    public void SetText(string text)
    {
        mSubroutineText.text = text;
    }

    /// <summary>
    /// At most one control is visible at a time; None hides both the button and the checkbox.
    /// </summary>
    public void SetSelectionMode(SelectionMode mode)
    {
        mSelectButton.gameObject.SetActive(mode == SelectionMode.Button);
        mSelectionToggle.gameObject.SetActive(mode == SelectionMode.Checkbox);
    }

    /// <summary>
    /// Exactly one of the three icons is shown for Normal, Broken or Current. Only Broken turns the
    /// text grey; Current keeps white text and shows the current-subroutine icon.
    /// </summary>
    public void SetState(EncounterPanel.SubroutineState state)
    {
        mSubroutineText.color = state == EncounterPanel.SubroutineState.Broken ? Color.gray : Color.white;
        mSubroutineIcon.gameObject.SetActive(state == EncounterPanel.SubroutineState.Normal);
        mBrokenSubroutineIcon.gameObject.SetActive(state == EncounterPanel.SubroutineState.Broken);
        mCurrentSubroutineIcon.gameObject.SetActive(state == EncounterPanel.SubroutineState.Current);
    }
    public void SetSelectionButtonType(EncounterPanel.SelectionIconType iconType)
    {
        
    }
}
