/*
 * Fills one player's stat panel from the client game state: clicks drawn as a staggered row of
 * hexagons, credits, the runner-only link, tags and core damage, the corp-only bad publicity
 * icons, and an AI progress bar. Populate turns the click counts into a list of visual states and
 * passes it to SetClicks. SetClicks keeps a pool of hexagon images in mClickInstances across
 * calls. It instantiates more when the list grows and disables the leftovers when it shrinks.
 * SetAiProgress works on its own and only stretches the fill bar.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

public class StatPanel : MonoBehaviour
{
    [SerializeField] private Transform ClickHolder = null;
    [SerializeField] private Image ClickPrefab = null;

    [SerializeField] private List<Image> BadPublicityIcons = null;
    [SerializeField] private Image BadPublicityCountPanel = null;
    [SerializeField] private Text BadPublicityCountText = null;
    [SerializeField] private TextMeshProUGUI CreditText = null;
    [SerializeField] private Image TagsIcon = null;
    [SerializeField] private TextMeshProUGUI TagsText = null;
    [SerializeField] private Image CoreDamageIcon = null;
    [SerializeField] private TextMeshProUGUI CoreDamageText = null;
    [SerializeField] private Image LinkIcon = null;
    [SerializeField] private Text LinkText = null;
    [SerializeField] private Image AiProgressFill = null;

    public enum ClickVisualState
    {
        Normal,
        Used,
        Lost,
        Added
    }

    private List<Image> mClickInstances = new List<Image>();

    public void Populate(Netrunner.Client.ClientGameState gameState, PlayerSide playerSide)
    {
        bool corp = playerSide == PlayerSide.Corporation;
        int maxClicks = corp ? gameState.CorpMaxClicks : gameState.RunnerMaxClicks;
        int remainingClicks = corp ? gameState.CorpRemainingClicks : gameState.RunnerRemainingClicks;
        int usedClicks = maxClicks - remainingClicks;

        var runnerLink = gameState.RunnerBaseLink;

        // Used clicks come first, then remaining ones, so the faded hexes always sit at the left
        // of the row.
        SetClicks(
            Enumerable.Repeat(ClickVisualState.Used, usedClicks).Concat(
                Enumerable.Repeat(ClickVisualState.Normal, remainingClicks)).ToList());

        if (corp)
        {
            CreditText.text = gameState.CorpCredits.ToString();
        }
        else if (gameState.RunnerBadPublicityCredits > 0)
        {
            CreditText.text = string.Format("{0} + {1}", gameState.RunnerCredits, gameState.RunnerBadPublicityCredits);
        }
        else
        {
            CreditText.text = gameState.RunnerCredits.ToString();
        }

        // The runner-only widgets are hidden for the corp, but their texts are still written every
        // time.
        LinkIcon.gameObject.SetActive(!corp);
        LinkText.gameObject.SetActive(!corp);
        LinkText.text = runnerLink.ToString();
        TagsIcon.gameObject.SetActive(!corp);
        TagsText.gameObject.SetActive(!corp);
        TagsText.text = gameState.Tags.ToString();
        CoreDamageIcon.gameObject.SetActive(!corp);
        CoreDamageText.gameObject.SetActive(!corp);
        CoreDamageText.text = gameState.CoreDamage.ToString();

        // Each icon stays visible while its index is below the bad publicity count. Above 3, the
        // count panel also shows an "x" total, so a count greater than the number of icons can
        // still be read.
        for (int i=0; i<BadPublicityIcons.Count; ++i)
        {
            BadPublicityIcons[i].gameObject.SetActive(i < gameState.BadPublicity && corp);
        }

        BadPublicityCountPanel.gameObject.SetActive(gameState.BadPublicity > 3 && corp);
        BadPublicityCountText.text = "x" + gameState.BadPublicity.ToString();
    }

    public void SetClicks(List<ClickVisualState> clickStates)
    {
        var rect = ClickHolder.GetComponent<RectTransform>().rect;
        var left = rect.xMin;
        var top = rect.yMax;

        var normalVisual = ClickPrefab;

        var hexWidth = normalVisual.rectTransform.rect.width;
        // 1.1547 is about 2/√3, the width-to-height ratio of a flat-topped hexagon.
        var hexHeight = hexWidth / 1.1547f;
        var gap = hexWidth * 0.2f;

        // The row is always sized for at least four hexes. Example: hexWidth 40 and 3 clicks give
        // an original width of 100 and a final width of 130. With a rect width of 200 and gap 8,
        // the scale is 184 / 130 ≈ 1.415. The 30 of unused width becomes about 42.5, and half of
        // it shifts the row right to centre it.
        var finalClickCount = Mathf.Max(clickStates.Count, 4);

        var originalClickWidth = WidthOfHexCount(hexWidth, clickStates.Count);
        var finalClickWidth = WidthOfHexCount(hexWidth, finalClickCount);
        var addedClickWidth = Mathf.Max(0, finalClickWidth - originalClickWidth);
        var availableWidth = rect.width - (gap * 2);
        var scale = availableWidth / finalClickWidth;

        hexWidth *= scale;
        hexHeight *= scale;
        addedClickWidth *= scale;

        var centerToCornerWidth = hexWidth * 0.5f;
        var centerToCornerHeight = 0.866025f * centerToCornerWidth;
        // Neighbouring flat-topped hexes interlock when spaced three quarters of a width apart,
        // and each odd index drops half a hex height to form the zigzag.
        var spacingX = 3.0f / 4.0f * hexWidth;

        left += (addedClickWidth * 0.5f);

        for(int i=0; i < clickStates.Count; ++i)
        {
            Image instance;
            // Existing instances are reused by index, and new ones are created only when the list
            // is longer than any previous one.
            if (i >= mClickInstances.Count)
            {
                instance = GameObject.Instantiate(ClickPrefab);
                mClickInstances.Add(instance);
            }
            else
            {
                instance = mClickInstances[i];
            }

            var x = left + gap + (centerToCornerWidth) + (i * spacingX);
            var y = top - gap - (centerToCornerHeight) - ((i%2) * centerToCornerHeight);

            instance.enabled = true;
            instance.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, hexHeight);
            instance.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, hexWidth);
            instance.transform.SetParent(ClickHolder, worldPositionStays: false);
            instance.rectTransform.localPosition = new Vector3(x, y, 0.0f);

            switch (clickStates[i])
            {
                case ClickVisualState.Normal:
                case ClickVisualState.Added:
                    instance.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    break;
                case ClickVisualState.Used:
                case ClickVisualState.Lost:
                    instance.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
                    break;
            }
        }

        // Surplus pooled hexes are disabled rather than destroyed, so they can be reused by a
        // later, longer list.
        for (int i=clickStates.Count; i<mClickInstances.Count; ++i)
        {
            mClickInstances[i].enabled = false;
        }
    }

    public void SetAiProgress(ConcurrentDictionary<int, float> percents)
    {
        var averagePercent = 0.0f;

        // With no entries the bar shows empty. Otherwise the mean of the values, whatever their
        // keys, becomes anchorMax.x, the fill's right edge as a fraction of its parent's width.
        if (percents.Count > 0)
        {
            averagePercent = percents.Values.Average();
        }

        var rt = AiProgressFill.GetComponent<RectTransform>();
        rt.anchorMax = new Vector2(averagePercent, 1.0f);
    }

    private static float WidthOfHexCount(float hexWidth, int count)
    {
        // The first hex counts as a full width and each further hex adds three quarters, so 4
        // hexes of width 40 span 130.
        return hexWidth * (1.0f + (count - 1) * (3.0f/4.0f));
    }
}
