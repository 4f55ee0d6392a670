// Stand-in for Unity's UnityEngine.Texture: no pixels are kept.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
