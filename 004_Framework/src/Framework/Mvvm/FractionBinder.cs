/*
 * Publishes numerator divided by denominator, read from two observers that may each hold Int32 or
 * Single, as a float, a rounded int and a change trigger. A change on either side recomputes from
 * both current values. The result is optionally clamped to _clampMinMax, which defaults to 0 to 1.
 */
using Framework.Attributes;
using Framework.Extensions;
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class FractionBinder : ObservableBehaviour
	{
		[SerializeField, Observes(typeof(Int32), typeof(Single))]
		protected Observer _numerator;

		[SerializeField, Observes(typeof(Int32), typeof(Single))]
		protected Observer _denominator;


		#region Observables

		private Observable<Single> _float;

		private Observable<Int32> _int;

		private ObservableTrigger _valueChanged;

		#endregion

		[SerializeField]
		private Boolean _clamp = true;
		[SerializeField, ConditionalField(nameof(_clamp), false)]
		private Vector2 _clampMinMax = new Vector2(0, 1);


		protected FractionBinder()
		{
			this.AddObservable(nameof(_float), ref _float);
			this.AddObservable(nameof(_int), ref _int);
			AddObservable(nameof(_valueChanged), ref _valueChanged);
		}


		private void Awake()
		{
			if (_numerator != null && _denominator != null)
			{
				_numerator.AddListener<Int32>(Evaluate);
				_numerator.AddListener<Single>(Evaluate);
				_denominator.AddListener<Int32>(Evaluate);
				_denominator.AddListener<Single>(Evaluate);
			}
		}


        private void Evaluate(Int32 i)
        {
            Evaluate(0f);
        }

        private void Evaluate(Single f)
        {
            Single numerator;
            if (_numerator.GetValueType() == typeof(Int32))
            {
                numerator = _numerator.GetValue<Int32>();
            }
            else
            {
                numerator = _numerator.GetValue<Single>();
            }

            Single denominator;
            if (_denominator.GetValueType() == typeof(Int32))
            {
                denominator = _denominator.GetValue<Int32>();
            }
            else
            {
                denominator = _denominator.GetValue<Single>();
            }

            // A zero denominator gives plus or minus infinity, which clamping turns into a bound,
            // and 0/0 gives NaN, which fails the change test below, so nothing is published.
            Single evaluation = numerator / denominator;

            if (_clamp)
            {
                evaluation = Mathf.Clamp(evaluation, _clampMinMax.x, _clampMinMax.y);
            }

            // A result within 0.001 of the published float changes nothing, neither the int nor
            // the trigger.
            if (Mathf.Abs(_float.Value - evaluation) > 0.001f)
            {
                _float.Value = evaluation;
                // RoundToInt rounds halves to even: 3/4 gives 0.75 and 1, 1/2 gives 0.5 and 0, and
                // 5/4 is clamped to 1, giving 1 and 1.
                _int.Value = Mathf.RoundToInt(evaluation);
                _valueChanged.Invoke();
            }
        }


        private void OnDestroy()
		{
			_numerator.SafeDispose();
			_denominator.SafeDispose();
		}
	}
}
