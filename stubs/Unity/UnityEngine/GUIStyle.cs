// Stand-in for Unity's UnityEngine.GUIStyle: the settings the project makes; nothing is drawn with them.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
            richText = other.richText;
        }

        /// <summary>
        /// Makes a new style with only this name, while Unity looks the name up in GUI.skin.
        /// </summary>
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle { name = str };
        }

        public string name { get; set; } = "";

        public bool wordWrap { get; set; }

        public TextAnchor alignment { get; set; }

        public bool richText { get; set; }
    }
}
