/*
 * Contract for sending a request to an endpoint and delivering a typed response to a callback.
 */
using System;
using System.Collections.Generic;

namespace Framework.Data
{
    public interface IRemoteCaller
    {
        IRemoteCall Call<T>(string endPoint, object parameters, Action<T> onResponse = null, Dictionary<string, string> headers = null, bool logErrors = true);
    }
}
