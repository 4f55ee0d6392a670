/*
 * Draws a debug overlay with immediate-mode GUI in the top-right quarter of the screen. It shows
 * the view side and the turn, run and wait state from the last state given to Populate, above a
 * scrolling log of every message added so far. Nothing is drawn unless debug tools are enabled.
 */
using System.Collections.Generic;
using Netrunner.Client;
using UnityEngine;

public class TempMainUI : MonoBehaviour
{
    private PlayerSide mViewSide;
    private ClientGameState mGameState;
    /// <summary>
    /// Messages are never removed, so the log grows for the life of the component.
    /// </summary>
    private readonly List<string> mLogMessages = new List<string>();
    private Vector2 mLogScroll;

    public void SetViewSide(PlayerSide side)
    {
        mViewSide = side;
    }

    public void Populate(ClientGameState gameState)
    {
        mGameState = gameState;
    }

    public void AddLogMessages(List<string> messages)
    {
        mLogMessages.AddRange(messages);
        // Setting the scroll position far past the end makes the scroll view clamp it to the
        // bottom on the next draw, so new messages come into view.
        mLogScroll.y = float.MaxValue;
    }

    void OnGUI()
    {
        if (!UnityGlobals.EnableDebugTools)
        {
            return;
        }

        var style = new GUIStyle(GUI.skin.label);
        style.richText = true;
        style.wordWrap = true;

        float width = 400;
        GUILayout.BeginArea(new Rect(Screen.width - width, 0, width, Screen.height * 0.5f));
        // Until Populate is first called, only the log is shown.
        if (mGameState != null)
        {
            GUILayout.Label($"Viewing as {mViewSide}. Turn of {mGameState.ActivePlayer}: {mGameState.TurnState}, run: {mGameState.RunState}", style);
            GUILayout.Label($"Waiting for {mGameState.WaitPlayer}: {mGameState.WaitReason}", style);
        }

        mLogScroll = GUILayout.BeginScrollView(mLogScroll);
        foreach (var message in mLogMessages)
        {
            GUILayout.Label(message, style);
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }
}
