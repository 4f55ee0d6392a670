// Stand-in for Unity's UnityEngine.GUILayout (IMGUI): controls are recorded for the host (GUIRecorder), which may
// click a button or toggle, type into a text field or pick in a selection grid; areas, scroll views and spacing only
// group what is recorded.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIRecorder.Record(GUIControlType.Label, text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIRecorder.Record(GUIControlType.Label, text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUIControl control = GUIRecorder.Record(GUIControlType.Button, text);
            return GUIRecorder.TakeAction(control);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Button(text, options);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUIControl control = GUIRecorder.Record(GUIControlType.Toggle, text);
            control.IsOn = value;
            return GUIRecorder.TakeAction(control) ? !value : value;
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return Toggle(value, text, options);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            GUIControl control = GUIRecorder.Record(GUIControlType.TextField, text);
            return GUIRecorder.TakeAction(control) ? GUIRecorder.ActionText ?? "" : text;
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            GUIControl control = GUIRecorder.Record(GUIControlType.SelectionGrid, "");
            control.Choices = (string[])texts.Clone();
            control.Selected = selected;
            if (GUIRecorder.TakeAction(control) && GUIRecorder.ActionChoice >= 0 && GUIRecorder.ActionChoice < texts.Length)
            {
                return GUIRecorder.ActionChoice;
            }
            return selected;
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUIRecorder.BeginHorizontal();
        }

        public static void EndHorizontal()
        {
            GUIRecorder.EndHorizontal();
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // The scroll position comes back unchanged, since nothing scrolls here; Unity returns
            // the position after the user has scrolled.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        /// <summary>
        /// The width is dropped in this stub; Unity's option carries it into the layout.
        /// </summary>
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption();
        }
    }
}
