/*
 * Updates the in-world counters from a game state. The tag and core damage markers appear only
 * when their count is above zero. Memory shows free over total MU: a maximum of 4 with 1 used
 * gives "3/4 MU".
 */
using Netrunner.Client;
using TMPro;
using UnityEngine;

public class WorldStatsController : MonoBehaviour
{
    [SerializeField] private GameObject mTags = null;
    [SerializeField] private TextMeshPro mTagsText = null;
    [SerializeField] private GameObject mCoreDamage = null;
    [SerializeField] private TextMeshPro mCoreDamageText = null;
    [SerializeField] private TextMeshPro mMemoryText = null;

    public void Populate(ClientGameState gameState, PlayerSide viewSide)
    {
        // The count text is written even while the marker is hidden, so it is already current when
        // the marker appears.
        mTags.SetActive(gameState.Tags > 0);
        mTagsText.text = gameState.Tags.ToString();

        mCoreDamage.SetActive(gameState.CoreDamage > 0);
        mCoreDamageText.text = gameState.CoreDamage.ToString();

        mMemoryText.text = $"{gameState.MaxRunnerMemory - gameState.UsedRunnerMemory}/{gameState.MaxRunnerMemory} MU";
    }
}
