/*
 * Exposes a bindable bool holding the result of evaluating the serialized expression through
 * StateRulerService. It exposes a bindable action that re-runs the evaluation. When enabled with
 * _evaluateOnEnable set, it evaluates once after a delay.
 */
using System.Collections;
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Events
{
    public class StateRulerBehaviour : ObservableBehaviour
    {
        private static WaitForEndOfFrame END_OF_FRAME = new WaitForEndOfFrame();

        [SerializeField] private bool _evaluateOnEnable;
        [SerializeField] private float _delayOnEnable;
        [TextArea(3,10)]
        [SerializeField] private string _evaluation;

        private Observable<bool> _result;
        
        private ObservableAction _evaluate;

        public StateRulerBehaviour()
        {
            // The result starts false until Evaluate runs.
            AddObservable("_result", ref _result, false);
			// Binding to "_evaluate" lets other observers trigger a fresh evaluation at any time.
			AddObservable("_evaluate", ref _evaluate).Value = Evaluate;
        }

        private void OnEnable()
        {
            if (_evaluateOnEnable)
            {
                StartCoroutine(OnEnableDelayed());
            }
        }
        

        private IEnumerator OnEnableDelayed()
        {
            // Waits one frame, then to that frame's end, then _delayOnEnable seconds, so
            // evaluation happens after other objects have run their startup for at least a frame.
            yield return null;
            yield return END_OF_FRAME;
            yield return new WaitForSeconds(_delayOnEnable);
            Evaluate();
        }

        private void Evaluate()
        {
            _result.Value = Locator.Get<StateRulerService>().Evaluate(_evaluation);
        }
    }
}
