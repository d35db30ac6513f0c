/*
 * Shows the selected case's target GameObjects and hides the targets of other cases, or of every
 * case when none is selected. Each switch is a CanvasGroup alpha fade, a delayed toggle or an
 * instant toggle, depending on the case's Duration and Delay. One TweenerManager per target is
 * built on the first state change and advanced by this component's Update. Every state change
 * first stops running fades and cancels pending delayed toggles.
 */
using Framework.Extensions;
using Framework.Ticker;
using Framework.Tweens;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Mvvm
{
	public class FadeActiveStatesBinder : StatesBinder<FadeActiveStatesBinder.Properties>
	{	
		/// <summary>
		/// Null until the first state change, then holds one TweenerManager per distinct target
		/// across all cases.
		/// </summary>
		private Dictionary<GameObject, TweenerManager> _tweeners;
		private List<TickerTimeout> _timeouts = new List<TickerTimeout>();



		#region StatesBinder


		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			public Single Duration;

			[SerializeField]
			public Single Delay;

			[SerializeField]
			public TweenEquation.EquationEnum TweenEquation;

			[SerializeField, Required]
			public MultiTargetGameObject Target;
		}


		protected override void OnProperties(Properties properties)
		{
			StopTweeners();

			for (Int32 i = 0; i < _casesProperties.Length; i++)
			{
				if (_casesProperties[i] != properties)
				{
					_casesProperties[i].Target.targets.SafeArrayForEach(delegate(GameObject go)
					{
						// Objects that are also in the new case are left alone rather than faded
						// out and back in.
						if (Array.IndexOf(properties.Target.targets, go) == -1)
						{
							Enabler(go, false, _casesProperties[i].Duration, _casesProperties[i].Delay);
						}
					});
				}
			}


			// Target's turn
			properties.Target.targets.SafeArrayForEach(delegate(GameObject go)
			{
				Enabler(go, true, properties.Duration, properties.Delay);
			});
		}


		protected override void OnPropertiesNull()
		{
			StopTweeners();

			for (Int32 i = 0; i < _casesProperties.Length; i++)
			{
				_casesProperties[i].Target.targets.SafeArrayForEach(delegate(GameObject go)
				{
					Enabler(go, false, _casesProperties[i].Duration, _casesProperties[i].Delay);
				});
			}
		}


		private void Enabler(GameObject go, Boolean active, Single duration, Single delay)
		{
			// Duration and delay both under 0.001 toggle at once; duration under 0.001 with a
			// delay of 0.001 or more toggles after the delay; any duration of 0.001 or more fades,
			// e.g. 0.3 fades over 0.3 after the delay.
			if (duration < 0.001f && delay < 0.001f)
			{
				if (active)
				{
					if (go && go.activeSelf == false)
					{
						go.SetActive(true);
					}
				}
				else if (go && go.activeSelf)
				{
					go.SetActive(false);
				}
			}
			else if (duration < 0.001f && delay > 0)
			{
				if (active)
				{
					if (go.activeSelf == false)
					{
						_timeouts.Add(TickerController.AddTimeout(delay, delegate () { go.SetActive(true); }));
					}
				}
				else if (go.activeSelf)
				{
					_timeouts.Add(TickerController.AddTimeout(delay, delegate () { go.SetActive(false); }));
				}
			}
			else
			{
				TweenerManager tweener = _tweeners[go];

				if (active)
				{
					if (go.activeSelf == false)
					{
						// An inactive object starts fully transparent before activation, so it
						// fades in rather than appearing at full alpha.
						go.GetOrAddComponent<CanvasGroup>().alpha = 0;
						go.SetActive(true);
					}

					tweener.CanvasGroupAlpha(1).Tween(duration, delay);
				}
				else if (go.activeSelf)
				{
					// Deactivation waits until the fade reaches 0.
					tweener.CanvasGroupAlpha(0).SetCompleteDelegate(delegate ()
					{
						go.SetActive(false);
					}).Tween(duration, delay);
				}
			}
		}


        private void Update()
        {
			// Tweens advance only through this call, once per frame.
			if (_tweeners != null)
            {
				foreach (KeyValuePair<GameObject, TweenerManager> kvp in _tweeners)
                {
					kvp.Value.Update();
				}
            }
        }


		private void StopTweeners()
		{
			if (_tweeners == null)
			{
				_tweeners = new Dictionary<GameObject, TweenerManager>();

				for (Int32 i = 0; i < _casesProperties.Length; i++)
				{
					// Defaults are written into the case properties themselves: a duration of 0.3
					// and CubicEaseOut when those fields are not exposed, which makes fading the
					// default mode.
					if (ExposedProperties.Contains(nameof(Properties.Duration)) == false)
					{
						_casesProperties[i].Duration = 0.3f;
					}

					if (ExposedProperties.Contains(nameof(Properties.TweenEquation)) == false)
					{
						_casesProperties[i].TweenEquation = TweenEquation.EquationEnum.CubicEaseOut;
					}

					for (int j = 0; j < _casesProperties[i].Target.targets.Length; j++)
					{
						GameObject go = _casesProperties[i].Target.targets[j];

						if (go && _tweeners.ContainsKey(go) == false)
						{
							// A target listed in several cases keeps the equation of the first
							// case that lists it.
							_tweeners.Add(go, new TweenerManager(go.transform).SetEquation(_casesProperties[i].TweenEquation));
						}
					}
				}
			}

			foreach (KeyValuePair<GameObject, TweenerManager> kvp in _tweeners)
			{
				kvp.Value.StopTween(true);
			}

			_timeouts.ForEach(t => t.Dispose());
			_timeouts.Clear();
		}
		#endregion
	}
}
