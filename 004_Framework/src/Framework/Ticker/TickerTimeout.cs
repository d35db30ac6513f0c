/*
 * Mutable timer state that only TickerController creates. Dispose clears its callback and flags,
 * and the controller treats that as a cancellation and removes the timeout.
 */
using System;

namespace Framework.Ticker
{
	public class TickerTimeout: IDisposable
	{
		public float delayInSeconds;
		public float elapsed;
		public Action callback;
		public bool repeat;
		public bool callbackOnUpdate;

		internal TickerTimeout(float delayInSeconds, Action callback, bool repeat)
		{
			this.delayInSeconds = delayInSeconds;
			this.callback = callback;
			this.repeat = repeat;
			elapsed = 0f;
		}

		public void Dispose()
		{
			callback = null;
			repeat = false;
			delayInSeconds = 0f;
			elapsed = 0f;
		}
	}
}
