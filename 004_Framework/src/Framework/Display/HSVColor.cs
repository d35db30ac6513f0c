/*
 * HSV color with alpha; FromColor produces hue in [0, 1) with saturation and value from the
 * channel range, and ToColor converts back by hue sextant.
 */
using UnityEngine;

namespace Framework.Display
{
    public struct HSVColor
    {
        public float h;
        public float s;
        public float v;
        public float a;

        public HSVColor(float h, float s, float v, float a)
        {
            this.h = h;
            this.s = s;
            this.v = v;
            this.a = a;
        }

        public static HSVColor FromColor(Color color)
        {
            float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
            float delta = max - Mathf.Min(color.r, Mathf.Min(color.g, color.b));
            float h = 0f;
            // Gray input has no hue and keeps h at 0; otherwise the largest channel picks the
            // sector, e.g. pure green (0,1,0) gives 2, divided by 6 into 0.333.
            if (delta > 0f)
            {
                if (max == color.r)
                {
                    h = (color.g - color.b) / delta;
                }
                else if (max == color.g)
                {
                    h = 2f + (color.b - color.r) / delta;
                }
                else
                {
                    h = 4f + (color.r - color.g) / delta;
                }

                h /= 6f;
                // Red-dominant colors can go negative, e.g. (1,0,0.5) gives -0.5/6, wrapped to
                // about 0.917.
                if (h < 0f)
                {
                    h += 1f;
                }
            }

            return new HSVColor(h, max > 0f ? delta / max : 0f, max, color.a);
        }

        public static HSVColor Lerp(HSVColor a, HSVColor b, float t)
        {
            // Hue is interpolated numerically, not around the circle, so 0.9 to 0.1 at t 0.5 gives
            // 0.5.
            return new HSVColor(Mathf.Lerp(a.h, b.h, t), Mathf.Lerp(a.s, b.s, t), Mathf.Lerp(a.v, b.v, t), Mathf.Lerp(a.a, b.a, t));
        }

        public Color ToColor()
        {
            // An h of 1 wraps to sector 0; h 0.5, s 1, v 1 gives sector 3, f 0 and cyan (0,1,1).
            float sector = h * 6f % 6f;
            int i = (int)sector;
            float f = sector - i;
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, a);
                case 1: return new Color(q, v, p, a);
                case 2: return new Color(p, v, t, a);
                case 3: return new Color(p, q, v, a);
                case 4: return new Color(t, p, v, a);
                default: return new Color(v, p, q, a);
            }
        }
    }
}
