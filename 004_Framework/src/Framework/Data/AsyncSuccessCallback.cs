/*
 * Wraps a one-shot boolean result. Success records the outcome, passes it to the stored callback,
 * then disposes. Dispose drops the callback and marks IsDone, so IsDone becomes true on any
 * disposal, while IsSuccess is only set through Success.
 */
using System;

namespace Framework.Data
{
    using Extensions;
    using Utils;

    public class AsyncSuccessCallback : Disposable
    {
        public AsyncSuccessCallback()
        {

        }

        public AsyncSuccessCallback(Action<bool> callback)
        {
            _callback = callback;
        }

        public bool IsDone
        {
            get; private set;
        }

        public bool IsSuccess
        {
            get; private set;
        }

        private event Action<bool> _callback;

        public void Success(bool success)
        {
            IsSuccess = success;

            _callback.SafeCall(success);

            Dispose();
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                _callback = null;

                IsDone = true;

                base.Dispose();
            }
        }
    }
}
