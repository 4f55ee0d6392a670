// Stand-in for Unity's UnityEngine.GUIUtility: the copy buffer is kept in memory (there is no system clipboard here).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
