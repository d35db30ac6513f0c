/*
 * Maps an elapsed time and a duration to a progress value through classic easing curves, and
 * EvaluateEquation picks the curve from an enum member. Each curve first normalizes t against d,
 * and the InOut forms split the duration at its midpoint into an ease-in half and an ease-out
 * half. For t from 0 to d most curves run from 0 to 1, while the Back and Elastic families pass
 * outside that range on the way. The functions keep no state, so callers pass the current t and d
 * each time and get a fresh value. A duration of zero makes the float divisions produce infinity
 * or NaN.
 */
using UnityEngine;

namespace Framework.Tweens
{
    /// <summary>
    /// TweenEquation
    /// <para>asmdef: Runtime</para>
    /// </summary>
    public static class TweenEquation
    {
        #region Easing functions v1.7

        /// <summary>
        /// Every member has an explicit number, so inserting or reordering members does not change
        /// the integer value of existing ones; the two BackEaseOut variants sit apart at 201 and
        /// 202, outside the 0 to 31 run.
        /// </summary>
        public enum EquationEnum
        {
            Linear = 0, BackEaseIn = 1, BackEaseOut = 2, BackEaseInOut = 3,
            BounceEaseIn = 4, BounceEaseOut = 5, BounceEaseInOut = 6, CircEaseIn = 7, CircEaseOut = 8, CircEaseInOut = 9,
            CubicEaseIn = 10, CubicEaseOut = 11, CubicEaseInOut = 12, ElasticEaseIn = 13, ElasticEaseOut = 14,
            ElasticEaseInOut = 15, ExpoEaseIn = 16, ExpoEaseOut = 17, ExpoEaseInOut = 18, QuadEaseIn = 19,
            QuadEaseOut = 20, QuadEaseInOut = 21, QuartEaseIn = 22, QuartEaseOut = 23,
            QuartEaseInOut = 24, QuintEaseIn = 25, QuintEaseOut = 26, QuintEaseInOut = 27, SineEaseIn = 28,
            SineEaseOut = 29, SineEaseInOut = 30, Custom = 31, BackEaseOut_Strong = 201, BackEaseOut_Quick = 202
        }

        /// <summary>
        /// Plain ratio of elapsed time to duration, e.g. t = 0.5 and d = 2 give 0.25.
        /// </summary>
        public static float Linear(float t, float d) { return t / d; }

        public static float BackEaseIn(float t, float d)
        {
            // s sets the overshoot: at t/d = 0.5 the result is 0.25 * (2.70158 * 0.5 - 1.70158) ≈
            // -0.088, so the curve dips below 0 before rising to 1 at t = d.
            float s = 1.70158f;
            return (t /= d) * t * ((s + 1) * t - s);
        }

        public static float BackEaseOut(float t, float d)
        {
            float s = 1.70158f;
            // Shifts t to u = t/d - 1 in [-1, 0] and evaluates u²((s+1)u + s) + 1: u = -1 gives 0,
            // u = 0 gives 1, and in between the value rises above 1, about 1.046 at t/d = 0.8.
            return ((t = t / d - 1) * t * ((s + 1) * t + s) + 1);
        }

        public static float BackEaseOut_Strong(float t, float d)
        {
            // Same curve with a larger overshoot: at t/d = 0.8, u = -0.2 gives 0.04 * (7 * -0.2 +
            // 6) + 1 = 1.184.
            float s = 6f;
            return ((t = t / d - 1) * t * ((s + 1) * t + s) + 1);
        }

        public static float BackEaseOut_Quick(float t, float d)
        {
            // A small overshoot: at t/d = 0.8 the result is 0.04 * (1.6 * -0.2 + 0.6) + 1 ≈ 1.011.
            float s = 0.6f;
            return ((t = t / d - 1) * t * ((s + 1) * t + s) + 1);
        }

        public static float BackEaseInOut(float t, float d)
        {
            float s = 1.70158f;
            // t is rescaled to [0, 2]; below 1 is the ease-in half and the rest the ease-out half,
            // each scaled by 0.5. s is multiplied by 1.525 (≈ 2.595) in whichever branch runs, and
            // since s is a local reset on each call and only one branch returns, it is multiplied
            // once per call.
            if ((t /= d / 2) < 1) return 0.5f * (t * t * (((s *= (1.525f)) + 1) * t - s));
            return 0.5f * ((t -= 2) * t * (((s *= (1.525f)) + 1) * t + s) + 2);
        }

        public static float BounceEaseOut(float t, float d)
        {
            // Four parabolic pieces split at 1/2.75 ≈ 0.364, 2/2.75 ≈ 0.727 and 2.5/2.75 ≈ 0.909
            // of normalized time; 7.5625 is 2.75², so the first piece reaches exactly 1 at its
            // end.
            if ((t /= d) < (1 / 2.75f))
            {
                return 7.5625f * t * t;
            }
            else if (t < (2 / 2.75f))
            {
                // Each later piece dips to its base value (0.75, then 0.9375, then 0.984375) at
                // the centre of its interval and climbs back to 1 at the interval's edges, which
                // produces the successively smaller bounces.
                return 7.5625f * (t -= (1.5f / 2.75f)) * t + 0.75f;
            }
            else if (t < (2.5f / 2.75f))
            {
                return 7.5625f * (t -= (2.25f / 2.75f)) * t + .9375f;
            }
            else
            {
                return 7.5625f * (t -= (2.625f / 2.75f)) * t + .984375f;
            }
        }

        /// <summary>
        /// Mirrors BounceEaseOut in time and value: t = 0 gives 1 - BounceEaseOut(d, d) = 0, and t
        /// = d gives 1 - 0 = 1.
        /// </summary>
        public static float BounceEaseIn(float t, float d) { return 1 - BounceEaseOut(d - t, d); }

        public static float BounceEaseInOut(float t, float d)
        {
            // The first half plays BounceEaseIn at double speed scaled into [0, 0.5]; the second
            // plays BounceEaseOut from time 0 scaled into [0.5, 1], so t = d/2 yields 0.5 from the
            // second branch.
            if (t < d * 0.5f)
                return BounceEaseIn(t * 2, d) * .5f;
            else
                return BounceEaseOut(t * 2 - d, d) * .5f + .5f;
        }

        /// <summary>
        /// Expects t within [0, d]; beyond d the square-root argument goes negative and Mathf.Sqrt
        /// returns NaN.
        /// </summary>
        public static float CircEaseIn(float t, float d) { return -(Mathf.Sqrt(1 - (t /= d) * t) - 1); }

        public static float CircEaseOut(float t, float d)
        {
            // u = t/d - 1 runs from -1 to 0, so sqrt(1 - u²) rises from 0 to 1, steeply at first.
            return Mathf.Sqrt(1 - (t = t / d - 1) * t);
        }

        public static float CircEaseInOut(float t, float d)
        {
            // Both halves use t scaled to [0, 2]; the second shifts it by -2 so the mirrored
            // quarter circle ends at 1.
            if ((t /= d / 2) < 1) return -0.5f * (Mathf.Sqrt(1 - t * t) - 1);
            return 0.5f * (Mathf.Sqrt(1 - (t -= 2) * t) + 1);
        }

        public static float CubicEaseIn(float t, float d) { return (t /= d) * t * t; }

        /// <summary>
        /// With u = t/d - 1, u³ + 1 goes from 0 at t = 0 to 1 at t = d.
        /// </summary>
        public static float CubicEaseOut(float t, float d) { return (t = t / d - 1) * t * t + 1; }

        public static float CubicEaseInOut(float t, float d)
        {
            if ((t /= d / 2) < 1) return 0.5f * t * t * t;
            return 0.5f * ((t -= 2) * t * t + 2);
        }

        public static float ElasticEaseIn(float t, float d)
        {
            // The endpoints are returned directly because the exponential term alone never gives
            // exactly 0 or 1; both checks are exact float comparisons, so nearby values fall
            // through to the formula.
            if (t == 0) return 0;
            if ((t /= d) == 1) return 1;
            // p is the oscillation period and s a quarter-period phase shift, both in the time
            // units of d; the formula multiplies the normalized t back by d to match them.
            float p = d * 0.3f;
            float s = p * 0.25f;
            // After t -= 1, t runs from -1 to 0, so the amplitude 2^(10t) grows from 2^-10 to 1
            // while the sine oscillates, giving small swings that widen toward the end.
            return -(Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p));
        }

        public static float ElasticEaseOut(float t, float d)
        {
            if (t == 0) return 0;
            if ((t /= d) == 1) return 1;
            float p = d * 0.3f;
            float s = p * 0.25f;
            // 2^(-10t) shrinks the oscillation around 1 as t goes to 1, so the value overshoots
            // past 1 early and then settles on it.
            return (Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + 1);
        }

        public static float ElasticEaseInOut(float t, float d)
        {
            if (t == 0) return 0;
            // t is scaled to [0, 2], so the end check compares against 2; the period is widened by
            // 1.5 to 0.45 * d.
            if ((t /= d / 2) == 2) return 1;
            float p = d * (0.3f * 1.5f);
            float s = p * 0.25f;
            if (t < 1) return -0.5f * (Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p));
            return Mathf.Pow(2, -10 * (t -= 1)) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) * .5f + 1;
        }

        /// <summary>
        /// Without the t == 0 guard the formula gives 2^-10 ≈ 0.001 at the start instead of 0.
        /// </summary>
        public static float ExpoEaseIn(float t, float d) { return (t == 0) ? 0 : Mathf.Pow(2, 10 * (t / d - 1)); }

        /// <summary>
        /// Likewise the t == d guard returns exactly 1 where the formula gives 1 - 2^-10 ≈ 0.999.
        /// </summary>
        public static float ExpoEaseOut(float t, float d) { return (t == d) ? 1 : -Mathf.Pow(2, -10 * t / d) + 1; }

        public static float ExpoEaseInOut(float t, float d)
        {
            if (t == 0) return 0;
            if (t == d) return 1;
            if ((t /= d / 2) < 1) return 0.5f * Mathf.Pow(2, 10 * (t - 1));
            // --t shifts the scaled time from [1, 2] to [0, 1] before the decaying power, so t =
            // d/2 gives 0.5 * (-1 + 2) = 0.5.
            return 0.5f * (-Mathf.Pow(2, -10 * --t) + 2);
        }

        public static float QuadEaseIn(float t, float d) { return (t /= d) * t; }

        /// <summary>
        /// Equal to 1 - (1 - t/d)²; at t/d = 0.5 it gives -(0.5)(-1.5) = 0.75.
        /// </summary>
        public static float QuadEaseOut(float t, float d) { return -(t /= d) * (t - 2); }

        public static float QuadEaseInOut(float t, float d)
        {
            if ((t /= d / 2) < 1) return 0.5f * t * t;
            // --t moves the scaled time to [0, 1]; at t = d the bracket becomes 1 * (-1) - 1 = -2
            // and the result 1.
            return -0.5f * ((--t) * (t - 2) - 1);
        }

        public static float QuartEaseIn(float t, float d) { return (t /= d) * t * t * t; }

        public static float QuartEaseOut(float t, float d) { return -((t = t / d - 1) * t * t * t - 1); }

        public static float QuartEaseInOut(float t, float d)
        {
            if ((t /= d / 2) < 1) return 0.5f * t * t * t * t;
            return -0.5f * ((t -= 2) * t * t * t - 2);
        }

        public static float QuintEaseIn(float t, float d) { return (t /= d) * t * t * t * t; }

        public static float QuintEaseOut(float t, float d) { return (t = t / d - 1) * t * t * t * t + 1; }

        public static float QuintEaseInOut(float t, float d)
        {
            if ((t /= d / 2) < 1) return 0.5f * t * t * t * t * t;
            return 0.5f * ((t -= 2) * t * t * t * t + 2);
        }

        public static float SineEaseIn(float t, float d) { return -Mathf.Cos(t / d * (Mathf.PI / 2)) + 1; }

        public static float SineEaseOut(float t, float d) { return Mathf.Sin(t / d * (Mathf.PI / 2)); }

        /// <summary>
        /// One half-cycle of cosine over the whole duration: 0 at t = 0, 0.5 at t = d/2, 1 at t =
        /// d.
        /// </summary>
        public static float SineEaseInOut(float t, float d) { return -0.5f * (Mathf.Cos((Mathf.PI) * t / d) - 1); }

        /// <summary>
        /// Returns the same ratio as Linear.
        /// </summary>
        public static float Custom(float t, float d) { return t / d; }

        public static float EvaluateEquation(EquationEnum equationEnum, float timeElapsed, float durationInSeconds)
        {
            // Each case dispatches to the function of the same name, passing the arguments in the
            // same order.
            switch (equationEnum)
            {
                case TweenEquation.EquationEnum.Linear:
                    return TweenEquation.Linear(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BackEaseIn:
                    return TweenEquation.BackEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BackEaseOut:
                    return TweenEquation.BackEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BackEaseInOut:
                    return TweenEquation.BackEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BounceEaseIn:
                    return TweenEquation.BounceEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BounceEaseOut:
                    return TweenEquation.BounceEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BounceEaseInOut:
                    return TweenEquation.BounceEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CircEaseIn:
                    return TweenEquation.CircEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CircEaseOut:
                    return TweenEquation.CircEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CircEaseInOut:
                    return TweenEquation.CircEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CubicEaseIn:
                    return TweenEquation.CubicEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CubicEaseOut:
                    return TweenEquation.CubicEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.CubicEaseInOut:
                    return TweenEquation.CubicEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ElasticEaseIn:
                    return TweenEquation.ElasticEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ElasticEaseOut:
                    return TweenEquation.ElasticEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ElasticEaseInOut:
                    return TweenEquation.ElasticEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ExpoEaseIn:
                    return TweenEquation.ExpoEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ExpoEaseOut:
                    return TweenEquation.ExpoEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.ExpoEaseInOut:
                    return TweenEquation.ExpoEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuadEaseIn:
                    return TweenEquation.QuadEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuadEaseOut:
                    return TweenEquation.QuadEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuadEaseInOut:
                    return TweenEquation.QuadEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuartEaseIn:
                    return TweenEquation.QuartEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuartEaseOut:
                    return TweenEquation.QuartEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuartEaseInOut:
                    return TweenEquation.QuartEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuintEaseIn:
                    return TweenEquation.QuintEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuintEaseOut:
                    return TweenEquation.QuintEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.QuintEaseInOut:
                    return TweenEquation.QuintEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.SineEaseIn:
                    return TweenEquation.SineEaseIn(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.SineEaseOut:
                    return TweenEquation.SineEaseOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.SineEaseInOut:
                    return TweenEquation.SineEaseInOut(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BackEaseOut_Strong:
                    return TweenEquation.BackEaseOut_Strong(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.BackEaseOut_Quick:
                    return TweenEquation.BackEaseOut_Quick(timeElapsed, durationInSeconds);
                case TweenEquation.EquationEnum.Custom:
                    return TweenEquation.Custom(timeElapsed, durationInSeconds);
            }
            // An integer cast to EquationEnum that matches no case ends here and yields 0.
            return 0.0f;
        }

        #endregion
    }
}
