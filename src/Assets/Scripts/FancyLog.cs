/*
 * Shows game log events as tiles in a scroll view and defers the work to Update. AddLogEntry only
 * queues an event. On the next frame, Update builds a tile for each queued event, shows or hides
 * it for the viewing side, and scrolls to the bottom on the frame after that, once layout has run.
 * SetViewSide rechecks every existing tile when the viewer changes.
 */
using System.Collections.Generic;
using Netrunner.Protocol;
using UnityEngine;
using UnityEngine.UI;

public class FancyLog : MonoBehaviour
{
    [SerializeField] private ImageLogTile mImageLogTilePrefab;
    [SerializeField] private GameObject mContentArea;
    [SerializeField] private ScrollRect mScrollArea;
    // When we add an entry, we have to wait a frame for the layout logic to recalculate. Set this to handle that
    private bool mScrollToBottomNextFrame;

    private PlayerSide mViewSide;

    private List<GameLogEvent> mEntries = new List<GameLogEvent>();
    private List<GameLogEvent> mPendingEntries = new List<GameLogEvent>();
    private List<ImageLogTile> mTiles = new List<ImageLogTile>();

    private void Update()
    {
        if (mScrollToBottomNextFrame)
        {
            // Zero is the bottom of a vertical scroll rect.
            mScrollArea.verticalNormalizedPosition = 0.0f;
            mScrollToBottomNextFrame = false;
        }

        mEntries.AddRange(mPendingEntries);
        foreach (GameLogEvent event_ in mPendingEntries)
        {
            ImageLogTile tile = AddTile(event_);
            // An entry shows when it is meant for the current viewer or for both sides.
            bool visible = event_.VisibleToPlayer == mViewSide || event_.VisibleToPlayer == PlayerSide.Both;
            tile.gameObject.SetActive(visible);
            mTiles.Add(tile);
            // The scroll is set for the following frame because the new tile's layout is not yet
            // computed in this one.
            mScrollToBottomNextFrame = true;
        }
        mPendingEntries.Clear();
    }

    private ImageLogTile AddTile(GameLogEvent entry)
    {
        PlayerSide side = entry.SourcePlayer;
        string html = entry.Text;

        // Cost markers in the log text become inline TextMesh Pro sprites named credit and click.
        html = html.Replace("[cr]", "<sprite name=\"credit\">");
        html = html.Replace("[C]", "<sprite name=\"click\">");

        ImageLogTile logObject = Instantiate(mImageLogTilePrefab);
        logObject.transform.SetParent(mContentArea.transform, false);
        logObject.SetText(side, html);
        logObject.VisibleTo = entry.VisibleToPlayer;

        return logObject;
    }

    public void AddLogEntry(GameLogEvent gameLogEvent)
    {
        mPendingEntries.Add(gameLogEvent);
    }

    public void SetViewSide(PlayerSide side)
    {
        mViewSide = side;
        foreach (ImageLogTile tile in mTiles)
        {
            // Hidden tiles stay in the list, so switching sides can show them again.
            bool visible = tile.VisibleTo == mViewSide || tile.VisibleTo == PlayerSide.Both;
            tile.gameObject.SetActive(visible);
        }
    }
}
