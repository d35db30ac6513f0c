using System;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Tweens
{
	public static partial class TweenerExtensionRectTransform
	{
		/// <summary>
		/// The explicit cast throws InvalidCastException when the tweener's Transform is not a
		/// RectTransform. The same applies to every method in this file.
		/// </summary>
		public static TweenerManager RectTransformMoveToX(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			// The method group binds this rectTransform instance as the setter target, so the
			// action keeps writing to it even if the tweener is reused.
			return TweenFloat(tweener, Move_AnchoredX, rectTransform.GetAnchoredX(), end, rectTransform.SetAnchoredX);
		}

		public static TweenerManager RectTransformMoveToY(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, Move_AnchoredY, rectTransform.GetAnchoredY(), end, rectTransform.SetAnchoredY);
		}

		public static TweenerManager RectTransformMoveLeftEdge(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Edge_Left, rectTransform.GetRectLeft(), end, rectTransform.SetRectLeft);
		}

		public static TweenerManager RectTransformMoveRightEdge(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Edge_Right, rectTransform.GetRectRight(), end, rectTransform.SetRectRight);
		}

		public static TweenerManager RectTransformMoveTopEdge(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Edge_Top, rectTransform.GetRectTop(), end, rectTransform.SetRectTop);
		}

		public static TweenerManager RectTransformMoveBottomEdge(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Edge_Bottom, rectTransform.GetRectBottom(), end, rectTransform.SetRectBottom);
		}

		public static TweenerManager RectTransformSizeWidth(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Size_Width, rectTransform.GetSizeWidth(), end, rectTransform.SetSizeWidth);
		}

		public static TweenerManager RectTransformSizeHeight(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Size_Height, rectTransform.GetSizeHeight(), end, rectTransform.SetSizeHeight);
		}

		public static TweenerManager RectTransformAnchorMaxX(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Anchor_X_Max, rectTransform.GetAnchorMaxX(), end, rectTransform.SetAnchorMaxX);
		}

		public static TweenerManager RectTransformAnchorMinX(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Anchor_X_Min, rectTransform.GetAnchorMinX(), end, rectTransform.SetAnchorMinX);
		}

		public static TweenerManager RectTransformAnchorMaxY(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Anchor_Y_Max, rectTransform.GetAnchorMaxY(), end, rectTransform.SetAnchorMaxY);
		}

		public static TweenerManager RectTransformAnchorMinY(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Anchor_Y_Min, rectTransform.GetAnchorMinY(), end, rectTransform.SetAnchorMinY);
		}

		public static TweenerManager RectTransformPivotX(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Pivot_X, rectTransform.GetPivotX(), end, rectTransform.SetPivotX);
		}

		public static TweenerManager RectTransformPivotY(this TweenerManager tweener, float end)
		{
			var rectTransform = (RectTransform)tweener.Transform;
			return TweenFloat(tweener, RectTransform_Pivot_Y, rectTransform.GetPivotY(), end, rectTransform.SetPivotY);
		}

		/// <summary>
		/// The key hash gives one action per property per tweener. Begin is sampled now, and the
		/// setter is attached only on first use; later calls re-seed begin and diff in place. With
		/// begin 10 and diff 40, a Percentage of 0.25 writes 20.
		/// </summary>
		private static TweenerManager TweenFloat(TweenerManager tweener, string name, float begin, float end, Action<float> setter)
		{
			TweenerManager.TweenerAction ta = tweener.GetTweenerActionFloat(name.GetHashCode(), begin, end);
			if (ta.action == null)
			{
				SetTweenerActionFloat(tweener, ta, setter);
			}

			return tweener;
		}
	}
}
