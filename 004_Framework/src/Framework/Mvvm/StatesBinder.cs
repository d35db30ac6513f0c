/*
 * Turns observed int, bool and enum values into a choice of one case from _casesProperties, then
 * passes that case to OnProperties. Evaluator j of a case always reads observer j. Cases are tried
 * in array order and the first match wins. Case 0 is reserved for OnEnable unless the option is
 * Observer, and the last case is the fallback when _hasDefault is set.
 */
using System;
using System.Collections.Generic;
using Framework.Common.Mvvm;
using Framework.Extensions;
using UnityEngine;
using Object = System.Object;

namespace Framework.Mvvm
{
    public abstract class StatesBinder<T> : StatesBinderBase where T : StatesBinderBase.PropertiesBase
    {
        [HideInInspector, SerializeField]
        protected T[] _casesProperties;

        protected abstract void OnProperties(T properties);

        public override Type GetPropertiesType()
        {
            return typeof(T);
        }

        /// <summary>
        /// Every payload type leads to the same Evaluate call, so one observer of any supported
        /// type can trigger a new choice.
        /// </summary>
        protected virtual void Start()
        {
            if(_observers != null)
            {
                for (var i = 0; i < _observers.Length; i++)
                {
                    _observers[i].AddListener<int>(Listener);
                    _observers[i].AddListener<bool>(Listener);
                    _observers[i].AddListener<Enum>(Listener);
                }
            }
        }

        void Listener(bool state)
        {
            Evaluate();
        }
        
        void Listener(Enum e)
        {
            Evaluate();
        }
        
        void Listener(int state)
        {
            Evaluate();
        }

        protected virtual void OnEnable()
        {
            // With the OnEnable or Both option, case 0 is applied on enable, and Evaluate then
            // skips it.
            if (_enableOption != EnableOptions.Observer)
            {
                OnProperties(_casesProperties[0]);
            }
        }
        
        protected void Evaluate()
        {
            for (var i = 0; i < _observers.Length; i++)
            {
                // No case is chosen until every non-trigger observer has a value.
                if (!(_observers[i].Observable is ObservableTrigger) && !_observers[i].ListenerIsSet())
                    return;
            }
            
            var startIndex = 0;
            if (_enableOption != EnableOptions.Observer)
            {
                startIndex = 1;
            }
            
            for (var i = startIndex; i < _casesProperties.Length; i++)
            {
                var properties = _casesProperties[i];
                
                // Evaluator counts
                for (int j = 0; j < properties.Evaluators.Length; j++)
                {
                    var evaluator = properties.Evaluators[j];
                    if (evaluator.Comparer != Comparer.Ignore)
                    {
                        var isNotEqual = evaluator.Comparer == Comparer.NotEqual;
                        
                        evaluator.CurrentState = isNotEqual;
                        for (var k = 0; k < evaluator.States.Length; k++)
                        {
                            // A bool counts as 1 or 0. Any other type, including an enum, is read
                            // as an int.
                            var intState = _observers[j].GetValueType() == typeof(bool)
                                ? (_observers[j].GetValue<bool>() ? 1 : 0)
                                : _observers[j].GetValue<int>();
                            if (CompareStates(evaluator.Comparer, intState, evaluator.States[k]) != isNotEqual)
                            {
                                evaluator.CurrentState = !isNotEqual;
                                break;
                            }
                        }
                    }
                }

                // AND starts true and fails on the first false evaluator. OR starts false and
                // succeeds on the first true one. If all evaluators are Ignore, AND matches and OR
                // does not.
                var isTruePath = properties.Logic == Logic.AND;
                
                // Evaluator path
                for (var j = 0; j < properties.Evaluators.Length; j++)
                {
                    var evaluator = properties.Evaluators[j];
                    if (evaluator.Comparer != Comparer.Ignore)
                    {
                        if (properties.Logic == Logic.AND)
                        {
                            if (evaluator.CurrentState) continue;
                            isTruePath = false;
                            break;
                        }

                        if (properties.Logic == Logic.OR && evaluator.CurrentState)
                        {
                            isTruePath = true;
                            break;
                        }
                    }
                }
                
                if (isTruePath)
                {
                    OnProperties(properties);
                    return;
                }
            }

            // When no case matches, the last case is used if _hasDefault is set. Otherwise
            // OnPropertiesNull runs.
            if (_hasDefault)
            {
                OnProperties(_casesProperties[_casesProperties.Length - 1]);
            }
            else
            {
                OnPropertiesNull();
            }
        }

        bool CompareStates(Comparer comparer, int observableState, int observerState)
        {
            switch (comparer)
            {
                case Comparer.Equal:
                    return observableState == observerState;
                case Comparer.NotEqual:
                    return observableState != observerState;
                case Comparer.Higher:
                    return observableState > observerState;
                case Comparer.HigherOrEqual:
                    return observableState >= observerState;
                case Comparer.Lower:
                    return observableState < observerState;
                case Comparer.LowerOrEqual:
                    return observableState <= observerState;
            }
            // Ignore, or any comparer not handled above, compares as false.
            return false;
        }

        /// <summary>
        /// Subclasses can override this to react when no case applies and there is no default.
        /// </summary>
        protected virtual void OnPropertiesNull()
        {
            
        }
        
        protected virtual void OnDestroy()
        {
            if(_observers != null)
            {
                for (var i = 0; i < _observers.Length; i++)
                {
                    _observers[i].SafeDispose();
                }
            }
        }
    }
}
