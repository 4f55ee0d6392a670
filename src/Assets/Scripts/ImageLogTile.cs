/*
 * A log tile with separate corp and runner halves. SetText shows the half for the event's source
 * side and fills its text, and VisibleTo records which viewer may see the tile.
 */
using TMPro;
using UnityEngine;

public class ImageLogTile : MonoBehaviour
{
    [SerializeField] private GameObject mCorpTile;
    [SerializeField] private GameObject mRunnerTile;
    [SerializeField] private TextMeshProUGUI mCorpText;
    [SerializeField] private TextMeshProUGUI mRunnerText;
    
    public PlayerSide VisibleTo;

    public void SetText(PlayerSide side, string text)
    {
        if (side == PlayerSide.Corporation)
        {
            mCorpTile.SetActive(true);
            mCorpText.text = text;
        }
        else if (side == PlayerSide.Runner)
        {
            mRunnerTile.SetActive(true);
            mRunnerText.text = text;
        }
        else
        {
            // Any other side value, such as Both, hits the unreachable assertion.
            Asserts.Unreachable();
        }
    }
}
