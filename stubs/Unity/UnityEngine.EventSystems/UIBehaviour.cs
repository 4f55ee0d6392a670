// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour: the base of UI components (they get a RectTransform).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
