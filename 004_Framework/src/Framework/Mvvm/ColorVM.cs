/*
 * View model for a Color that publishes the model as a UInt32 through DisplayUtils.ColorToUInt on
 * each model change. In Awake it seeds the model from the inspector colour when _serializedValue
 * is on.
 */
using Framework.Attributes;
using Framework.Display;
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class ColorVM : ViewModel<Color>
	{
		#region Observables

		[SerializeField]
		private Boolean _serializedValue;

		[SerializeField, ConditionalField(nameof(_serializedValue), false)]
		private Color _value;

		private Observable<UInt32> _uintColor;

		#endregion



		public ColorVM()
		{
			this.AddObservable(nameof(_uintColor), ref _uintColor);
		}


		private void Awake()
		{
			if (_serializedValue)
			{
				Model = _value;
			}
		}


		protected override void OnModelChange()
		{
			_uintColor.Value = DisplayUtils.ColorToUInt(M);
		}
	}
}
