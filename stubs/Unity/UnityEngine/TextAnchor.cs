// Stand-in for Unity's UnityEngine.TextAnchor: the anchors the project uses, with Unity's values.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }
}
