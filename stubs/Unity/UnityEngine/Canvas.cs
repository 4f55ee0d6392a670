// Stand-in for Unity's UnityEngine.Canvas: the root of a UI; a root canvas's rect is the screen.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
