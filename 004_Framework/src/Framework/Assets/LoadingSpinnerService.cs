/*
 * Tracks registered handles. IsAnyProcessAlive prunes null or disposed entries and reports whether
 * any remain, while KillAllProcesses disposes every non-null handle and then empties the list.
 */
using System;
using System.Collections.Generic;

namespace Framework.Assets
{
	public class LoadingSpinnerService
	{
		private List<IDisposable> _disposables = new List<IDisposable>();

		public IDisposable Add(IDisposable disposable)
		{
			_disposables.Add(disposable);

			return disposable;
		}

		public bool IsAnyProcessAlive()
		{
			// Walks backward so RemoveAt doesn't shift entries that haven't been visited yet.
			for (int i = _disposables.Count - 1; i >= 0; i--)
			{
				var disposable = _disposables[i];
				if (disposable == null || ((Disposable)disposable).IsDisposed)
					_disposables.RemoveAt(i);
			}

			return _disposables.Count > 0;
		}

		public void KillAllProcesses()
		{
			for (int i = 0; i < _disposables.Count; i++)
			{
				var disposable = _disposables[i];
				if (disposable != null)
					disposable.Dispose();
			}

			_disposables.Clear();
		}
	}
}
