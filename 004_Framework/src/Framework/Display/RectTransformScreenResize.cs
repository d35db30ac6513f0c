/*
 * Sizes the object to the full screen or to its safe area on Awake and again whenever
 * ScreenSizeHelper reports a resize, unsubscribing on destroy. Either axis can be left alone. In
 * safe-area mode it also moves the object by half the difference of opposite margins, truncated to
 * whole units.
 */
using Framework.Extensions;
using UnityEngine;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformScreenResize : MonoBehaviour
	{
		[SerializeField] private bool _ignoreSafeArea;
		
		[Space]
		[SerializeField] private bool _ignoreWidth;
		[SerializeField] private bool _ignoreHeight;

		private void Awake()
		{
			ScreenSizeHelper.SetResizeDelegate(OnResize);
			OnResize();
		}

		private void OnResize()
		{
			Vector2 size = ((RectTransform) transform).sizeDelta;

			if (_ignoreSafeArea)
			{
				if (_ignoreWidth == false)
				{
					size.x = ScreenSizeHelper.Width;
				}
				if (_ignoreHeight == false)
				{
					size.y = ScreenSizeHelper.Height;
				}
			}
			else
			{
				if (_ignoreWidth == false)
				{
					size.x = ScreenSizeHelper.SafeArea.Width;
				}
				if (_ignoreHeight == false)
				{
					size.y = ScreenSizeHelper.SafeArea.Height;
				}

				// Example: a left margin of 40 and a right margin of 0 give x = 20.
				transform.localPosition = new Vector2((int)(ScreenSizeHelper.SafeArea.LeftMargin * 0.5f - ScreenSizeHelper.SafeArea.RightMargin * 0.5f), (int)(ScreenSizeHelper.SafeArea.BottomMargin * 0.5f - ScreenSizeHelper.SafeArea.TopMargin * 0.5f));
			}

			((RectTransform) transform).sizeDelta = size;
		}

		private void OnDestroy()
		{
			ScreenSizeHelper.SetResizeDelegate(OnResize, false);
		}
	}
}
