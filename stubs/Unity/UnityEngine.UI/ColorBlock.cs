// Stand-in for Unity's UnityEngine.UI.ColorBlock: a Selectable's tints, with Unity's defaults.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                // Unity's default also sets selected and disabled tints, colorMultiplier 1 and
                // fadeDuration 0.1, and this struct has none of them.
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f)
                };
            }
        }

        public bool Equals(ColorBlock other)
        {
            return normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor;
        }

        public override bool Equals(object obj)
        {
            return obj is ColorBlock other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(normalColor, highlightedColor, pressedColor);
        }
    }
}
