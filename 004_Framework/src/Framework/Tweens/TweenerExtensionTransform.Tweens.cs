using System;
using Framework.Extensions;

namespace Framework.Tweens
{
	public static partial class TweenerExtensionTransform
	{
		/// <summary>
		/// Local and world axes use different keys, so MoveToX and MoveToWorldX become two separate
		/// actions rather than one retargeted action.
		/// </summary>
		public static TweenerManager MoveToX(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_X, tweener.Transform.GetX(), end, tweener.Transform.SetX);
		}

		public static TweenerManager MoveToY(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_Y, tweener.Transform.GetY(), end, tweener.Transform.SetY);
		}

		public static TweenerManager MoveToZ(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_Z, tweener.Transform.GetZ(), end, tweener.Transform.SetZ);
		}

		public static TweenerManager MoveToWorldX(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_World_X, tweener.Transform.GetWorldX(), end, tweener.Transform.SetWorldX);
		}

		public static TweenerManager MoveToWorldY(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_World_Y, tweener.Transform.GetWorldY(), end, tweener.Transform.SetWorldY);
		}

		public static TweenerManager MoveToWorldZ(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Move_World_Z, tweener.Transform.GetWorldZ(), end, tweener.Transform.SetWorldZ);
		}

		public static TweenerManager RotateToX(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Rotate_X, tweener.Transform.GetRotationX(), end, tweener.Transform.SetRotationX);
		}

		public static TweenerManager RotateToY(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Rotate_Y, tweener.Transform.GetRotationY(), end, tweener.Transform.SetRotationY);
		}

		public static TweenerManager RotateToZ(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Rotate_Z, tweener.Transform.GetRotationZ(), end, tweener.Transform.SetRotationZ);
		}

		public static TweenerManager RotateToWorldZ(this TweenerManager tweener, float end)
		{
			// The start angle comes from eulerAngles.z, and world rotation is offered for Z only.
			return TweenFloat(tweener, Rotate_World_Z, tweener.Transform.eulerAngles.z, end, tweener.Transform.SetRotationWorldZ);
		}

		public static TweenerManager ScaleToX(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Scale_X, tweener.Transform.GetScaleX(), end, tweener.Transform.SetScaleX);
		}

		public static TweenerManager ScaleToY(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Scale_Y, tweener.Transform.GetScaleY(), end, tweener.Transform.SetScaleY);
		}

		public static TweenerManager ScaleToZ(this TweenerManager tweener, float end)
		{
			return TweenFloat(tweener, Scale_Z, tweener.Transform.GetScaleZ(), end, tweener.Transform.SetScaleZ);
		}

		/// <summary>
		/// The setter receives a bool that SetTweenerActionFloatBool always passes as false.
		/// </summary>
		private static TweenerManager TweenFloat(TweenerManager tweener, string name, float begin, float end, Action<float, bool> setter)
		{
			TweenerManager.TweenerAction ta = tweener.GetTweenerActionFloat(name.GetHashCode(), begin, end);
			// A reused action keeps its first setter, and GetTweenerActionFloat only refreshes
			// begin and diff.
			if (ta.action == null)
			{
				SetTweenerActionFloatBool(tweener, ta, setter);
			}

			return tweener;
		}
	}
}
