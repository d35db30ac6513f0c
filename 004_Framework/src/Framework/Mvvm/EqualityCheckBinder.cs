/*
 * Publishes whether observer A equals observer B, or, when _isEqualToNull is on, whether A is
 * null. Listeners for Boolean, Int32, Enum and Object changes on either observer all ignore the
 * value passed in and recompute from both observers' current values.
 */
using Framework.Attributes;
using Framework.Extensions;
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class EqualityCheckBinder : ObservableBehaviour
	{
		[SerializeField, Observes(typeof(System.Object))]
		protected Observer _observingA;

		[SerializeField]
		private Boolean _isEqualToNull;

		[SerializeField, Observes(typeof(System.Object)), ConditionalField(nameof(_isEqualToNull), true)]
		protected Observer _observingB;


		#region Observables

		private Observable<Boolean> _equal;

		#endregion



		protected EqualityCheckBinder()
		{
			this.AddObservable(nameof(_equal), ref _equal);
		}


		protected virtual void Start()
		{
			if (_observingA != null && _observingA.IsSet())
			{
				_observingA.AddListener<Boolean>(Listener);
				_observingA.AddListener<Int32>(Listener);
				_observingA.AddListener<Enum>(Listener);
				_observingA.AddListener<System.Object>(Listener);
			}

			if (_observingB != null && _observingB.IsSet())
			{
				_observingB.AddListener<Boolean>(Listener);
				_observingB.AddListener<Int32>(Listener);
				_observingB.AddListener<Enum>(Listener);
				_observingB.AddListener<System.Object>(Listener);
			}
		}


		/// <summary>
		/// The Boolean and Int32 overloads exist so that typed notifications reach the same
		/// recompute.
		/// </summary>
		private void Listener(Boolean b)
		{
			Listener((System.Object)null);
		}

		private void Listener(Int32 i)
		{
			Listener((System.Object)null);
		}

		/// <summary>
		/// Compares with A's Equals on the boxed values, so a null A is never equal, 3 and 3 are
		/// equal, but Int32 3 and Single 3f are not, because Int32.Equals requires the same type.
		/// </summary>
		private void Listener(System.Object obj = null)
		{
			if (_isEqualToNull)
			{
				_equal.Value = _observingA.GetValue<System.Object>() == null;
			}
			else
			{
				System.Object valueA = _observingA.GetValue<System.Object>();

				_equal.Value = valueA != null && valueA.Equals(_observingB.GetValue<System.Object>());
			}
		}


		private void OnDestroy()
		{
			_observingA.SafeDispose();
			_observingB.SafeDispose();
		}
	}
}
