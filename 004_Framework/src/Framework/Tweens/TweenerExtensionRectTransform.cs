/*
 * Registers the RectTransform tween types under string keys in the shared TweenTypeValue.Types
 * table, so a TweenerManager can look a key up in SetTweenType and run the stored delegate against
 * itself. Numeric keys read the configured value with GetNumberValue and pass it to the matching
 * RectTransform method of this partial class. The world-move key instead reads an object and casts
 * it to RectTransform. The remaining helpers build per-frame float setters and composite moves
 * toward another RectTransform.
 */
using System;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Tweens
{
	/// <summary>
	/// Register string name and delegates relative for
	/// all tween types supported
	/// </summary>
	public static partial class TweenerExtensionRectTransform
	{
		/// <summary>
		/// Keys are matched by exact string and share one table with the Transform keys, so each
		/// one must stay distinct from every key registered elsewhere.
		/// </summary>
		private const string Move_AnchoredX = "Move/AnchoredX";
		private const string Move_AnchoredY = "Move/AnchoredY";
		
		private const string RectTransform_Edge_Left = "RectTransform/Edge/Left";
		private const string RectTransform_Edge_Right = "RectTransform/Edge/Right";
		private const string RectTransform_Edge_Top = "RectTransform/Edge/Top";
		private const string RectTransform_Edge_Bottom = "RectTransform/Edge/Bottom";
		
		private const string RectTransform_Size_Width = "RectTransform/Size/Width";
		private const string RectTransform_Size_Height = "RectTransform/Size/Height";
		
		private const string RectTransform_Anchor_X_Max = "RectTransform/Anchor/X/Max";
		private const string RectTransform_Anchor_X_Min = "RectTransform/Anchor/X/Min";
		
		private const string RectTransform_Anchor_Y_Max = "RectTransform/Anchor/Y/Max";
		private const string RectTransform_Anchor_Y_Min = "RectTransform/Anchor/Y/Min";
		
		private const string RectTransform_Pivot_X = "RectTransform/Pivot/X";
		private const string RectTransform_Pivot_Y = "RectTransform/Pivot/Y";
		
		private const string RectTransform_World_Move = "RectTransform/World/Move";

		/// <summary>
		/// Register here new types for a specific value
		/// Register new values on TweenTypeValue
		/// </summary>
		internal static object Init()
		{
			// Init has to run before any SetTweenType call that uses these keys; the typeof
			// argument records which kind of value each entry expects.
			TweenTypeValue.Types.Add(Move_AnchoredX, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveToX(t, ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(Move_AnchoredY, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveToY(t, ttv.GetNumberValue()))); 	
			
			TweenTypeValue.Types.Add(RectTransform_Edge_Left, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveLeftEdge(t, ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(RectTransform_Edge_Right, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveRightEdge(t, ttv.GetNumberValue()))); 	
			
			TweenTypeValue.Types.Add(RectTransform_Edge_Top, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveTopEdge(t, ttv.GetNumberValue()))); 	
			TweenTypeValue.Types.Add(RectTransform_Edge_Bottom, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformMoveBottomEdge(t, ttv.GetNumberValue()))); 
			
			TweenTypeValue.Types.Add(RectTransform_Size_Width, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformSizeWidth(t, ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(RectTransform_Size_Height, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformSizeHeight(t, ttv.GetNumberValue()))); 
			
			TweenTypeValue.Types.Add(RectTransform_Anchor_X_Max, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformAnchorMaxX(t, ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(RectTransform_Anchor_X_Min, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformAnchorMinX(t, ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(RectTransform_Anchor_Y_Max, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformAnchorMaxY(t, ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(RectTransform_Anchor_Y_Min, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformAnchorMinY(t, ttv.GetNumberValue()))); 
			
			TweenTypeValue.Types.Add(RectTransform_Pivot_X, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformPivotX(t, ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(RectTransform_Pivot_Y, new TweenTypeValue.ActionType(typeof(float), (t, ttv) => RectTransformPivotY(t, ttv.GetNumberValue()))); 
			// The cast throws InvalidCastException when the stored object is some other type.
			TweenTypeValue.Types.Add(RectTransform_World_Move, new TweenTypeValue.ActionType(typeof(RectTransform), (t, ttv) => RectTransformMoveToWorld(t, (RectTransform)ttv.GetObjectValue()))); 
			
			return null;
		}

		/// <summary>
		/// The closure reads tweener.Percentage each time it runs, not when it is built, and feeds
		/// begin + diff * Percentage to the setter. With begin 10 and diff 20, a percentage of 0.25
		/// sets 15 and a percentage of 1 sets 30.
		/// </summary>
		public static void SetTweenerActionFloat(TweenerManager tweener, TweenerManager.TweenerAction ta, Action<float> setter)
		{
			ta.action = () => setter(ta.begin + ta.diff * tweener.Percentage);
		}
		
		/// <summary>
		/// Moves toward the pivot-offset position and tweens only the world Z angle, so the
		/// destination's X and Y rotation are ignored. The destination's lossyScale is passed to
		/// ScaleTo as is.
		/// </summary>
		public static TweenerManager RectTransformToWorld(this TweenerManager tweener, RectTransform destinationTransform)
		{
			tweener.RectTransformMoveToWorld(destinationTransform);
			tweener.RotateToWorldZ(destinationTransform.eulerAngles.z);
			tweener.ScaleTo(destinationTransform.lossyScale);
			return tweener;
		}
		
		/// <summary>
		/// Differs from TransformMoveToWorld only in the target point: GetPositionWithPivotOffset
		/// is used instead of the raw position, and the three world axes are then set through
		/// MoveToWorld.
		/// </summary>
		public static TweenerManager RectTransformMoveToWorld(this TweenerManager tweener, RectTransform destinationTransform)
		{
			tweener.MoveToWorld(destinationTransform.GetPositionWithPivotOffset());
			return tweener;
		}
	}

	
}
