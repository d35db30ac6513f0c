/*
 * Plays a legacy Animation clip whenever a state case is selected, with per-case clip, speed,
 * resume and completion options, each honoured only when its name is in ExposedProperties.
 * LateUpdate records the playback position so a later case can resume where the previous one
 * stopped. A zero-delay ticker timeout polls for the end of playback to invoke the completion
 * action. Losing the case stops and rewinds the clip only if the last played case asked for it.
 */
using Framework.Extensions;
using Framework.Ticker;
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	[RequireComponent(typeof(Animation))]
	public class AnimationStatesBinder : StatesBinder<AnimationStatesBinder.Properties>
	{
		private bool _endOnStateChange;

		private bool _playFromPreviousTime;

		private ActionObserver _onCompleteAction;

		private Animation _animation;

		private String _clipName;

		private TickerTimeout _tickerTimeout;

		/// <summary>
		/// Resume point from 0 to 1, tracked by LateUpdate only while resuming is on, and cleared
		/// when a non-resuming case plays or the clip is rewound.
		/// </summary>
		private Single _lastNormalizedTime = 0;



		#region StatesBinder


		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			public AnimationClip Clip;

			[SerializeField]
			public bool EndOnStateChange;

			[SerializeField]
			public bool PlayFromPreviousTime;

			[SerializeField]
			public float Speed;

			[SerializeField]
			public ActionObserver OnCompleteAction;

			[SerializeField]
			public bool StopAndReset;
		}


		protected override void OnProperties(Properties properties)
		{
			if (_animation == null)
			{
				_animation = GetComponent<Animation>();

				if (_animation.clip != null)
				{
					_clipName = _animation.clip.name;
				}
			}

			if (_animation != null)
			{
				// Speed defaults to 1 when not exposed; a negative speed plays the clip backwards.
				Single speed = 1;

				if (ExposedProperties.Contains(nameof(Properties.Speed)))
				{
					speed = properties.Speed;
				}

				if (ExposedProperties.Contains(nameof(Properties.PlayFromPreviousTime)) && properties.PlayFromPreviousTime == false)
				{
					_lastNormalizedTime = 0;
				}

				// Playback starts only if there is room left in its direction: with speed 1 and a
				// resume point of 0.995 nothing happens, while speed -1 from the same point plays
				// backwards; a speed of 0 never starts.
				if ((speed > 0 && _lastNormalizedTime < 0.99f) || (speed < 0 && _lastNormalizedTime > 0.01f))
				{
					if (ExposedProperties.Contains(nameof(Properties.Clip)) && properties.Clip != null && _animation.clip != properties.Clip)
					{
						_animation.clip = properties.Clip;
						_clipName = _animation.clip.name;
					}

					_animation[_clipName].speed = speed;

					if (ExposedProperties.Contains(nameof(Properties.StopAndReset)) && properties.StopAndReset)
					{
						StopAndReset();
					}
					else
					{
						_animation[_clipName].normalizedTime = _lastNormalizedTime;

						_animation.Play();

						// The completion action and the end-on-change and resume flags are reset
						// before they are read, so options from the previous case never carry
						// over.
						_onCompleteAction = null;

						if (ExposedProperties.Contains(nameof(Properties.OnCompleteAction)))
						{
							_onCompleteAction = properties.OnCompleteAction;
						}

						_endOnStateChange = false;

						if (ExposedProperties.Contains(nameof(Properties.EndOnStateChange)))
						{
							_endOnStateChange = properties.EndOnStateChange;
						}

						_playFromPreviousTime = false;

						if (ExposedProperties.Contains(nameof(Properties.PlayFromPreviousTime)))
						{
							_playFromPreviousTime = properties.PlayFromPreviousTime;
						}

						if (_onCompleteAction != null && _onCompleteAction.IsSet() && _tickerTimeout == null)
						{
							// CheckIfComplete disposes this timeout and clears the field once the
							// Animation stops playing, which lets the next play start a new one.
							_tickerTimeout = TickerController.AddTimeout(0, CheckIfComplete, true);
						}
					}
				}
			}
		}


		protected override void OnPropertiesNull()
		{
			if (_animation != null && _animation.clip != null && _endOnStateChange)
			{
				StopAndReset();
			}
		}


		private void StopAndReset()
		{
			_animation.Stop();

			if (_playFromPreviousTime == false)
			{
				// Sampling at time 0 puts the object back into the clip's first-frame pose after
				// Stop.
				_animation.clip.SampleAnimation(gameObject, 0);
				_lastNormalizedTime = 0;
			}

			_tickerTimeout.SafeDispose();
			_tickerTimeout = null;
		}


		private void LateUpdate()
		{
			if (_playFromPreviousTime && _animation != null && _animation.isPlaying)
			{
				_lastNormalizedTime = _animation[_clipName].normalizedTime;
			}
		}


		private void CheckIfComplete()
		{
			if (_animation.isPlaying == false)
			{
				_tickerTimeout.SafeDispose();
				_tickerTimeout = null;

				_onCompleteAction.Invoke();
			}
		}


		protected override void OnDestroy()
		{
			_tickerTimeout.SafeDispose();

			base.OnDestroy();
		}
		#endregion
	}
}
