/*
 * Disposable handle returned by IRemoteCaller.Call for one request.
 */
using System;

namespace Framework.Data
{
    public interface IRemoteCall : IDisposable
    {
    }
}
