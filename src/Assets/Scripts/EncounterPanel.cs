/*
 * Shows an encounter's subroutines as rows and lets the player pick some of them, reporting the
 * chosen row indices through SelectionMade. SetSubroutines rebuilds the rows and hides the confirm
 * button, and BeginSelection then marks which rows can be picked and sets the limits. When at most
 * one pick is allowed, each legal row gets a button that reports its single index at once. When
 * more are allowed, legal rows get checkboxes, and confirm reports every checked row.
 * UpdateSelection rechecks the limits after each checkbox change and turns confirm on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EncounterPanel : MonoBehaviour
{
    public enum SubroutineState
    {
        Normal,
        Broken,
        Current,
    }

    /// <summary>
    /// Chooses the icon shown on single-pick row buttons.
    /// </summary>
    public enum SelectionIconType
    {
        Break,
        Select,
    }

    public class SubroutineDisplayState
    {
        public string Text;
        public SubroutineState State;
    }

    [SerializeField] private TextMeshProUGUI mTitleText;
    [SerializeField] private SubroutineRow mSubroutineRowPrefab;
    [SerializeField] private Transform mSubroutineContainer;
    [SerializeField] private Button mConfirmButton;    

    public event Action<List<int>> SelectionMade;

    private int mMinSelections;
    private int mMaxSelections;
    /// <summary>
    /// Row indices of which at most mMaxFromSet may be chosen; null means there is no such cap.
    /// </summary>
    private List<int> mMaxBreakSet;
    private int mMaxFromSet;
    private List<SubroutineRow> mSubroutineRows = new List<SubroutineRow>();

    public void Awake()
    {
        mConfirmButton.onClick.AddListener(OnConfirmButtonClick);
    }

    public void SetTitleText(string text)
    {
        mTitleText.text = text;
    }

    public void SetSubroutines(List<SubroutineDisplayState> displayStates)
    {
        foreach (SubroutineRow rowObj in mSubroutineRows)
        {
            // Old rows are destroyed and the list cleared, so row positions match indices in
            // displayStates.
            Destroy(rowObj.gameObject);
        }
        mSubroutineRows.Clear();

        for (int i = 0; i < displayStates.Count; i++)
        {
            SubroutineDisplayState subroutine = displayStates[i];
            SubroutineRow row = Instantiate(mSubroutineRowPrefab);
            row.SetText(subroutine.Text);
            row.SetState(subroutine.State);
            row.SetSelectionMode(SubroutineRow.SelectionMode.None);

            // The for-loop variable is shared across iterations, so it is copied to give each
            // handler its own index instead of the final loop value.
            int capturedIndex = i;
            row.SelectionButtonClicked += () => OnSingleSelectButtonClicked(capturedIndex);
            row.SelectedChanged += UpdateSelection;

            mSubroutineRows.Add(row);
            // Passing false keeps the row from holding its world position, so it takes the
            // container's layout instead.
            row.transform.SetParent(mSubroutineContainer, false);
        }

        // Confirm stays hidden until BeginSelection decides whether the selection flow needs it.
        mConfirmButton.gameObject.SetActive(false);
    }

    public void BeginSelection(List<int> legalIndices, int minSelections, int maxSelections, List<int> maxBreakSet, int maxFromSet, SelectionIconType iconType)
    {
        // Clamp max selections to the number of legal indices.
        maxSelections = Math.Min(legalIndices.Count, maxSelections);

        mMinSelections = minSelections;
        mMaxSelections = maxSelections;
        mMaxBreakSet = maxBreakSet;
        mMaxFromSet = maxFromSet;

        if (mMaxBreakSet != null)
        {
            // Every legal row outside the break set can be chosen, plus at most maxFromSet from
            // inside it. Example: legal 0,1,2,3, break set 1,2,3, maxFromSet 1 and max 4 give one
            // outside row plus one, so the cap is 2.
            int numNotInBreakSet = legalIndices.Count(i => !maxBreakSet.Contains(i));
            int maxBreakable = maxFromSet + numNotInBreakSet;
            mMaxSelections = Math.Min(maxSelections, maxBreakable);
        }

        // Player might be selecting between zero and one subroutine
        bool flowDone = mMaxSelections == 1;
        bool flowSelect = mMaxSelections > 1;
        // In the one-pick flow, confirm appears only when zero picks are allowed, which lets the
        // player pick none. When the cap is zero, neither flow applies: legal rows keep their
        // current mode and confirm stays hidden.
        bool enableDone = flowDone && minSelections == 0;
        bool enableSelect = flowSelect;

        for (int i = 0; i < mSubroutineRows.Count; i++)
        {
            if (legalIndices.Contains(i))
            {
                if (flowDone)
                {
                    mSubroutineRows[i].SetSelectionMode(SubroutineRow.SelectionMode.Button);
                    mSubroutineRows[i].SetSelectionButtonType(iconType);
                }
                else if (flowSelect)
                {
                    mSubroutineRows[i].SetSelectionMode(SubroutineRow.SelectionMode.Checkbox);
                }
            }
            else
            {
                mSubroutineRows[i].SetSelectionMode(SubroutineRow.SelectionMode.None);
            }
        }

        mConfirmButton.gameObject.SetActive(enableDone || enableSelect);
        // Sets confirm's initial enabled state from the rows already checked.
        UpdateSelection();
    }

    private void UpdateSelection()
    {
        // Confirm is enabled only when the checked count lies between min and max and at most
        // mMaxFromSet checked rows are in the break set. With no break set, that count stays zero.
        int numSelected = mSubroutineRows.Count(row => row.IsSelected());
        int numFromBreakSet = 0;
        if (mMaxBreakSet != null)
        {
            List<int> allSelectedIndices = new List<int>();
            for (int i = 0; i < mSubroutineRows.Count; i++)
            {
                if (mSubroutineRows[i].IsSelected())
                {
                    allSelectedIndices.Add(i);
                }
            }

            numFromBreakSet = allSelectedIndices.Count(i => mMaxBreakSet.Contains(i));
        }

        mConfirmButton.interactable = numSelected >= mMinSelections && numSelected <= mMaxSelections && numFromBreakSet <= mMaxFromSet;
    }

    private void OnConfirmButtonClick()
    {
        List<int> selectedIndices = new List<int>();
        for (int i = 0; i < mSubroutineRows.Count; i++)
        {
            if (mSubroutineRows[i].IsSelected())
            {
                selectedIndices.Add(i);
            }
        }

        SelectionMade?.Invoke(selectedIndices);
    }

    /// <summary>
    /// Single-pick buttons bypass confirm and report only the clicked row.
    /// </summary>
    private void OnSingleSelectButtonClicked(int index)
    {
        SelectionMade?.Invoke(new List<int>() { index });
    }
}
