/*
 * Shows one shared tooltip beside a screen rectangle after a delay, fading it in, and hides it by
 * fading out and then deactivating it. Both static methods go through the instance stored in
 * Awake, so they need that object to be awake first. ShowTooltip is a coroutine the caller runs,
 * and stopping it during the wait keeps the tooltip from appearing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TooltipMain : MonoBehaviour
{
    public static TooltipMain instance;

    public Canvas mainCanvas;

    [SerializeField] private GameObject tooltipObject;
    [SerializeField] private TextMeshProUGUI tooltipHeader;
    [SerializeField] private TextMeshProUGUI tooltipText;

    [SerializeField] private float delay;
    [SerializeField] private float margin;

    public enum TooltipPos { up, left };

    private void Awake(){
        instance = this;
    }

    public static IEnumerator ShowTooltip(Rect pos, TooltipPos delta, string header = "", string text = ""){
        // WAIT
        yield return new WaitForSeconds(instance.delay);

        // This cancels a fade-out still running from HideTooltip. Otherwise its completion
        // callback would deactivate the tooltip that is about to be shown.
        LeanTween.cancel(instance.tooltipObject);

        // PREPARE
        instance.tooltipObject.SetActive(true);
        instance.tooltipHeader.text = header;
        instance.tooltipText.text = text;

        switch(delta){
            case TooltipPos.up:
                // With the pivot at bottom-centre, the tooltip's bottom edge sits margin above the
                // rectangle's top, centred horizontally.
                instance.tooltipObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0);
                instance.tooltipObject.transform.position = new Vector2(pos.center.x, pos.yMax + instance.margin);
                break;
            case TooltipPos.left:
                // With the pivot at right-middle, the tooltip's right edge sits margin left of the
                // rectangle, centred vertically.
                instance.tooltipObject.GetComponent<RectTransform>().pivot = new Vector2(1, 0.5f);
                instance.tooltipObject.transform.position = new Vector2(pos.xMin - instance.margin, pos.center.y);
                break;
        }

        // SHOW
        LeanTween.alphaCanvas(instance.tooltipObject.GetComponent<CanvasGroup>(), 1F, 0.2F);
    }

    public static void HideTooltip(){
        // Cancel potential tooltips
        LeanTween.cancel(instance.tooltipObject);

        // Hide
        LeanTween.alphaCanvas(instance.tooltipObject.GetComponent<CanvasGroup>(), 0F, 0.2F).setOnComplete(() => {
            // The tooltip is deactivated only once the fade ends, and a later ShowTooltip cancels
            // that callback.
            instance.tooltipObject.SetActive(false);
        });
    }
}
