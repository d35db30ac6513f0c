/*
 * Exposes to bound views three values: the whole seconds since the spinner was enabled, whether
 * LoadingSpinnerService reports any running process, and a cancel action. Update polls the service
 * every frame and writes _active only when it changes. Cancelling kills all processes and resets
 * both values.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
	public class LoadingSpinner : ObservableBehaviour
	{
		private float _secondsOnStart;
		private Observable<int> _elapsedSeconds;
		private Observable<bool> _active;
		private ObservableAction _cancel;

		public LoadingSpinner()
		{
			AddObservable(nameof(_elapsedSeconds), ref _elapsedSeconds, 0);
			AddObservable(nameof(_active), ref _active, false);
			AddObservable(nameof(_cancel), ref _cancel);
		}

		private void Start()
		{
			_cancel.Value = Cancel;
		}

		private void OnEnable()
		{
			_secondsOnStart = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			// The cast truncates, so 2.9 s shows as 2. Real time keeps counting while
			// Time.timeScale is zero.
			_elapsedSeconds.Value = (int)(Time.realtimeSinceStartup - _secondsOnStart);
			bool isProcessAlive = Locator.Get<LoadingSpinnerService>().IsAnyProcessAlive();
			if (isProcessAlive != _active.Value)
				_active.Value = isProcessAlive;
		}

		private void Cancel()
		{
			Locator.Get<LoadingSpinnerService>().KillAllProcesses();
			_active.Value = false;
			_elapsedSeconds.Value = 0;
		}
	}
}
