/*
 * Keeps a UI Slider and a float observable in step both ways. Changes to the observable move the
 * slider. A user drag can write back to the observable and fires an action that receives the new
 * value. A flag set around programmatic updates stops them from echoing back as user changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Framework.Mvvm;

namespace Framework.Touch
{
    [RequireComponent(typeof(Slider))]
    [DisallowMultipleComponent]
    public class SliderBinder : MonoBehaviour
    {
        [Observes(typeof(float))] [SerializeField] private Observer _value;
        [ Tooltip("True if you want to write back to the Observable.")] [SerializeField] private bool _writeBackToObservable = true;
        [ SerializeField] [Observes(typeof(Action), typeof(Action<float>))] [ Tooltip("Triggered when user changes slider.")] private Observer _onChangeAction;

        private Slider _slider;
        private bool _disableOnSliderValueChanged;

        private void Start()
        {
            _slider = GetComponent<Slider>();
            // With no slider or no bound value nothing is wired, and the slider then behaves as
            // unbound.
            if (_slider == null || _value == null) return;

            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            _value.AddListener<float>(OnChange);
        }

        private void OnChange(float v)
        {
            // Setting slider.value raises onValueChanged synchronously. The flag makes
            // OnSliderValueChanged ignore that echo, so an observable update is neither written
            // back nor reported as a user change.
            _disableOnSliderValueChanged = true;
            _slider.value = v;
            _disableOnSliderValueChanged = false;
        }

        private void OnSliderValueChanged(float v)
        {
            if (_disableOnSliderValueChanged) return;

            if (_writeBackToObservable)
            {
                var observableObj = _value.Observable as Observable<float>;
                // Writes only when the value differs, so no redundant change is pushed.
                if (observableObj != null && observableObj.Value != v)
                {
                    observableObj.Value = v;
                }
            }

            // The new value is stored as the action's parameter before invoking, so Action<float>
            // targets receive it.
            if (_onChangeAction != null && _onChangeAction.IsSet())
            {
                ((IObservableAction)_onChangeAction.Observable).ParamValue = v;
                _onChangeAction.Invoke();
            }
        }

        private void OnDestroy()
        {
            if (_slider != null && _slider.onValueChanged != null)
            {
                _slider.onValueChanged.RemoveListener(OnSliderValueChanged);
            }

            _value.Dispose();
            _onChangeAction.Dispose();
        }
    }
}
