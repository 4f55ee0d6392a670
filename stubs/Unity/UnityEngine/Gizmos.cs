// Stand-in for Unity's UnityEngine.Gizmos: gizmos draw only in the editor's scene view, so a player draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
