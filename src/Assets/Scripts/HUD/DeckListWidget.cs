/*
 * Spawns one DeckWidget per deck under this object and forwards their clicks through
 * DeckWidgetClicked. Every frame it arranges them in a grid whose column count fits the camera's
 * visible width, shifted upward by the scrollbar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;
using UnityEngine.UI;

using Shapes;
using Netrunner.Protocol;


public class DeckListWidget : MonoBehaviour
{
    [SerializeField] private GameObject mDeckWidgetPrefab;
    [SerializeField] private float mDeckWidgetWidth = 2.34f;
    [SerializeField] private float mDeckWidgetHeight = 1.95f;
    [SerializeField] private Scrollbar mScrollbar;
    [SerializeField] private Camera mCamera;

    public Action<DeckWidget> DeckWidgetClicked;

    List<DeckWidget> mDecks = new List<DeckWidget>();

    void Update()
    {
        float cameraVerticalAngle = mCamera.fieldOfView * Mathf.Deg2Rad;
        // This is the visible frustum height at a distance equal to this object's z. For example,
        // a 60° field of view at z = 10 gives 2·10·tan 30° ≈ 11.55.
        float cameraVerticalSize = 2.0f * transform.position.z * Mathf.Tan(cameraVerticalAngle * 0.5f);
        float width = cameraVerticalSize * mCamera.aspect;
        float height = cameraVerticalSize * 0.856f;
        float left = -width * 0.5f;
        float top = cameraVerticalSize * 0.426f;
        // With the 11.55 height and a 16:9 aspect, the width is about 20.5, so floor(20.5 / 2.34)
        // = 8 columns.
        int numColumns = (int)Mathf.Floor(width / mDeckWidgetWidth);
        // This is the row count times the widget height minus the visible height. It is negative
        // when all rows fit.
        float scrollableHeight = (((mDecks.Count - 1) / numColumns) + 1) * mDeckWidgetHeight - height;
        int i = 0;
        foreach (var deck in mDecks)
        {
            int column = i % numColumns;
            int row = i / numColumns;
            deck.transform.localPosition = Vector3.up * mScrollbar.value * scrollableHeight
                + new Vector3(left + (column + 0.5f) * mDeckWidgetWidth, top - (row + 0.5f) * mDeckWidgetHeight);
            ++i;
        }
    }

    public void SpawnDecks(List<Deck> decks, ImageCache imageCache)
    {
        // Previous widgets are destroyed before spawning, so repeated calls do not accumulate
        // widgets.
        foreach (var deckWidget in mDecks)
        {
            Destroy(deckWidget.gameObject);
        }
        mDecks.Clear();
        foreach (var deck in decks)
        {
            var spawned = GameObject.Instantiate(mDeckWidgetPrefab);
            spawned.GetComponent<DeckWidget>().SetDeck(deck, imageCache);
            // Passing false keeps the prefab's local transform relative to this object.
            spawned.transform.SetParent(this.transform, false);
            spawned.GetComponent<DeckWidget>().Clicked = (dw) =>
            {
                DeckWidgetClicked?.Invoke(dw);
            };
            mDecks.Add(spawned.GetComponent<DeckWidget>());
        }
    }
}
