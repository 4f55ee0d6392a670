/*
 * Shows one line describing the archives, heap or deck under the pointer and activates the tooltip
 * object; Hide deactivates it.
 */
using TMPro;
using UnityEngine;

public class ZoneHoverTooltip : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mText = null;

    public void ShowArchives(int faceUpCount, int faceDownCount)
    {
        Show($"Archives: {faceUpCount} face up, {faceDownCount} face down");
    }

    public void ShowHeap(int count)
    {
        // Only a count of exactly 1 is singular, so 0 gives "0 cards".
        Show($"Heap: {count} {(count == 1 ? "card" : "cards")}");
    }

    public void ShowDeck(int count)
    {
        Show($"{count} {(count == 1 ? "card" : "cards")} left");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void Show(string text)
    {
        mText.text = text;
        gameObject.SetActive(true);
    }
}
