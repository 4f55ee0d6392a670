/*
 * Draws both players' scores as two vertical columns of pips, one on each side of the centre line,
 * plus a text label for each player's score. SetScores is the entry point: it rebuilds the pips
 * through RecreatePips only when a target score or the viewing side changes, then recolours every
 * pip from the current scores. RecreatePips splits this RectTransform's height into two halves
 * separated by mGapBetweenSides, puts the viewing side's column below the centre and the
 * opponent's above it, and builds each pip with CreatePip. mCorpPips and mRunnerPips hold the live
 * pips between calls, and their counts are compared with the targets to detect a needed rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PointTrack : MonoBehaviour
{
    [SerializeField] private float mGapBetweenSides;
    [SerializeField] private float mGapBetweenPips;
    [SerializeField] private TextMeshPro mLocalPointsText = null;
    [SerializeField] private TextMeshPro mOpponentPointsText = null;

    private List<Image> mCorpPips = new List<Image>();
    private List<Image> mRunnerPips = new List<Image> ();
    private PlayerSide mViewSide;

    public void SetScores(PlayerSide viewSide, int corpScore, int corpScoreToWin, int runnerScore, int runnerScoreToWin)
    {
        // A change of side also forces a rebuild, because the side decides which half each column
        // occupies; otherwise the existing pips are only recoloured.
        if (corpScoreToWin != mCorpPips.Count || runnerScoreToWin != mRunnerPips.Count || mViewSide != viewSide)
        {
            mViewSide = viewSide;
            RecreatePips(corpScoreToWin, runnerScoreToWin);
        }

        mLocalPointsText.text = ((viewSide == PlayerSide.Corporation) ? corpScore : runnerScore).ToString();
        mOpponentPointsText.text = ((viewSide == PlayerSide.Corporation) ? runnerScore : corpScore).ToString();

        for (int i = 0; i < corpScoreToWin; ++i)
        {
            // Pips light from the highest index down. With corpScoreToWin 7 and corpScore 2, only
            // i = 5 and i = 6 pass 7 - i <= 2, so the lit pips are the two farthest from the
            // centre.
            if (corpScoreToWin - i <= corpScore)
            {
                mCorpPips[i].color = Color.cyan;
            }
            else
            {
                mCorpPips[i].color = Color.gray;
            }
        }

        for (int i = 0; i < runnerScoreToWin; ++i)
        {
            if (runnerScoreToWin - i <= runnerScore)
            {
                mRunnerPips[i].color = Color.red;
            }
            else
            {
                mRunnerPips[i].color = Color.gray;
            }
        }
    }

    private void RecreatePips(int corpScoreToWin, int runnerScoreToWin)
    {
        foreach (Image pip in mCorpPips)
        {
            GameObject.Destroy(pip.gameObject);
        }
        foreach (Image pip in mRunnerPips)
        {
            GameObject.Destroy(pip.gameObject);
        }

        mCorpPips.Clear();
        mRunnerPips.Clear();

        RectTransform rectTransform = GetComponent<RectTransform>();

        var totalWidth = rectTransform.rect.width;
        // Example: with a height of 200, mGapBetweenSides 20, corpScoreToWin 7 and mGapBetweenPips
        // 2, each side gets 90, the gaps take 12, and each pip is 78 / 7 ≈ 11.14 high.
        var totalAvailableHeight = rectTransform.rect.height - mGapBetweenSides;
        var totalAvailableHeightPerSide = totalAvailableHeight * 0.5f;

        var totalGapsHeightForCorp = (corpScoreToWin - 1) * mGapBetweenPips;
        var pipHeightForCorp = (totalAvailableHeightPerSide - totalGapsHeightForCorp) / corpScoreToWin;
        var totalGapsHeightForRunner = (runnerScoreToWin - 1) * mGapBetweenPips;
        var pipHeightForRunner = (totalAvailableHeightPerSide - totalGapsHeightForRunner) / runnerScoreToWin;


        // The first pip centre sits half the side gap plus half a pip from the local origin, and
        // each later pip is one pip height plus one pip gap farther out.
        var initialHeightCorp = (mGapBetweenSides * 0.5f) + (pipHeightForCorp * 0.5f);
        var heightPerPipCorp = pipHeightForCorp + mGapBetweenPips;
        var initialHeightRunner = (mGapBetweenSides * 0.5f) + (pipHeightForRunner * 0.5f);
        var heightPerPipRunner = pipHeightForRunner + mGapBetweenPips;

        // Negating the offsets moves the viewing side's column below the origin, growing downward,
        // while the other column stays above it, growing upward.
        if (mViewSide == PlayerSide.Runner)
        {
            initialHeightRunner *= -1;
            heightPerPipRunner *= -1;
        }
        else
        {

            initialHeightCorp *= -1;
            heightPerPipCorp *= -1;
        }


        for (int i = 0; i < corpScoreToWin; ++i)
        {
            var pip = CreatePip(0.0f, initialHeightCorp + (i * heightPerPipCorp), totalWidth, pipHeightForCorp);
            mCorpPips.Add(pip);
        }
        for (int i = 0; i < runnerScoreToWin; ++i)
        {
            var pip = CreatePip(0.0f, initialHeightRunner + (i * heightPerPipRunner), totalWidth, pipHeightForRunner);
            mRunnerPips.Add(pip);
        }
    }

    private Image CreatePip(float x, float y, float width, float height)
    {
        // Adding an Image gives the new object a RectTransform, which the lines below size and
        // position inside this track.
        var go = new GameObject("pip");
        go.transform.parent = transform;
        var image = go.AddComponent<Image>();
        var rectTransform = go.GetComponent<RectTransform>();

        UnityUtilities.SetWidth(rectTransform, width);
        UnityUtilities.SetHeight(rectTransform, height);

        rectTransform.localPosition = new Vector3(x, y, 0.0f);

        return image;
    }
}
