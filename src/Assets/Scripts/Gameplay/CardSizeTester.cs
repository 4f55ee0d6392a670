/*
 * Debug tool that copies the prefab's tile and ice collider sizes into editable fields, then each
 * frame applies those sizes to every card object in the scene and refits their art.
 */
using UnityEngine;

public class CardSizeTester : MonoBehaviour
{
    public float TileWidth;
    public float TileHeight;
    public float IceWidth;
    public float IceHeight;
    public CardObject CardObjectPrefab;

    // Start is called before the first frame update
    void Start()
    {
        TileWidth = CardObjectPrefab.DEBUG_Form_Tile.GetCollider().size.x;
        TileHeight = CardObjectPrefab.DEBUG_Form_Tile.GetCollider().size.y;
        IceWidth = CardObjectPrefab.DEBUG_Form_Ice.GetCollider().size.x;
        IceHeight = CardObjectPrefab.DEBUG_Form_Ice.GetCollider().size.y;
    }

    // Update is called once per frame
    void Update()
    {
        // Searches the whole scene every frame, so newly spawned cards are picked up too.
        foreach (var cardObject in GameObject.FindObjectsOfType<CardObject>()) {
            // Only width and height are overwritten, and each collider keeps its own depth.
            cardObject.DEBUG_Form_Tile.GetCollider().size = new Vector3(TileWidth, TileHeight, cardObject.DEBUG_Form_Tile.GetCollider().size.z);
            cardObject.DEBUG_Form_Ice.GetCollider().size = new Vector3(IceWidth, IceHeight, cardObject.DEBUG_Form_Ice.GetCollider().size.z);
            cardObject.DEBUG_Form_Tile.DEBUG_UpdateArtRectsToCollider();
            cardObject.DEBUG_Form_Ice.DEBUG_UpdateArtRectsToCollider();
        }
    }
}
