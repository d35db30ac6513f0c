/*
 * Runs each tween extension's Init once, when this type's static fields are initialized,
 * registering their tween type names; the stored values are only Init's null results.
 */
namespace Framework.Tweens
{
    /// <summary>
    /// TweenerTypeInitializer
    /// </summary>
    public class TweenerTypeInitializer
    {
        internal static readonly object _tweenerExtensionMisc = TweenerExtensionMisc.Init();

        internal static readonly object _tweenerExtensionRectTransform = TweenerExtensionRectTransform.Init();

        internal static readonly object _tweenerExtensionTransform = TweenerExtensionTransform.Init();

    }
}
