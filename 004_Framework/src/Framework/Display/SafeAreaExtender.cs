/*
 * Pushes the chosen edges of its RectTransform outward past the safe area by the current margins,
 * reapplying them whenever ScreenSizeHelper reports a resize.
 */
using UnityEngine;
using Framework.Extensions;

namespace Framework.Display
{
	[RequireComponent(typeof(RectTransform))]
	public class SafeAreaExtender : MonoBehaviour
	{
		[SerializeField] private bool _extendTop;
		[SerializeField] private bool _extendBottom;
		[SerializeField] private bool _extendLeft;
		[SerializeField] private bool _extendRight;

		private RectTransform _rectTransform;

		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
			// Registration only fires on later size changes, so the current margins are applied
			// directly too; before ScreenSizeHelper has computed anything, the margins are all
			// zero.
			ScreenSizeHelper.SetResizeDelegate(OnResize, true);
			OnResize();
		}

		private void OnResize()
		{
			if (_extendTop)
				_rectTransform.SetRectTop(-ScreenSizeHelper.SafeArea.TopMargin);
			
			if (_extendBottom)
				_rectTransform.SetRectBottom(-ScreenSizeHelper.SafeArea.BottomMargin);
			
			if (_extendLeft)
				_rectTransform.SetRectLeft(-ScreenSizeHelper.SafeArea.LeftMargin);
			
			if (_extendRight)
				_rectTransform.SetRectRight(-ScreenSizeHelper.SafeArea.RightMargin);
		}

		/// <summary>
		/// Unsubscribes so the static event no longer calls into this destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			ScreenSizeHelper.SetResizeDelegate(OnResize, false);
		}
	}
}
