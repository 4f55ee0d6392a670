/*
 * Shows a tooltip object while the pointer is over this UI element and hides it when the pointer
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleTooltip : MonoBehaviour, IPointerEnterHandler , IPointerExitHandler
{

    [SerializeField] private GameObject mTooltipObject = null;

    public void OnPointerEnter(PointerEventData eventData)
    {
        mTooltipObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mTooltipObject.SetActive(false);
    }

    /// <summary>
    /// Hides the tooltip when this component is disabled, because a disabled element may not get
    /// the pointer-exit call that would close it.
    /// </summary>
    private void OnDisable()
    {
        mTooltipObject.SetActive(false);
    }
}
