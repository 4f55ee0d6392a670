/*
 * Shows a strip of turn phases. SetSide writes the turn label and shows only the turn-start image
 * of that side. SetPhase tints the image of the current phase green and all the others white.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TurnSequence : MonoBehaviour
{
    public TextMeshProUGUI SideText;
    public Image PreTurnImage;
    public Image CorpTurnStartImage;
    public Image RunnerTurnStartImage;
    public Image PreClickImage;
    public Image ClickImage;
    public Image PostClickImage;
    public Image DiscardImage;
    public Image PostDiscardImage;
    public Image EndImage;

    /// <summary>
    /// None matches no image, so SetPhase(None) leaves every image white.
    /// </summary>
    public enum PhaseType
    {
        None,
        PreTurn,
        CorpTurnStart,
        RunnerTurnStart,
        PreClick,
        Click,
        PostClick,
        Discard,
        PostDiscard,
        End
    }

    public void SetSide(PlayerSide side)
    {
        // Any side other than Corporation is treated as the runner.
        SideText.text = side == PlayerSide.Corporation ? "Corp Turn" : "Runner Turn";
        CorpTurnStartImage.gameObject.SetActive(side == PlayerSide.Corporation);
        RunnerTurnStartImage.gameObject.SetActive(side != PlayerSide.Corporation);
    }

    public void SetPhase(PhaseType phase)
    {
        // Every image is recolored on each call, so the previous highlight clears without being
        // tracked; the start image of the other side is tinted too but stays hidden.
        PreTurnImage.color = phase == PhaseType.PreTurn ? Color.green : Color.white;
        CorpTurnStartImage.color = phase == PhaseType.CorpTurnStart ? Color.green : Color.white;
        RunnerTurnStartImage.color = phase == PhaseType.RunnerTurnStart ? Color.green : Color.white;
        PreClickImage.color = phase == PhaseType.PreClick ? Color.green : Color.white;
        ClickImage.color = phase == PhaseType.Click ? Color.green : Color.white;
        PostClickImage.color = phase == PhaseType.PostClick ? Color.green : Color.white;
        DiscardImage.color = phase == PhaseType.Discard ? Color.green : Color.white;
        PostDiscardImage.color = phase == PhaseType.PostDiscard ? Color.green : Color.white;
        EndImage.color = phase == PhaseType.End ? Color.green : Color.white;
    }
}
