/*
 * Every frame, stores whether the two assigned rects overlap in an observable bool registered in
 * the constructor under the name _overlap.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Display
{
	public class RectTransformsOverlapCheck : ObservableBehaviour
	{
		[SerializeField] private RectTransform _rectTransform1;
		[SerializeField] private RectTransform _rectTransform2;

		private Observable<bool> _overlap;
		
		public RectTransformsOverlapCheck()
		{
			AddObservable(nameof(_overlap), ref _overlap, false);
		}

		private void Update()
		{
			_overlap.Value = _rectTransform1.Overlaps(_rectTransform2);
		}
	}
}
