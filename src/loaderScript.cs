/*
 * Shows the generator's operationProgress as a circular fill made of two halves, read again every
 * frame. Up to 0.5, fill1 turns from 180 toward 0 degrees (0.25 gives 90) while fill2 stays at
 * 180. Above 0.5, fill2 turns (0.75 gives 90) while fill1 stays at 0. At 1 or more the loader
 * fades out over 0.2 s and destroys itself, and the optional label shows the rounded percentage.
 */
using UnityEngine;

public class loaderScript : MonoBehaviour
{
    [SerializeField]
    RectTransform fill1;
    [SerializeField]
    RectTransform fill2;
    [SerializeField]
    CanvasGroup canvasGroup;
    [SerializeField]
    TMPro.TextMeshProUGUI label;
    [SerializeField]
    string textBeforePercents;

    [SerializeField]
    LeanTweenType tweenType;
    [SerializeField]
    float tweenSpeed;

    void Start()
    {
        fill1.rotation = fill2.rotation = Quaternion.Euler(0, 0, 180);
    }
    void Update()
    {
        if(generator.generatorInstance.operationProgress <= 0.5f)
        {
            LeanTween.rotateZ(fill1.gameObject, 180 - generator.generatorInstance.operationProgress * 2 * 180, tweenSpeed).setEase(tweenType);
            LeanTween.rotateZ(fill2.gameObject, 180, tweenSpeed).setEase(tweenType);
        }
        else if(generator.generatorInstance.operationProgress < 1f)
        {
            LeanTween.rotateZ(fill2.gameObject, 180 - (generator.generatorInstance.operationProgress - 0.5f) * 2 * 180, tweenSpeed).setEase(tweenType);
            LeanTween.rotateZ(fill1.gameObject, 0, tweenSpeed).setEase(tweenType);
        }
        else
        {
            LeanTween.alphaCanvas(canvasGroup, 0, 0.2f).setOnComplete(() => { Destroy(gameObject); });
        }
        if (label != null)
        {
            label.text = string.Format("{0} {1}%", textBeforePercents, Mathf.Round(generator.generatorInstance.operationProgress * 100));
        }
    }
}
