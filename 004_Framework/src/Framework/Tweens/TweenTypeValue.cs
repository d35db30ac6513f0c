using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Framework.Tweens
{
	[Serializable]
	public class TweenTypeValue
	{
		/// <summary>
		/// Maps a typeName to its handler. Dictionary.Add throws on a repeated key, so every
		/// registration key must be unique across all Init methods, and each Init may run only
		/// once.
		/// </summary>
		public static readonly Dictionary<string, ActionType> Types = new Dictionary<string, ActionType>();

		/// <summary>
		/// Forces TweenerTypeInitializer's static initialization to run before TweenTypeValue is
		/// first used.
		/// </summary>
		static TweenTypeValue()
		{
			RuntimeHelpers.RunClassConstructor(typeof(TweenerTypeInitializer).TypeHandle);
		}

		public string typeName;
		public double numberValue;
		public Color colorValue;
		public UnityEngine.Object objectValue;

		/// <summary>
		/// numberValue is stored as a double. This cast to float drops precision, which is why the
		/// Number tween reads GetDoubleNumberValue instead.
		/// </summary>
		public float GetNumberValue()
		{
			return (float) numberValue;
		}

		public double GetDoubleNumberValue()
		{
			return numberValue;
		}

		public Color GetColorValue()
		{
			return colorValue;
		}

		public object GetObjectValue()
		{
			return objectValue;
		}

		public class ActionType
		{
			/// <summary>
			/// Records which value field the handler reads: float for numberValue, Color for
			/// colorValue, and a Unity object type for objectValue.
			/// </summary>
			public Type type;
			public Action<TweenerManager, TweenTypeValue> action;

			public ActionType(Type type, Action<TweenerManager, TweenTypeValue> action)
			{
				this.type = type;
				this.action = action;
			}
		}
	}
}
