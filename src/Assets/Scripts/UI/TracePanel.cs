/*
 * Lets the player choose how many credits to add to a trace: the corp boosts trace strength, the
 * runner boosts link. ShowCorp or ShowRunner sets the texts and opens the panel. The minus and
 * plus buttons step the boost between 0 and the given maximum. Confirm closes the panel, then
 * passes the chosen boost to the callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TracePanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mTitleText = null;
    [SerializeField] private TextMeshProUGUI mStrengthText = null;
    [SerializeField] private TextMeshProUGUI mOpponentText = null;
    [SerializeField] private Button mDecreaseButton = null;
    [SerializeField] private Button mIncreaseButton = null;
    [SerializeField] private Button mConfirmButton = null;

    private int mBase;
    private int mBoost;
    private int mMaximumBoost;
    private Action<int> mBoostChosen;

    private void Awake()
    {
        mDecreaseButton.onClick.AddListener(() => SetBoost(mBoost - 1));
        mIncreaseButton.onClick.AddListener(() => SetBoost(mBoost + 1));
        mConfirmButton.onClick.AddListener(() =>
        {
            // The callback is read before Hide clears it, so it still runs once. Because Hide runs
            // first, a callback that reopens the panel leaves it open.
            var boostChosen = mBoostChosen;
            Hide();
            boostChosen?.Invoke(mBoost);
        });
    }

    public void ShowCorp(int traceBaseStrength, int maximumBoost, int maxRunnerLink, Action<int> boostChosen)
    {
        mTitleText.text = "Trace: spend credits to boost the trace strength";
        mOpponentText.text = $"The runner can reach a link strength of {maxRunnerLink}";
        Show(traceBaseStrength, maximumBoost, boostChosen);
    }

    public void ShowRunner(int baseLink, int maximumBoost, int traceStrength, Action<int> boostChosen)
    {
        mTitleText.text = "Trace: spend credits to boost your link strength";
        mOpponentText.text = $"Trace strength is {traceStrength}";
        Show(baseLink, maximumBoost, boostChosen);
    }

    public void Hide()
    {
        // Clearing the callback means a panel hidden from outside never reports a boost.
        mBoostChosen = null;
        gameObject.SetActive(false);
    }

    private void Show(int baseStrength, int maximumBoost, Action<int> boostChosen)
    {
        mBase = baseStrength;
        mMaximumBoost = maximumBoost;
        mBoostChosen = boostChosen;
        gameObject.SetActive(true);
        // Every opening starts from a boost of 0 and refreshes the text and buttons for the new
        // base.
        SetBoost(0);
    }

    private void SetBoost(int boost)
    {
        // Clamping keeps the boost in range whichever button fires: with a maximum of 3, plus at 3
        // stays at 3, and a base of 2 with boost 3 shows "2 + 3 = 5".
        mBoost = Mathf.Clamp(boost, 0, mMaximumBoost);
        mStrengthText.text = $"{mBase} + {mBoost} = {mBase + mBoost}";
        // Each button is disabled at its end of the range, so with a maximum of 0 both stay off
        // and only confirm is usable.
        mDecreaseButton.interactable = mBoost > 0;
        mIncreaseButton.interactable = mBoost < mMaximumBoost;
    }
}
