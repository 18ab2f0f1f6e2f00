// Stand-in for the Unity engine's Gradient: colour and alpha keys, each blended linearly by time
// (keys in any order) and clamped at both ends. A new gradient runs white to white, opaque.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(new Color(1, 1, 1), 0), new GradientColorKey(new Color(1, 1, 1), 1) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        /// <summary>
        /// Unity's Gradient takes at most eight colour and eight alpha keys; this stub takes any
        /// number.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys.OrderBy(k => k.time).ToArray();
            this.alphaKeys = alphaKeys.OrderBy(k => k.time).ToArray();
        }

        public Color Evaluate(float time)
        {
            var color = Blend(colorKeys, k => k.time, time, (a, b, t) => Color.Lerp(a.color, b.color, t));
            color.a = Blend(alphaKeys, k => k.time, time, (a, b, t) => a.alpha + (b.alpha - a.alpha) * t);
            return color;
        }

        static TResult Blend<TKey, TResult>(TKey[] keys, Func<TKey, float> timeOf, float time, Func<TKey, TKey, float, TResult> lerp)
        {
            int next = 0;
            while (next < keys.Length && timeOf(keys[next]) < time) next++;
            if (next == 0) return lerp(keys[0], keys[0], 0);
            if (next == keys.Length) return lerp(keys[next - 1], keys[next - 1], 0);
            var before = keys[next - 1];
            var after = keys[next];
            return lerp(before, after, (time - timeOf(before)) / (timeOf(after) - timeOf(before)));
        }
    }
}
