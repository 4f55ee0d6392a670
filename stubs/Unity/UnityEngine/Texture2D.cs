// Stand-in for Unity's UnityEngine.Texture2D: a blank placeholder named after its image; no pixels are kept.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
