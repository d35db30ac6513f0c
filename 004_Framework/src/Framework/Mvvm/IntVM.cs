/*
 * View model holding an Int32; Awake seeds the model from the inspector value when
 * _serializedValue is on.
 */
using Framework.Attributes;
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class IntVM : ViewModel<Int32>
	{
		[SerializeField]
		private Boolean _serializedValue;

		[SerializeField, ConditionalField(nameof(_serializedValue), false)]
		private Int32 _value;


		private void Awake()
		{
			if (_serializedValue)
			{
				Model = _value;
			}
		}
		

		protected override void OnModelChange()
		{
		}
	}
}
