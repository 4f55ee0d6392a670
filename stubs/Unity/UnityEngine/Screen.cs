// Stand-in for Unity's UnityEngine.Screen: a screen size the host sets (1920x1080 unless it does).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static bool fullScreen { get; set; }
    }
}
