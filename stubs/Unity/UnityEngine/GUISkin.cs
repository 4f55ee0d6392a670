// Stand-in for Unity's UnityEngine.GUISkin: the styles the project reads.
namespace UnityEngine
{
    public sealed class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle { name = "label" };
    }
}
