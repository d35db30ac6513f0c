/*
 * Shows a countdown to a target timestamp in seconds and fires a completion action when it runs
 * out. Start listens to the timestamp observer if it is set, and otherwise to the seconds
 * observer. A seconds value is turned into a target by adding it to Timestamp.Now(). Each new
 * target disposes the previous ticker timeout, so only one is active at a time. Only a positive
 * future target starts a new repeating tick. Each tick writes the formatted remaining time into
 * _formattedString.
 */
using System;
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Ticker;
using UnityEngine;
using TimeSpanExtensions = Framework.Extensions.TimeSpanExtensions;

namespace Framework.Text
{
	public class CountdownTimeBinder : ObservableBehaviour
	{
		[SerializeField] private float _evaluateEverySeconds = 1.0f;
		[SerializeField] private TimeSpanExtensions.RangeDisplay _rangeDisplay = TimeSpanExtensions.RangeDisplay.SHORT;
		[SerializeField] private bool _lexicalDisplay = true;

		[Observes(typeof(long))]
		[SerializeField]
		private Observer _timeStamp;

		[SerializeField]
		[Observes(typeof(int))]
		private Observer _seconds;

		[Header("On Complete")]
		[SerializeField]
		private ActionObserver _onCompleteAction;

		private Observable<string> _formattedString;
		private TickerTimeout _tickerTimeout;
		private long _lastTimeStamp;

		protected CountdownTimeBinder()
		{
			AddObservable("_formattedString", ref _formattedString);
		}

		private void Start()
		{
			if (_timeStamp != null && _timeStamp.IsSet())
			{
				_timeStamp.AddListener<long>(OnChangeTimeStamp);
			}
			else if (_seconds != null && _seconds.IsSet())
			{
				_seconds.AddListener<int>(OnChangeSeconds);
			}
		}

		private void OnChangeSeconds(int seconds)
		{
			OnChangeTimeStamp(Timestamp.Now() + seconds);
		}

		private void OnChangeTimeStamp(long timeStamp)
		{
			if (_tickerTimeout != null)
			{
				_tickerTimeout.Dispose();
			}

			// A zero or past target still disposes the old ticker, but it starts nothing and
			// leaves the last string as it was.
			if (timeStamp > 0 && timeStamp > Timestamp.Now())
			{
				_lastTimeStamp = timeStamp;
				_tickerTimeout = TickerController.AddTimeout(_evaluateEverySeconds, OnTick, true);
				// Ticks once at once, so the text shows before the first _evaluateEverySeconds
				// interval passes.
				OnTick();
			}
		}

		private void OnTick()
		{
			var now = Timestamp.Now();
			// The difference is in seconds and is scaled to ticks. For example, a target 90
			// seconds ahead gives a span of 1 minute 30 seconds.
			var remainingTime = new TimeSpan((_lastTimeStamp - now) * TimeSpan.TicksPerSecond);
			_formattedString.Value = remainingTime.FormatTime(_rangeDisplay, _lexicalDisplay);
			if (_lastTimeStamp - now <= 0 && remainingTime.TotalSeconds <= 0)
			{
				if (_tickerTimeout != null)
				{
					_tickerTimeout.Dispose();
				}

				// Disposing inside the tick clears the timeout's repeat flag, so TickerController
				// drops it after this callback returns.
				_onCompleteAction.Invoke();
			}
		}

		private void OnDestroy()
		{
			_timeStamp.SafeDispose();
			_seconds.SafeDispose();
			_tickerTimeout.SafeDispose();
		}
	}
}
