// Stand-in for Unity's UnityEngine.Time: the host loop advances it each frame (the host may also set it).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; set; }

        public static float time { get; set; }

        public static int frameCount { get; set; }
    }
}
