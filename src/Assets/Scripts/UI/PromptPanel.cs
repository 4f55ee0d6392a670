/*
 * Holds references to a prompt's text and background image so callers can change the title and
 * tint the frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PromptPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI mText = null;
    [SerializeField] private Image mBackground = null;

    public void SetTitleText(string text)
    {
        mText.text = text;
    }

    public void SetFrameColor(Color color)
    {
        mBackground.color = color;
    }
}
