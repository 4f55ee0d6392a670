/*
 * Holds a position and a single scale factor for a layout entity.
 */
using UnityEngine;

public class LayoutEntity
{
    public Vector3 Position;
    public float Scale;
}
