/*
 * IRemoteCaller whose Call ignores its arguments, never invokes onResponse and returns null, so no
 * handle comes back.
 */
using System;
using System.Collections.Generic;
using Framework.Data;

namespace Game.Data.Mocks
{
    public class RemoteCallerMock : IRemoteCaller
    {
        public IRemoteCall Call<T>(string endPoint, object parameters, Action<T> onResponse = null, Dictionary<string, string> headers = null, bool logErrors = true)
        {
            return null;
        }
    }
}
