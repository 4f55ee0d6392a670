// Stand-in for Unity's UnityEngine.KeyCode: the keys the project reads, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        D = 100,
        F = 102,
        F4 = 285,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306
    }
}
