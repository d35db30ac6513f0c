/*
 * Tweens one Transform. Tween sets the duration and delay and marks the tween running, and
 * tween-type helpers register per-property TweenerActions through GetTweenerAction. Each Update
 * call advances time by Time.smoothDeltaTime times SpeedMultiplier and turns it into Percentage
 * through TweenEquation, or through the AnimationCurve when the equation is Custom. The update
 * delegates run first, then every enabled action. At the end, OnComplete fires the complete
 * delegates and EndUpdate gives subclasses a hook; StopTween ends early and clears actions and
 * delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Mvvm;
using Framework.Ticker;
using UnityEngine;

namespace Framework.Tweens
{
	public class TweenerManager: IUpdate
	{
		/// <summary>
		/// One tweened property. nameHashCode is the key GetTweenerAction searches by, and enabled
		/// lets StopTween switch an entry off without removing it.
		/// </summary>
		public class TweenerAction
		{
			public float begin;
			public float diff;
			
			public Color beginColor;
			public Color diffColor;
			
			public int nameHashCode;
			public Action action;
			public bool enabled;
		}
		
    	public static TweenerTypeInitializer _tweenerTypeInitializer = new TweenerTypeInitializer();

		private float _durationInSeconds;
		private float _delayInSeconds;

		private Actions _onUpdateDelegate;
		private Actions _onCompleteDelegate;

		private List<TweenerAction> _tweenerActions;
		
		public float TimeElapsed { get; private set; }

		private AnimationCurve _animationCurve;
		public AnimationCurve AnimationCurve
		{
			get => _animationCurve;
			set => _animationCurve = value;
		}

		public bool IsTweening { get; private set; }

		private float _percentage;
		public float Percentage
		{
			get => _percentage;
			private set
			{
				// The curve replaces the equation result only for the Custom equation. Curve
				// values outside 0 to 1 push the tween past begin or end.
				if (AnimationCurve != null && _tweenEquation == TweenEquation.EquationEnum.Custom)
                {
                    _percentage = AnimationCurve.Evaluate(value);
                }
				else
				{
					_percentage = value;
				}
			}
		}

		public float SpeedMultiplier { get; set; } = 1;

		private TweenEquation.EquationEnum _tweenEquation = TweenEquation.EquationEnum.CubicEaseOut;

		protected Transform _transform = null;
		public Transform Transform
		{
			get => _transform;
			set
			{
				if (_transform != value)
				{
					// Changing the target discards the whole action list; assigning the same
					// transform keeps it.
					_tweenerActions = null;
					_transform = value;
				}
			}
		}

		public TweenerManager()
		{
		}

		public TweenerManager(Transform transform)
		{
			_transform = transform;
		}

		/// <summary>
		/// Resets time and percentage but leaves registered actions and delegates in place, so
		/// tween types can be set before or after this call.
		/// </summary>
		public TweenerManager Tween(float durationInSeconds, float delayInSeconds = 0)
		{
			TimeElapsed = 0;
			_durationInSeconds = durationInSeconds;
			_delayInSeconds = delayInSeconds;
			Percentage = 0;

			IsTweening = true;
			
			return this;
		}

		
		public void StopTween(bool callOnComplete = true)
		{
			if (IsTweening)
			{
				IsTweening = false;
				// Pushes time past the end so later reads look finished. Complete delegates run
				// before the clears below, and actions and delegates are cleared even when no
				// tween was running.
				TimeElapsed = _durationInSeconds + 1;
				if (callOnComplete)
				{
					OnComplete();
				}
			}

			ClearTweenerActions();

			_onUpdateDelegate.Clear();
			_onCompleteDelegate.Clear();
		}

		protected virtual void OnComplete()
		{
			_onCompleteDelegate.Invoke();
		}

		private void ClearTweenerActions()
		{
			if (_tweenerActions != null)
			{
				for (var i = 0; i < _tweenerActions.Count; i++)
				{
					_tweenerActions[i].enabled = false;
				}
			}
		}
		
		public void FastForward()
		{
			// Each pass forces the finishing branch of Update. If a complete delegate starts a new
			// tween, the loop fast-forwards that one too.
			while (IsTweening)
			{
				_delayInSeconds = 0;
				TimeElapsed = _durationInSeconds + 1;
				Update();
			}
		}

		public TweenerManager SetEquation(TweenEquation.EquationEnum equation)
		{
			_tweenEquation = equation;
			return this;
		}

		public TweenerManager SetUpdateDelegate(Action method, bool add = true)
		{
			// Removing first keeps a delegate from being registered twice when it is set again.
			_onUpdateDelegate.Remove(method);
			if (add)
			{
				_onUpdateDelegate.Add(method);
			}
			return this;
		}

		public TweenerManager SetCompleteDelegate(Action method, bool add = true)
		{
			_onCompleteDelegate.Remove(method);
			if (add)
			{
				_onCompleteDelegate.Add(method);
			}
			return this;
		}

		public void SetTweenType(TweenTypeValue tweenTypeValue)
		{
			if (TweenTypeValue.Types.TryGetValue(tweenTypeValue.typeName, out var actionType))
			{
				actionType.action(this, tweenTypeValue);
			}
			else
			{
				// Unknown names are only logged, and the tween still runs without that property.
				Debug.LogWarning("TweenType Name Error: " + tweenTypeValue.typeName + " on " + Transform.parent?.name + "/" + Transform.name);
			}
		}

		public TweenerManager SetTweenTypes(List<TweenTypeValue> tweenTypeValues)
		{
			for (var i = 0; i < tweenTypeValues.Count; i++)
			{
				SetTweenType(tweenTypeValues[i]);
			}

			return this;
		}
		
		public IEnumerator UpdateEnumerator()
		{
			while (IsTweening)
			{
				Update();
				yield return null;
			}
		}

		public void Update()
		{
			if (IsTweening)
			{
				// Mid-tween frames with a smoothed delta of 0.25 s or more are skipped, so a hitch
				// does not make the tween jump. For example, a 0.3 s frame at 0.5 s of a 1 s tween
				// changes nothing. Zero-length and already-finished tweens always proceed.
				if ((TimeElapsed < _durationInSeconds && Time.smoothDeltaTime < 0.25f) || 
				    _durationInSeconds <= 0.0001f || 
				    TimeElapsed >= _durationInSeconds)
				{
					if (_delayInSeconds > 0)
					{
						// The frame that uses up the delay adds no time, and any overshoot below
						// zero is dropped rather than carried into TimeElapsed.
						_delayInSeconds -= Time.smoothDeltaTime * SpeedMultiplier;
					}
					else
					{
						TimeElapsed += Time.smoothDeltaTime * SpeedMultiplier;
						if (TimeElapsed >= _durationInSeconds)
						{
							// Clamped so the last frame lands exactly on Percentage 1: on a 1 s
							// tween, 0.9 s plus a 0.2 s frame stops at 1 s.
							TimeElapsed = _durationInSeconds;
							Percentage = 1;
						}
						else
						{
							Percentage = TweenEquation.EvaluateEquation(_tweenEquation, TimeElapsed, _durationInSeconds);
						}

						_onUpdateDelegate.Invoke();
						InvokeCurrentActions();
						if (TimeElapsed >= _durationInSeconds)
						{
							// IsTweening is cleared before OnComplete, so a complete delegate may
							// call Tween again to restart.
							IsTweening = false;
							OnComplete();
							EndUpdate();
						}
					}
				}
			}
		}

		protected virtual void EndUpdate()
		{
			
		}

		private void InvokeCurrentActions()
		{
			if (_tweenerActions != null)
			{
				for (var i = 0; i < _tweenerActions.Count; i++)
				{
					if (_tweenerActions[i].action != null && _tweenerActions[i].enabled)
					{
						_tweenerActions[i].action();
					}
				}
			}
		}

		public void AffectTweenWithPercentage(float p)
		{
			// p is treated as normalized time over a duration of 1. It changes neither TimeElapsed
			// nor IsTweening.
			Percentage = TweenEquation.EvaluateEquation(_tweenEquation, p, 1f);
			_onUpdateDelegate.Invoke();
			InvokeCurrentActions();
		}

		public TweenerAction GetTweenerAction(int nameHashCode)
		{
			var index = -1;
			TweenerAction ta;
			if (_tweenerActions == null)
			{
				_tweenerActions = new List<TweenerAction>(1);
			}
			else
			{
				for (var i = 0; i < _tweenerActions.Count; i++)
				{
					// Linear search by hash, so asking again for the same name reuses and
					// re-enables its entry instead of adding a second one.
					if (_tweenerActions[i].nameHashCode == nameHashCode)
					{
						index = i;
						break;
					}
				}
			}
			
			if (index == -1)
			{
				ta = new TweenerAction
				{
					nameHashCode = nameHashCode
				};
				_tweenerActions.Add(ta);
			}
			else
			{
				ta = _tweenerActions[index];
			}
			
			ta.enabled = true;
			
			return ta;
		}

		public TweenerAction GetTweenerActionFloat(int nameHashCode, float begin, float end)
		{
			var ta = GetTweenerAction(nameHashCode);
			ta.begin = begin;
			// Stores the change rather than the end value: begin 2 and end 5 give diff 3.
			ta.diff = end-begin;
			return ta;
		}

		/// <summary>
		/// A fixed array with null holes instead of a list. Because it is a struct held in
		/// non-readonly fields, calls on those fields change the field itself.
		/// </summary>
		public struct Actions
		{
			private Action[] _actions;

			public void Add(Action a, int resizeIncrement = 3)
			{
				if (_actions == null)
				{
					_actions = new Action[resizeIncrement];
					_actions[0] = a;
				}
				else
				{
					for (var i = 0; i < _actions.Length;i++)
					{
						if (_actions[i] == null)
						{
							_actions[i] = a;
							return;
						}
					}

					// With no free slot, the array grows by resizeIncrement, for example from 3 to
					// 6, and the new action takes the first new slot.
					var index = _actions.Length;
					
					Array.Resize(ref _actions, index + resizeIncrement);
					
					_actions[index] = a;
				}
			}
			public void Remove(Action a)
			{
				if (_actions != null)
				{
					for (var i = 0; i < _actions.Length;i++)
					{
						// Delegates compare by target and method. Only the first match is cleared,
						// and the next Add reuses its slot.
						if (_actions[i] == a)
						{
							_actions[i] = null;
							return;
						}
					}
				}
			}
			public void Invoke()
			{
				if (_actions != null)
				{
					for (var i = 0; i < _actions.Length;i++)
					{
						if (_actions[i] != null)
						{
							_actions[i]();
						}
					}
				}					
			}
			/// <summary>
			/// Keeps the array and its size, only nulling every slot.
			/// </summary>
			public void Clear()
			{
				if (_actions != null)
				{
					for (var i = 0; i < _actions.Length;i++)
					{
						_actions[i] = null;
					}
				}
			}
		}
	}
}
