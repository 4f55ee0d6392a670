/*
 * A component whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;

public class TextLogTile : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
