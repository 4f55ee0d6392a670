// Stand-in for Unity's UnityEngine.Material: colour, main texture and float properties; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, float> pair in source.mFloats)
            {
                mFloats[pair.Key] = pair.Value;
            }
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
            mFloats[name] = value;
        }
    }
}
