/*
 * Registers tween kinds that a TweenTypeValue can name, each tied to a value type and to an
 * extension method on TweenerManager, and implements those methods. Init adds each name to
 * TweenTypeValue.Types with a lambda that reads the value and calls the matching method. The value
 * methods capture a start value from a component on the tweener's Transform and install a delegate
 * that writes start + (end - start) * tweener.Percentage. ColorTo, CanvasGroupAlpha and
 * ScrollRectNormalizedPositionTo instead work on a TweenerAction keyed by a string hash and create
 * its setter once. ActivateComponent and DestroyComponent act in a completion delegate, and
 * PlaySound plays its clip from an update delegate.
 */
using System;
using Framework.Audio;
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Tweens
{
    /// <summary>
    /// TweenerExtensionMisc
    /// </summary>
    public static class TweenerExtensionMisc
    {
        /// <summary>
        /// These strings are both the registration names and, through GetHashCode, the keys for
        /// TweenerActions; inside this class the simple name Color in an expression, as in
        /// Color.GetHashCode(), means this string, and the Unity type is spelled
        /// global::UnityEngine.Color.
        /// </summary>
        private const string Color = "Color";
        private const string Brightness = "Brightness";

        private const string Image_Color = "Image/Color";
        private const string Image_Fill = "Image/Fill";

        private const string Canvas_Group_Alpha = "CanvasGroupAlpha";

        private const string Number = "Number";

        private const string Component_Active = "Component/Active";
        private const string Component_Destroy = "Component/Destroy";

        private const string Audio_PlaySound = "Audio/PlaySound";

        private const string ScrollRect_NormalizedPosition = "ScrollRect/NormalizedPosition";

        //---------------------------------------------------

        internal static object Init()
        {
            // Each entry pairs the value type the TweenTypeValue is expected to hold with the
            // lambda that applies it.
            TweenTypeValue.Types.Add(Color,
                new TweenTypeValue.ActionType(typeof(global::UnityEngine.Color),
                    (TweenerManager t, TweenTypeValue ttv) =>
                    {
                        t.ColorTo(ttv.GetColorValue());
                    }));

            TweenTypeValue.Types.Add(Brightness,
                new TweenTypeValue.ActionType(typeof(float),
                    (TweenerManager t, TweenTypeValue ttv) =>
                    {
                        t.BrightnessTo(ttv.GetNumberValue());
                    }));

            TweenTypeValue.Types.Add(Image_Color,
                new TweenTypeValue.ActionType(typeof(global::UnityEngine.Color),
                    (TweenerManager t, TweenTypeValue ttv) =>
                    {
                        t.ImageColorTo(ttv.GetColorValue());
                    }));

            TweenTypeValue.Types.Add(Image_Fill,
                new TweenTypeValue.ActionType(typeof(float), (TweenerManager t, TweenTypeValue ttv) =>
                {
                    t.FillAmountTo(ttv.GetNumberValue());
                }));


            TweenTypeValue.Types.Add(Canvas_Group_Alpha, new TweenTypeValue.ActionType(typeof(float),
                (TweenerManager t, TweenTypeValue ttv) => { t.CanvasGroupAlpha(ttv.GetNumberValue()); }));


            // Number reads a double value, so NumberTo keeps double precision.
            TweenTypeValue.Types.Add(Number, new TweenTypeValue.ActionType(typeof(float),
                (TweenerManager t, TweenTypeValue ttv) => { t.NumberTo(ttv.GetDoubleNumberValue()); }));


            // Component and AudioClip entries read an object value and cast it; an object of
            // another type makes the cast throw InvalidCastException.
            TweenTypeValue.Types.Add(Component_Active,
                new TweenTypeValue.ActionType(typeof(Component), (t, ttv) =>
                {
                    t.ActivateComponent(ttv.GetNumberValue(), (Component)ttv.GetObjectValue());
                }));

            TweenTypeValue.Types.Add(Component_Destroy,
                new TweenTypeValue.ActionType(typeof(Component), (t, ttv) =>
                {
                    t.DestroyComponent((Component)ttv.GetObjectValue());
                }));

            TweenTypeValue.Types.Add(Audio_PlaySound,
                new TweenTypeValue.ActionType(typeof(global::UnityEngine.AudioClip), (t, ttv) =>
                {
                    t.PlaySound((global::UnityEngine.AudioClip)ttv.GetObjectValue());
                }));

            TweenTypeValue.Types.Add(ScrollRect_NormalizedPosition, new TweenTypeValue.ActionType(typeof(float), (t, ttv) =>
            {
                t.ScrollRectNormalizedPositionTo(ttv.GetNumberValue());
            }));

            // The null result is what TweenerTypeInitializer stores; the registration is the
            // effect that matters.
            return null;
        }

        //--------------------------------------------

        /// <summary>
        /// Change the color of some objects
        /// </summary>
        public static TweenerManager ColorTo(this TweenerManager tweener, global::UnityEngine.Color end)
        {
            // When GetTweenerAction returns an action that already has a setter, only its begin
            // and difference are refreshed here, and the existing setter picks them up.
            TweenerManager.TweenerAction ta = tweener.GetTweenerAction(Color.GetHashCode());

            // Begin comes from the ColorMultiplier, added if missing, at call time; e.g. begin
            // (1,1,1,1) and end (1,0,0,1) give diff (0,-1,-1,0), so Percentage 0.5 writes
            // (1,0.5,0.5,1).
            ColorMultiplier cm = tweener.Transform.GetOrAddComponent<ColorMultiplier>();
            ta.beginColor = cm.color;
            ta.diffColor  = end - ta.beginColor;
            if (ta.action == null)
            {
                ColorToSetter(tweener, ta, cm);
            }

            return tweener;
        }

        private static void ColorToSetter(TweenerManager tweener, TweenerManager.TweenerAction ta,
            ColorMultiplier colorMultiplier)
        {
            ta.action = () =>
            {
                // Reads ta.beginColor and ta.diffColor on each run instead of capturing them,
                // which lets ColorTo update them without a new delegate.
                colorMultiplier.color = ta.beginColor + ta.diffColor * (tweener.Percentage);
            };
        }

        /// <summary>
        /// Change the brightness of an object and its hierarchy
        /// </summary>
        public static TweenerManager BrightnessTo(this TweenerManager tweener, float end)
        {
            ColorMultiplier cm = tweener.Transform.GetOrAddComponent<ColorMultiplier>();
            // beginHsv is captured once and only z is tweened, with x and y written back as they
            // were at the call; e.g. z 0.8 toward 0.2 at Percentage 0.25 gives 0.8 - 0.6 * 0.25 =
            // 0.65.
            Vector3 beginHsv = cm.hsv;
            Vector3 currentHsv = cm.hsv;
            tweener.SetUpdateDelegate(() =>
            {
                currentHsv.z = beginHsv.z + (end - beginHsv.z) * tweener.Percentage;
                cm.hsv = currentHsv;
            }, true);


            return tweener;
        }

        public static TweenerManager ImageColorTo(this TweenerManager tweener, global::UnityEngine.Color color)
        {
            // No component is added here: without a Graphic no delegate is installed and the call
            // does nothing.
            Graphic image = tweener.Transform.GetComponent<Graphic>();
            if (image)
            {
                global::UnityEngine.Color begin = image.color;
                tweener.SetUpdateDelegate(() => { image.color = begin + ((color - begin) * tweener.Percentage); }, true);
            }

            return tweener;
        }

        public static TweenerManager FillAmountTo(this TweenerManager tweener, float end)
        {
            // An Image is added when absent, and the tween starts from that Image's fillAmount.
            Image image = tweener.Transform.GetOrAddComponent<Image>();
            float begin = image.fillAmount;
            tweener.SetUpdateDelegate(() => { image.fillAmount = begin + ((end - begin) * tweener.Percentage); }, true);

            return tweener;
        }

        /// <summary>
        /// Changes the alpha of the CanvasGroup, adding one to the object if it has none.
        /// </summary>
        public static TweenerManager CanvasGroupAlpha(this TweenerManager tweener, float end)
        {
            CanvasGroup canvasGroup = tweener.Transform.GetOrAddComponent<CanvasGroup>();
            // Begin is the group's alpha when the call is made; a null action means no setter is
            // installed.
            TweenerManager.TweenerAction ta =
                tweener.GetTweenerActionFloat(Canvas_Group_Alpha.GetHashCode(), canvasGroup.alpha, end);
            if (ta != null && ta.action == null)
            {
                CanvasGroupAlphaSetter(tweener, ta, canvasGroup);
            }

            return tweener;
        }

        private static void CanvasGroupAlphaSetter(TweenerManager tweener, TweenerManager.TweenerAction ta,
            CanvasGroup canvasGroup)
        {
            // Reads ta.begin and ta.diff on each run, so values changed on the action later take
            // effect without a new delegate.
            ta.action = () => { canvasGroup.alpha = ta.begin + ta.diff * tweener.Percentage; };
        }

        //--------------------------------------------

        public static TweenerManager NumberTo(this TweenerManager tweener, double end)
        {
            TweeningNumber tn = tweener.Transform.GetOrAddComponent<TweeningNumber>();
            if (tn)
            {
                // Begin is the number's value at call time; e.g. 10 toward 20 at Percentage 0.5
                // sets 15.
                double begin = tn.CurrentValue;
                tweener.SetUpdateDelegate(() => { tn.Set(begin + ((end - begin) * tweener.Percentage)); }, true);
            }
            else
            {
                Debug.Log(tweener.Transform.name + " requires a TweeningNumber");
            }

            return tweener;
        }


        public static TweenerManager ActivateComponent(this TweenerManager tweener, float n, Component c)
        {
            tweener.SetCompleteDelegate(() =>
            {
                // n above 0.01 means activate, so 0 and smaller values deactivate; the check runs
                // when the tween completes, not at this call.
                bool activate = n > 0.01f;
                if (c is Transform)
                {
                    // Parsed as (activeSelf == activate) == false, so SetActive runs only when the
                    // state differs; a Transform toggles its whole GameObject, a MonoBehaviour its
                    // enabled flag, and other component types are left unchanged.
                    if (c.gameObject.activeSelf == activate == false)
                    {
                        c.gameObject.SetActive(activate);
                    }
                }
                else if (c is MonoBehaviour bh)
                {
                    if (bh.enabled == activate == false)
                    {
                        bh.enabled = activate;
                    }
                }
            }, true);

            return tweener;
        }

        public static TweenerManager DestroyComponent(this TweenerManager tweener, Component c)
        {
            tweener.SetCompleteDelegate(() =>
            {
                // A Transform removes its entire GameObject through SafeDestroy, a MonoBehaviour
                // destroys only itself, and other component types are ignored.
                if (c is Transform)
                {
                    c.gameObject.SafeDestroy();
                }
                else if (c is MonoBehaviour bh)
                {
                    UnityEngine.Object.Destroy(bh);
                }
            }, true);

            return tweener;
        }

        public static TweenerManager PlaySound(this TweenerManager tweener, global::UnityEngine.AudioClip clip)
        {
            // The flag is captured by this call's delegate, so each PlaySound registration plays
            // its clip at most once however often the update delegate runs.
            bool alreadyPlayed = false;

            // A null clip installs no delegate.
            if (clip != null)
            {
                tweener.SetUpdateDelegate(() =>
                {
                    if (alreadyPlayed == false)
                    {
                        alreadyPlayed = true;
                        // The audio service is looked up when the sound plays, not when the tween
                        // is set up.
                        Locator.Get<IAudioService>().PlaySound(clip);
                    }
                }, true);
            }

            return tweener;
        }

        public static TweenerManager ScrollRectNormalizedPositionTo(this TweenerManager tweener, float end)
        {
            // Expects a ScrollRect on the Transform; vertical selects which normalized position is
            // tweened, so a rect scrolling both ways tweens only the vertical one.
            ScrollRect scrollRect = tweener.Transform.GetComponent<ScrollRect>();
            if (scrollRect.vertical)
            {
                // Both axes share the same action key, with begin taken from the selected axis at
                // call time.
                TweenerManager.TweenerAction ta = tweener.GetTweenerActionFloat(
                    ScrollRect_NormalizedPosition.GetHashCode(), scrollRect.verticalNormalizedPosition, end);

                if (ta != null && ta.action == null)
                {
                    ScrollRectNormalizedPositionSetter(tweener, ta, scrollRect);
                }
            }
            else // horizontal
            {
                TweenerManager.TweenerAction ta = tweener.GetTweenerActionFloat(
                    ScrollRect_NormalizedPosition.GetHashCode(), scrollRect.horizontalNormalizedPosition, end);

                if (ta != null && ta.action == null)
                {
                    ScrollRectNormalizedPositionSetter(tweener, ta, scrollRect);
                }
            }

            return tweener;
        }

        private static void ScrollRectNormalizedPositionSetter(TweenerManager tweener, TweenerManager.TweenerAction ta,
            ScrollRect scrollRect)
        {
            // The axis the setter writes is fixed when the setter is created, and later calls
            // reuse it while the action keeps it.
            if (scrollRect.vertical)
            {
                ta.action = () => { scrollRect.verticalNormalizedPosition = ta.begin + ta.diff * tweener.Percentage; };
            }
            else
            {
                ta.action = () => { scrollRect.horizontalNormalizedPosition = ta.begin + ta.diff * tweener.Percentage; };
            }
        }
    }
}
