// Stand-in for the LeanTween tween library: each tween moves its property from the value it has
// now to the target over its time, frame by frame (the frame loop calls Update), with its ease
// and its completion callback.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only two eases; LeanTween's own enum has many more.
/// </summary>
public enum LeanTweenType { linear, easeInOutCubic }

/// <summary>
/// Only setEase and setOnComplete here; LeanTween's LTDescr has many more setters, such as
/// setDelay.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal float duration, passed;
    internal Action<float> apply;
    internal LeanTweenType ease;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        var tween = new LTDescr { target = target, duration = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = canvasGroup.alpha;
        return Add(canvasGroup.gameObject, time, r => canvasGroup.alpha = from + (to - from) * r);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var from = gameObject.transform.position;
        return Add(gameObject, time, r => gameObject.transform.position = from + (to - from) * r);
    }

    /// <summary>Keeps the object's z.</summary>
    public static LTDescr move(GameObject gameObject, Vector2 to, float time) => move(gameObject, new Vector3(to.x, to.y, gameObject.transform.position.z), time);

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        float from = transform.position.x;
        return Add(gameObject, time, r => transform.position = new Vector3(from + (to - from) * r, transform.position.y, transform.position.z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        float from = transform.localPosition.y;
        return Add(gameObject, time, r => transform.localPosition = new Vector3(transform.localPosition.x, from + (to - from) * r, transform.localPosition.z));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var from = gameObject.transform.localScale;
        return Add(gameObject, time, r => gameObject.transform.localScale = from + (to - from) * r);
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        float from = transform.rotation.eulerAngles.z;
        return Add(gameObject, time, r => transform.rotation = Quaternion.Euler(0, 0, from + (to - from) * r));
    }

    /// <summary>Drops the object's tweens without finishing them.</summary>
    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => t.target == gameObject);

    public static float easeInOutCubic(float start, float end, float val)
    {
        val /= 0.5f;
        end -= start;
        if (val < 1) return end / 2 * val * val * val + start;
        val -= 2;
        return end / 2 * (val * val * val + 2) + start;
    }

    internal static void Update(float deltaTime)
    {
        foreach (var tween in tweens.ToList())
        {
            if (!tweens.Contains(tween)) continue;
            tween.passed += deltaTime;
            float ratio = Math.Min(1, tween.passed / tween.duration);
            try
            {
                tween.apply(tween.ease == LeanTweenType.easeInOutCubic ? easeInOutCubic(0, 1, ratio) : ratio);
                if (ratio < 1) continue;
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
