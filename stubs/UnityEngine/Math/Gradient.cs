// Stand-in for the Unity engine (UnityEngine.Gradient): colour and alpha keys blended linearly.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set => _colorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray();
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set => _alphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray();
        }

        /// <summary>
        /// There is no limit on the number of keys here; Unity allows at most eight colour keys and
        /// eight alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(_colorKeys.Length, i => _colorKeys[i].time, i => (Vector4)_colorKeys[i].color, time, Color.white);
            c.a = Blend(_alphaKeys.Length, i => _alphaKeys[i].time, i => new Vector4(_alphaKeys[i].alpha, 0f), time, Vector4.one).x;
            return c;
        }

        private static Vector4 Blend(int count, Func<int, float> timeAt, Func<int, Vector4> valueAt, float time, Vector4 fallback)
        {
            if (count == 0) return fallback;
            if (time <= timeAt(0)) return valueAt(0);
            if (time >= timeAt(count - 1)) return valueAt(count - 1);
            int i = 1;
            while (timeAt(i) < time) i++;
            float t0 = timeAt(i - 1), t1 = timeAt(i);
            float t = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
            return valueAt(i - 1) + (valueAt(i) - valueAt(i - 1)) * t;
        }
    }
}
