/*
 * Sends JSON POST requests with UnityWebRequest and returns a disposable handle. On completion the
 * body is parsed into T on success, failures are logged when asked, the request is disposed, and
 * onResponse receives the result or default(T). Disposing the handle first suppresses the
 * callback.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework.Data
{
    public class RemoteCaller : IRemoteCaller
    {
        public IRemoteCall Call<T>(string endPoint, object parameters, Action<T> onResponse = null, Dictionary<string, string> headers = null, bool logErrors = true)
        {
            // An endpoint containing "://" is used as a full URL; otherwise it is appended to the
            // environment ApiUrl with no separator inserted.
            string url = endPoint.Contains("://") ? endPoint : Locator.Get<Settings>().Environment.ApiUrl + endPoint;
            // String parameters go out unchanged; anything else is serialized without type names.
            string body = parameters as string ?? JSONParser.ToJsonString(parameters, false);

            UnityWebRequest request = UnityWebRequest.Post(url, body, "application/json");
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }

            var call = new RemoteCall(request);
            request.SendWebRequest().completed += operation =>
            {
                if (call.IsDisposed)
                {
                    return;
                }

                T response = default;
                if (request.result == UnityWebRequest.Result.Success)
                {
                    response = JSONParser.FromJsonString<T>(request.downloadHandler.text, false);
                }
                else if (logErrors)
                {
                    Debug.LogWarning("[RemoteCaller] " + url + " failed: " + request.error);
                }

                // The response text is already read, so the request is released before the
                // callback runs.
                call.Dispose();
                onResponse?.Invoke(response);
            };

            return call;
        }

        private class RemoteCall : Disposable, IRemoteCall
        {
            private readonly UnityWebRequest _request;

            public RemoteCall(UnityWebRequest request)
            {
                _request = request;
            }

            public override void Dispose()
            {
                // Guards against disposing the request twice when both the caller and completion
                // dispose.
                if (!IsDisposed)
                {
                    _request.Dispose();
                    base.Dispose();
                }
            }
        }
    }
}
