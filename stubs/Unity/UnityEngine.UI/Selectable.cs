// Stand-in for Unity's UnityEngine.UI.Selectable: a UI control that can be made non-interactable.
namespace UnityEngine.UI
{
    public class Selectable : UnityEngine.EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        internal bool IsInteractable()
        {
            return interactable && IsActiveAndEnabled;
        }
    }
}
