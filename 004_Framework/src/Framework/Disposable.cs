/*
 * Base disposable whose Dispose only sets IsDisposed, for subclasses to extend.
 */
using System;

namespace Framework
{
    public class Disposable : IDisposable
    {
        public bool IsDisposed {  get; protected set; }
        public virtual void Dispose() => IsDisposed = true;
    }
}
