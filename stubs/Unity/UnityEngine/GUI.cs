// Stand-in for Unity's UnityEngine.GUI (IMGUI): controls are recorded for the host (GUIRecorder) instead of drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool enabled { get; set; } = true;

        public static Color color { get; set; } = Color.white;

        public static GUISkin skin { get; } = new GUISkin();

        public static void Label(Rect position, string text)
        {
            GUIRecorder.Record(GUIControlType.Label, text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return GUILayout.Toggle(value, text);
        }

        public static void SetNextControlName(string name)
        {
            GUIRecorder.SetNextName(name);
        }

        /// <summary>
        /// Focus is not tracked in this stub, unlike Unity, which moves keyboard focus to the named
        /// control.
        /// </summary>
        public static void FocusControl(string name)
        {
        }
    }
}
