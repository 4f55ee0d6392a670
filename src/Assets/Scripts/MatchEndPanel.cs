/*
 * Shows the end-of-match panel, either for a game engine error or to announce the winning side.
 * Each Show method activates the panel itself, and its two buttons either reload the scene at
 * build index 0 or just hide the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MatchEndPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mTitleText;
    [SerializeField] private TextMeshProUGUI mErrorText;
    [SerializeField] private TextMeshProUGUI mReasonText;
    [SerializeField] private Button mReturnToMainMenuButton;
    [SerializeField] private Button mCloseButton;

    private void Awake()
    {
        mReturnToMainMenuButton.onClick.AddListener(() => { SceneManager.LoadScene(0); });
        mCloseButton.onClick.AddListener(() => { gameObject.SetActive(false); });    
    }

    public void ShowError(string errorText)
    {
        gameObject.SetActive(true);
        mTitleText.text = $"Game Engine Error!";
        mErrorText.text = errorText;
    }
    
    public void ShowWinner(PlayerSide winner, MatchEndReason reason)
    {
        gameObject.SetActive(true);
        // Any side other than Runner is reported as a Corp win.
        mTitleText.text = winner == PlayerSide.Runner ? "Runner Wins" : "Corp Wins";
        // The error text is cleared so a message from an earlier ShowError does not remain under
        // the winner title.
        mErrorText.text = "";
    }
}
