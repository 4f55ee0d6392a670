// Stand-in for Unity's UnityEngine.GUILayoutOption: sizes are not laid out, so it carries nothing.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }
}
