/*
 * Pointer enter starts the delayed tooltip for this element. Pointer exit cancels it and hides any
 * tooltip already shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private string header;
    [SerializeField, Multiline] private string text;

    [SerializeField] private TooltipMain.TooltipPos tooltipPos;


    public void OnPointerEnter(PointerEventData eventData)
    {
        // Get size
        var size = gameObject.GetComponent<RectTransform>().sizeDelta;
        // The transform position is treated as the centre of the element, and sizeDelta is taken
        // as its size.
        Rect rect = new Rect((Vector2) gameObject.transform.position - size / 2, size);
        StartCoroutine(TooltipMain.ShowTooltip(rect, tooltipPos, header, text));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Stopping the coroutine during its delay means the tooltip never shows.
        StopAllCoroutines();
        TooltipMain.HideTooltip();
    }
}
