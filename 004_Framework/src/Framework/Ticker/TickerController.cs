/*
 * A static scheduler whose Update must be called once per frame. It runs three lists in order:
 * IUpdate objects, function coroutines that are removed once they return true, and TickerTimeouts.
 * A timeout adds Time.deltaTime to its elapsed time and runs its callback when elapsed reaches the
 * delay. Disposing a timeout nulls its callback. The controller then removes it on its next pass,
 * so Dispose is how a timeout is cancelled.
 */
using System;
using System.Collections.Generic;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Ticker
{
	public static class TickerController
	{
		internal static List<TickerTimeout> _tickersList = new List<TickerTimeout>(7);

		private static List<IUpdate> _updateableList { get; } = new List<IUpdate>();
		private static List<Func<bool>> _functionsList { get; } = new List<Func<bool>>();

		public static void AddUpdateable(IUpdate updateable)
		{
			_updateableList.Add(updateable);
		}

		public static void RemoveUpdateable(IUpdate updateable)
		{
			if (updateable != null)
			{
				_updateableList.Remove(updateable);
			}
		}

		public static void AddFunctionCoroutine(Func<bool> func)
		{
			_functionsList.Add(func);
		}

		public static void RemoveFunctionCoroutine(Func<bool> func)
		{
			_functionsList.Remove(func);
		}

		public static TickerTimeout AddTimeout(float delayInSeconds, Action callback, bool repeat = false)
		{
			var tickerTimeout = new TickerTimeout(delayInSeconds, callback, repeat);
			_tickersList.Add(tickerTimeout);
			return tickerTimeout;
		}

		public static void Update()
		{
			for (var i = 0; i < _updateableList.Count; i++)
			{
				_updateableList[i].Update();
			}

			// Runs backwards so that RemoveAt does not skip the next function.
			for (var i = _functionsList.Count - 1; i >= 0; i--)
			{
				if (_functionsList[i]())
				{
					_functionsList.RemoveAt(i);
				}
			}

			for (var i = 0; i < _tickersList.Count; i++)
			{
				//Something external ended with callback
				if (_tickersList[i].callback == null)
				{
					_tickersList[i].Dispose();
					_tickersList.RemoveAt(i);
					// Steps back so the item moved into slot i is not skipped.
					i--;
					continue;
				}

				_tickersList[i].elapsed += Time.deltaTime;

				if (_tickersList[i].callbackOnUpdate)
				{
					// A callbackOnUpdate timeout runs every frame, and again when the delay is
					// reached.
					_tickersList[i].callback.SafeCall();
				}

				if (_tickersList[i].elapsed >= _tickersList[i].delayInSeconds)
				{
					_tickersList[i].callback.SafeCall();

					// If the callback disposed its own timeout, repeat is now false, so it is
					// removed here.
					if (_tickersList[i].repeat)
					{
						// The extra time carries over, but there is at most one call per frame.
						// For example, delay 1 with elapsed 1.3 leaves 0.3. A zero delay resets to
						// 0 and fires every frame.
						_tickersList[i].elapsed = (_tickersList[i].delayInSeconds > 0) ? _tickersList[i].elapsed % _tickersList[i].delayInSeconds : 0f;
					}
					else
					{
						_tickersList[i].Dispose();
						_tickersList.RemoveAt(i);
						i--;
					}
				}
			}
		}
	}
}
