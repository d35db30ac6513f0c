/*
 * Drives a TouchManager's hold event and publishes its progress as a 0–1 percent observable, plus
 * a trigger when the hold fires. It also offers an action that can repeat while the press
 * continues. The hold time is pushed into the manager, so the manager's one-shot hold and this
 * percent complete together.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    [RequireComponent(typeof(TouchManager))]
    public class TouchManagerHoldBinder : ObservableBehaviour
    {
        [SerializeField] private float _holdTime = 0.6f;
        /// <summary>
        /// -1 turns repeating off; otherwise the action repeats while the hold stays full.
        /// </summary>
        [SerializeField] private int _repeatAfterFrames = -1;
        /// <summary>
        /// When true, firing the hold ends the press, so progress resets and repeats never run.
        /// </summary>
        [SerializeField] private bool _invalidateTouch = true;
        [SerializeField] private ActionObserver _actionObserver;

        private Observable<float> _holdPercent;
        private ObservableTrigger _holdTrigger;
        private TouchManager _touchManager;
        private int _repeatAfterFramesPassed = 0;

        protected TouchManagerHoldBinder()
        {
            AddObservable("_holdPercent", ref _holdPercent);
            AddObservable("_holdTrigger", ref _holdTrigger);
        }

        private void Start()
        {
            _touchManager = GetComponent<TouchManager>();
            _touchManager.triggerHoldEventAfterSeconds = _holdTime;
            _touchManager.SetTouchHoldDelegate(OnTouchHold);
        }

        protected virtual void OnTouchHold()
        {
            if (enabled)
            {
                _repeatAfterFramesPassed = 0;

                _holdTrigger.Invoke();

                _actionObserver.Invoke();

                if (_invalidateTouch)
                {
                    _touchManager.InvalidateTouch();
                }
            }
        }

        private void Update()
        {
            // Progress advances only while pressed and within 16 units of travel, the same
            // distance past which the manager cancels the hold.
            if (_touchManager && _touchManager.State == TouchManager.States.Down && _touchManager.travelVector.magnitude < 16f)
            {
                _holdPercent.Value = Mathf.Clamp(_touchManager.timeHolding / _holdTime, 0.0f, 1.0f);

                // The counter must exceed _repeatAfterFrames, so with 2 the action repeats every
                // third frame once running; the hold delegate resets the counter to 0.
                if (_holdPercent.Value >= 0.999f && _repeatAfterFrames >= 0)
                {
                    if (_repeatAfterFramesPassed > _repeatAfterFrames)
                    {
                        _repeatAfterFramesPassed = 0;
                        _actionObserver.Invoke();
                    }
                }
                _repeatAfterFramesPassed++;
            }
            else
            {
                // Resets only when above zero, so the value is not rewritten on every idle frame.
                if (_holdPercent.Value > 0.001f)
                {
                    _holdPercent.Value = 0.0f;
                }
            }
        }
    }
}
