/*
 * A draggable color stop on a gradient bar: it keeps its color as HSV plus a separate alpha, and
 * its position as time from 0 to 1 across the parent, and it registers with interfaceManager,
 * which tracks the current key. Init must run before any drag, since it caches the transforms that
 * MoveOnCursor reads. A selected key is scaled to 1.5 and shrinks back when another key becomes
 * current.
 */
using UnityEngine.UI;
using UnityEngine;

public class GradientKey : MonoBehaviour
{
    // Color
    public float tint;
    public float saturation;
    public float brightness;
    public float alpha;

    public float time;

    [SerializeField] private Image myImage;

    private RectTransform parentTransform;
    private RectTransform myTransform;

    private bool selected = true;

    public Color color
    {
        get
        {
            return Color.HSVToRGB(tint, saturation, brightness);
        }
        set
        {
            // The alpha of the assigned color is dropped; only hue, saturation and value are kept.
            Color.RGBToHSV(value, out tint, out saturation, out brightness);
        }
    }

    public void Init()
    {
        parentTransform = interfaceManager.IMInstance.gradientKeyParent.gameObject.GetComponent<RectTransform>();
        myTransform = gameObject.GetComponent<RectTransform>();

        tint = Random.Range(0f, 1f);
        saturation = Random.Range(0f, 1f);
        brightness = Random.Range(0f, 1f);
        alpha = 1;

        MoveOnCursor();

        interfaceManager.IMInstance.gradientKeys.Add(this);
        interfaceManager.IMInstance.currentGradientKey = this;
        interfaceManager.IMInstance.UpdateColorInterface();
        interfaceManager.IMInstance.ToggleColorEditor(true);
        interfaceManager.IMInstance.UpdateGradient(false);

        OnSelect();
    }

    private void Update()
    {
        // Recomputed each frame, so edits to the HSV fields or alpha show at once.
        myImage.color = new Color(color.r, color.g, color.b, alpha);

        // Utile pour quand les Keys se croisent
        if (interfaceManager.IMInstance.currentGradientKey != this && selected) 
        {
            selected = false;
            OnUnselect();
        }
    }

    public void Click()
    {
        OnSelect();
        interfaceManager.IMInstance.currentGradientKey = this;
        interfaceManager.IMInstance.ToggleColorEditor(true);
    }

    public void StartDrag()
    {
        OnSelect();
    }

    public void Drag()
    {
        MoveOnCursor();
        interfaceManager.IMInstance.UpdateGradient(true);
    }

    public void EndDrag()
    {
        MoveOnCursor();
        interfaceManager.IMInstance.UpdateGradient(false);
        interfaceManager.IMInstance.ToggleColorEditor(true);
    }

    public void OnSelect()
    {
        selected = true;
        LeanTween.scale(gameObject, Vector3.one * 1.5f, 0.3f).setEase(interfaceManager.IMInstance.defaultTween);
    }

    public void OnUnselect() { LeanTween.scale(gameObject, Vector3.one, 0.3f).setEase(interfaceManager.IMInstance.defaultTween); }

    public void MoveOnCursor()
    {
        // Builds the parent's rect from its world position and scaled size and compares it with
        // the screen-space mouse x; a parent centered at 500 with width 400 and scale 1 gives xMin
        // 300, so mouse x 400 yields time 0.25.
        Vector2 scaledRectSize = Vector2.Scale(parentTransform.rect.size, parentTransform.lossyScale);
        Rect parentRect = new Rect((Vector2)parentTransform.position - scaledRectSize * 0.5f, scaledRectSize);

        time = (Input.mousePosition.x - parentRect.xMin) / parentRect.size.x;
        time = Mathf.Clamp(time, 0, 1);

        // Equal min and max x anchors pin the key at that fraction of the bar's width while it
        // spans the bar's full height.
        myTransform.anchorMin = new Vector2(time, 0);
        myTransform.anchorMax = new Vector2(time, 1);
    }

    public void MoveOnTime()
    {
        myTransform.anchorMin = new Vector2(time, 0);
        myTransform.anchorMax = new Vector2(time, 1);
    }
}
