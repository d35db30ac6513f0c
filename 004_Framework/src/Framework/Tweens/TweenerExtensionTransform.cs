/*
 * Registers the Transform tween types in the shared TweenTypeValue.Types table and supplies the
 * fluent helpers those entries call. Each vector helper splits its target into separate per-axis
 * calls on the TweenerManager, and the 2D variants simply leave Z alone. The Transform-based
 * helpers read a destination's local or world values once, when they are called, and pass them to
 * those per-axis helpers, so later movement of the destination does not change the target. Every
 * helper returns the same tweener so calls can be chained.
 */
using System;
using UnityEngine;

namespace Framework.Tweens
{
	public static partial class TweenerExtensionTransform
	{
		/// <summary>
		/// These strings are what TweenTypeValue data carries. Renaming one breaks lookups for
		/// values that still hold the old string, and SetTweenType reports that only with a
		/// warning.
		/// </summary>
		private const string Move_X = "Move/X";
		private const string Move_Y = "Move/Y";
		private const string Move_Z = "Move/Z";

		private const string Move_World_X = "Move/World/X";
		private const string Move_World_Y = "Move/World/Y";
		private const string Move_World_Z = "Move/World/Z";
		
		private const string Rotate_X = "Rotate/X";
		private const string Rotate_Y = "Rotate/Y";
		private const string Rotate_Z = "Rotate/Z";
		private const string Rotate_World_Z = "Rotate/World/Z";

		private const string Scale_All = "Scale/All";
		private const string Scale_2D = "Scale/2D";
		private const string Scale_X = "Scale/X";
		private const string Scale_Y = "Scale/Y";
		private const string Scale_Z = "Scale/Z";

		private const string Transform_Local_All = "Transform/Local/All";
		private const string Transform_Local_Rotate = "Transform/Local/Rotate";
		private const string Transform_Local_Move = "Transform/Local/Move";
		
		private const string Transform_World_All = "Transform/World/All";
		private const string Transform_World_Move = "Transform/World/Move";

		private const string Transform_Reparent = "Transform/Reparent";

		
		/// <summary>
		/// Register here new types for a specific value
		/// Register new values on TweenTypeValue
		/// </summary>
		internal static object Init()
		{
			// Each lambda receives the TweenerManager running SetTweenType and the TweenTypeValue
			// being applied, converts the value with GetNumberValue and forwards it.
			TweenTypeValue.Types.Add(Move_X,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToX(ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(Move_Y,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToY(ttv.GetNumberValue()))); 	
			TweenTypeValue.Types.Add(Move_Z,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToZ(ttv.GetNumberValue())));

			TweenTypeValue.Types.Add(Move_World_X,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToWorldX(ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(Move_World_Y,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToWorldY(ttv.GetNumberValue()))); 	
			TweenTypeValue.Types.Add(Move_World_Z,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.MoveToWorldZ(ttv.GetNumberValue())));

			TweenTypeValue.Types.Add(Rotate_X,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.RotateToX(ttv.GetNumberValue())));
			TweenTypeValue.Types.Add(Rotate_Y,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.RotateToY(ttv.GetNumberValue()))); 	
			TweenTypeValue.Types.Add(Rotate_Z,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.RotateToZ(ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(Rotate_World_Z,       new TweenTypeValue.ActionType(typeof(float), (t, ttv) => t.RotateToWorldZ(ttv.GetNumberValue()))); 

			TweenTypeValue.Types.Add(Scale_All,    new TweenTypeValue.ActionType(typeof(float),   (t, ttv) => t.ScaleTo(ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(Scale_2D,     new TweenTypeValue.ActionType(typeof(float),   (t, ttv) => t.ScaleTo2D(ttv.GetNumberValue()))); 	
			TweenTypeValue.Types.Add(Scale_X,      new TweenTypeValue.ActionType(typeof(float),   (t, ttv) => t.ScaleToX(ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(Scale_Y,      new TweenTypeValue.ActionType(typeof(float),   (t, ttv) => t.ScaleToY(ttv.GetNumberValue()))); 
			TweenTypeValue.Types.Add(Scale_Z,      new TweenTypeValue.ActionType(typeof(float),   (t, ttv) => t.ScaleToZ(ttv.GetNumberValue()))); 
			
			// Object entries cast the stored value to Transform, which throws InvalidCastException
			// when it holds some other type.
			TweenTypeValue.Types.Add(Transform_Local_All,   new TweenTypeValue.ActionType(typeof(Transform), (t, ttv) => t.TransformToLocal((Transform)ttv.GetObjectValue()))); 
			TweenTypeValue.Types.Add(Transform_Local_Rotate, new TweenTypeValue.ActionType(typeof(Transform), (t, ttv) => t.TransformRotateToLocal((Transform)ttv.GetObjectValue()))); 
			TweenTypeValue.Types.Add(Transform_Local_Move, new TweenTypeValue.ActionType(typeof(Transform), (t, ttv) => t.TransformMoveToLocal((Transform)ttv.GetObjectValue()))); 

			TweenTypeValue.Types.Add(Transform_World_All, new TweenTypeValue.ActionType(typeof(Transform),   (t, ttv) => t.TransformToWorld((Transform)ttv.GetObjectValue())));
			TweenTypeValue.Types.Add(Transform_World_Move, new TweenTypeValue.ActionType(typeof(Transform),   (t, ttv) => t.TransformMoveToWorld((Transform)ttv.GetObjectValue())));

			// Reparenting happens in one step when the type is set; it is not spread over the
			// tween duration.
			TweenTypeValue.Types.Add(Transform_Reparent,      new TweenTypeValue.ActionType(typeof(Transform),   (t, ttv) => t.TransformReparent((Transform)ttv.GetObjectValue()))); 
			
			return null;
		}

		/// <summary>
		/// Three independent axis calls. MoveTo2D below sends only X and Y and leaves Z untouched.
		/// </summary>
		public static TweenerManager MoveTo(this TweenerManager tweener, Vector3 end)
		{
			tweener.MoveToX(end.x);
			tweener.MoveToY(end.y);
			tweener.MoveToZ(end.z);
			return tweener;
		}

		public static TweenerManager MoveTo2D(this TweenerManager tweener, Vector2 end)
		{
			tweener.MoveToX(end.x);
			tweener.MoveToY(end.y);
			return tweener;
		}

		/// <summary>
		/// World-space counterpart of MoveTo, built from the MoveToWorld axis calls.
		/// </summary>
		public static TweenerManager MoveToWorld(this TweenerManager tweener, Vector3 end)
		{
			tweener.MoveToWorldX(end.x);
			tweener.MoveToWorldY(end.y);
			tweener.MoveToWorldZ(end.z);
			return tweener;
		}
		
		public static TweenerManager MoveToWorld2D(this TweenerManager tweener, Vector2 end)
		{
			tweener.MoveToWorldX(end.x);
			tweener.MoveToWorldY(end.y);
			return tweener;
		}

		/// <summary>
		/// Takes Euler angles per axis. Values read from Unity's eulerAngles or localEulerAngles
		/// come back in the 0 to 360 range, and that is what reaches RotateToX and the others.
		/// </summary>
		public static TweenerManager RotateTo(this TweenerManager tweener, Vector3 end)
		{
			tweener.RotateToX(end.x);
			tweener.RotateToY(end.y);
			tweener.RotateToZ(end.z);
			return tweener;
		}

		public static TweenerManager ScaleTo(this TweenerManager tweener, Vector3 end)
		{
			tweener.ScaleToX(end.x);
			tweener.ScaleToY(end.y);
			tweener.ScaleToZ(end.z);
			return tweener;
		}

		/// <summary>
		/// Uniform scale: one value goes to all three axes, so ScaleTo(2) matches ScaleTo(new
		/// Vector3(2, 2, 2)). ScaleTo2D below leaves Z unchanged.
		/// </summary>
		public static TweenerManager ScaleTo(this TweenerManager tweener, float end)
		{
			tweener.ScaleToX(end);
			tweener.ScaleToY(end);
			tweener.ScaleToZ(end);
			return tweener;
		}
		
		public static TweenerManager ScaleTo2D(this TweenerManager tweener, float end)
		{
			tweener.ScaleToX(end);
			tweener.ScaleToY(end);
			return tweener;
		}

		/// <summary>
		/// Reads the destination's local position, Euler angles and scale at call time and tweens
		/// toward them in the order move, rotate, scale.
		/// </summary>
		public static TweenerManager TransformToLocal(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.MoveTo(destinationTransform.localPosition);
			tweener.RotateTo(destinationTransform.localEulerAngles);
			tweener.ScaleTo(destinationTransform.localScale);
			return tweener;
		}

		public static TweenerManager TransformMoveToLocal(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.MoveTo(destinationTransform.localPosition);
			return tweener;
		}

		public static TweenerManager TransformRotateToLocal(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.RotateTo(destinationTransform.localEulerAngles);
			return tweener;
		}

		/// <summary>
		/// Only the world Z angle is tweened, and the destination's lossyScale is handed to ScaleTo
		/// unchanged.
		/// </summary>
		public static TweenerManager TransformToWorld(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.MoveToWorld(destinationTransform.position);
			tweener.RotateToWorldZ(destinationTransform.eulerAngles.z);
			tweener.ScaleTo(destinationTransform.lossyScale);
			return tweener;
		}
		
		public static TweenerManager TransformMoveToWorld(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.MoveToWorld(destinationTransform.position);
			return tweener;
		}

		/// <summary>
		/// With worldPositionStays true, the transform keeps its world position, rotation and scale
		/// while its local values are recomputed under the new parent. A null destination moves it
		/// to the scene root.
		/// </summary>
		public static TweenerManager TransformReparent(this TweenerManager tweener, Transform destinationTransform)
		{
			tweener.Transform.SetParent(destinationTransform, true);
			return tweener;
		}

		/// <summary>
		/// Like SetTweenerActionFloat in the RectTransform extensions, but always passes false as
		/// the setter's second argument. The value is recomputed from the current Percentage on
		/// every invocation.
		/// </summary>
		public static void SetTweenerActionFloatBool(TweenerManager tweener, TweenerManager.TweenerAction ta, Action<float, bool> setter)
		{
			ta.action = () => setter(ta.begin + ta.diff * tweener.Percentage, false);
		}
	}
}
