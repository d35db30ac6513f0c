/*
 * Sends analytics events to the GameAnalytics REST API. Initialize opens a session, posts an init
 * request and queues user, device and version events, and each Log method turns an event into a
 * GADefaultAnnotations record appended to _queue. A ticker timeout calls ForceFlushQueue, which
 * posts the whole queue as one signed JSON batch, and the delay drops to ten seconds once more
 * than five events wait. The first enabled server reply sets the clock offset for later timestamps
 * and replays events parked in _queuePreEnabled.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Framework.Analytics.Events;
using Framework.Common;
using Framework.Console;
using Framework.Data;
using Framework.Display;
using Framework.Ticker;
using Framework.Utils;
using UnityEngine;

namespace Framework.Analytics.Providers
{
    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        private readonly string BASE_URL = "https://api.gameanalytics.com/v2/";
        private string _gameKey;
        private string _secretKey;
        private string _sessionId;
        private int _sessionNum;
        private string _userId;

        private const int MAX_PARTS = 5;
        /// <summary>
        /// Events waiting for the next flush; the list is cleared after each batch is handed to
        /// SendData.
        /// </summary>
        private List<GADefaultAnnotations> _queue = new List<GADefaultAnnotations>();
        /// <summary>
        /// Holds events logged while _enabled is false; OnComplete replays them into _queue after
        /// the first enabled response.
        /// </summary>
        private List<GADefaultAnnotations> _queuePreEnabled = new List<GADefaultAnnotations>();
        private bool _enabled = true;
        /// <summary>
        /// Difference between server time and local Time.time, added to every client_ts; it stays
        /// zero until OnComplete sets it.
        /// </summary>
        private uint _offsetTime;
        private bool _isInit;
        private TickerTimeout _queueFlushTimeout;

        public GameAnalyticsProvider(string gameKey, string secretKey, string userId)
        {
            _gameKey = gameKey;
            _secretKey = secretKey;
            _userId = userId;
        }

        public void Initialize()
        {
            AddConsoleCallback();

            // A fresh id on each Initialize, while session_num is the stored "session_num" value
            // plus one, or 1 when none is stored.
            _sessionId = Guid.NewGuid().ToString();
            _sessionNum = PlayerPrefsProxy.GetInt("session_num", 0) + 1;
            // The init request bypasses the _enabled check in SendData, and its reply reaches
            // OnComplete, which sets the time offset; events built before that reply carry
            // client_ts with a zero offset.
            SendData(GenerateDefaultAnnotations<GADefaultAnnotations>(), "init");

            //need to send this through api
            GADefaultAnnotations userEvent = GenerateDefaultAnnotations<GADefaultAnnotations>();
            userEvent.category = "user";
            LogEvent(userEvent);
            // Flushing here sends the user event at once and creates the flush timeout, set to 60
            // seconds, that the console Queue command reads.
            ForceFlushQueue();

            // Hooked after the init calls, so only later Unity errors and exceptions are forwarded
            // as critical error events through HandleLog.
            Application.logMessageReceived += HandleLog;
            Debug.Log("[GameAnalytics] Initialized for user: " + _userId);

            LogEvent(new BaseEvent(Domain.DEVICE,
                "resolution:size:" + ScreenSizeHelper.DeviceSize.ToString().ToLowerInvariant()));
            LogEvent(new BaseEvent(Domain.DEVICE, "resolution:dpi:" + Screen.dpi.ToString()));
            LogEvent(new BaseEvent(Domain.DEVICE, "resolution:width:" + ScreenSizeHelper.RealWidthPixels));
            LogEvent(new BaseEvent(Domain.DEVICE, "resolution:height:" + ScreenSizeHelper.RealHeightPixels));
            LogEvent(new BaseEvent(Domain.DEVICE, "resolution:ratio:" + ScreenSizeHelper.AspectRatio));
            // Truncates the diagonal to two decimals and clamps it to 0..99: a 2.5 by 5.3 inch
            // screen gives sqrt(34.34) = 5.860, which times 100 casts to 586, so the result is
            // 5.86.
            LogEvent(new BaseEvent(Domain.DEVICE,
                "resolution:diagonalInches:" + Mathf
                    .Clamp(
                        (int) (Mathf.Sqrt(Mathf.Pow(ScreenSizeHelper.RealWidthInches, 2) +
                                          Mathf.Pow(ScreenSizeHelper.RealHeightInches, 2)) * 100) / 100f, 0f, 99f)
                    .ToString()));
            LogEvent(new BaseEvent(Domain.DEVICE,
                "resolution:xy:" + ScreenSizeHelper.RealWidthPixels + "x" + ScreenSizeHelper.RealHeightPixels));
            LogEvent(new BaseEvent(Domain.DEVICE, "language:" + Application.systemLanguage.ToString()));
            LogEvent(new BaseEvent(Domain.DEVICE, "platform:" + MiscUtils.GetPlatformName()));
            LogEvent(new BaseEvent(Domain.GAME, "version:" + Locator.Get<Settings>().Version.VersionString));
        }

        private void AddConsoleCallback()
        {
            GameConsole.AddCallback("GameAnalytics", "Queue", () =>
            {
                Debug.Log($"[GameAnalytics] Queue Count: {_queue.Count}, Next Flush: {_queueFlushTimeout.delayInSeconds}");
                _queue.ForEach(e =>
                    Debug.Log($"[GameAnalytics] {e.client_ts}, {e.category}, {e.event_id}"));
            }, "GA queue overview");
            GameConsole.AddCallback("GameAnalytics", "Flush Queue", () => ForceFlushQueue(), "GA force flush");
        }

        public void LogEvent(IAnalyticsEvent e)
        {
            string eventId = GenerateEventId(e);
            GADefaultAnnotations obj = GenerateDefaultAnnotations<GADefaultAnnotations>();
            obj.category = "design";
            obj.event_id = eventId;
            // Design events carry the key metric as their value, or 1 when the event has no metric
            // key, so a PurchaseEvent sends its dollar price.
            obj.value = string.IsNullOrEmpty(e.GetKeyMetric().Key) ? 1 : e.GetKeyMetric().Value;
            LogEvent(obj);
        }

        /// <summary>
        /// Builds a colon-separated id of at most MAX_PARTS parts: the lowercased domain, then each
        /// name segment with commas turned into dots, then parameter values but not their keys, in
        /// dictionary order. A RateUsEvent with "accept" yields "popup:rate_us:accept". Further
        /// parts are dropped with a warning.
        /// </summary>
        private string GenerateEventId(IAnalyticsEvent e)
        {
            int partsCount = 0;

            string eventId = e.GetDomain().ToString().ToLowerInvariant();
            partsCount++;

            string[] splitNames = e.GetName().Replace(",", ".").Split(':');

            foreach (string name in splitNames)
            {
                if (partsCount >= MAX_PARTS)
                {
                    Debug.LogWarning(string.Format(
                        "[GameAnalytics] {0} reached MAX PARTS ({1})",
                        e.GetName(), MAX_PARTS));
                    break;
                }

                eventId += ":" + name;
                partsCount++;
            }

            if (partsCount < MAX_PARTS)
            {
                Dictionary<string, object> parameters = e.GetParams();
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        if (partsCount >= MAX_PARTS)
                        {
                            Debug.LogWarning(string.Format(
                                "[GameAnalytics] {0} reached MAX PARTS ({1})",
                                e.GetName(), MAX_PARTS));
                            break;
                        }
                        eventId += string.Format(":{0}", parameter.Value);
                        partsCount++;
                    }
                }
            }
            return eventId;
        }

        public void LogPurchase(PurchaseEvent e)
        {
            uint transactionNumber = (uint) PlayerPrefsProxy.GetInt("transaction_num",
                PlayerPrefsProxy.GetInt("transaction_num", 0) + 1);

            GABusinessEvent obj = GenerateDefaultAnnotations<GABusinessEvent>();
            obj.category = "business";
            obj.event_id = e.ProductType + ":" + e.ProductId;
            // The amount stays in US cents; Convert.ToUInt32 throws OverflowException for a
            // negative price.
            obj.amount = Convert.ToUInt32(e.PriceInUsdCents);
            obj.currency = "USD";
            obj.transaction_num = transactionNumber;
            LogEvent(obj);


            // A purchase with parameters also goes out as a design event. SetName renames the
            // caller's event to the product id, so the id becomes "purchase:<productId>:<param
            // values>" with the dollar price as value.
            if (e.GetParams().Count > 0)
            {
                e.SetName(e.ProductId);
                LogEvent(e);
            }
        }

        public void LogProgression(ProgressionEvent e)
        {
            GADefaultAnnotations obj = GenerateDefaultAnnotations<GADefaultAnnotations>();
            obj.category = "progression";
            // Status uses its enum name unchanged, so world 2 level 7 gives "<Status>:2:7"; the
            // event's Params are not sent.
            obj.event_id = String.Format("{0}:{1}:{2}", e.Status, e.WorldId, e.LevelId);
            LogEvent(obj);
        }

        public void LogError(ErrorEvent e)
        {
            GAErrorEvent obj = GenerateDefaultAnnotations<GAErrorEvent>();
            obj.category = "error";
            // Severity names are lowercased, so Critical is sent as "critical".
            obj.severity = e.Severity.ToString().ToLowerInvariant();
            obj.message = e.Message;
            LogEvent(obj);
        }

        /// <summary>
        /// Every Log method ends here. While disabled, events are parked for OnComplete to replay;
        /// otherwise, from the sixth queued event on, the next flush is shortened to 10 seconds.
        /// </summary>
        private void LogEvent(GADefaultAnnotations obj)
        {
            if (!_enabled)
            {
                _queuePreEnabled.Add(obj);
                return;
            }

            _queue.Add(obj);
            if (_queue.Count > 5)
            {
                SetForceFlushInterval(10);
            }
        }

        /// <summary>
        /// Hands the whole queue to SendData as one batch for the events endpoint, then resets the
        /// flush delay to 60 seconds; an empty queue sends nothing.
        /// </summary>
        private void ForceFlushQueue()
        {
            Debug.Log("[GameAnalytics] Attempt to flush queue...");
            if (_queue.Count > 0)
            {
                SendData(_queue);
                _queue.Clear();
            }

            SetForceFlushInterval();
        }

        /// <summary>
        /// Only the first call creates the ticker timeout, with ForceFlushQueue as its callback;
        /// later calls just change its delay, so the delay moves between 10 and 60 seconds as the
        /// queue grows and flushes.
        /// </summary>
        private void SetForceFlushInterval(float interval = 60.0f)
        {
            if (_queueFlushTimeout == null)
                _queueFlushTimeout = TickerController.AddTimeout(interval, ForceFlushQueue, true);

            _queueFlushTimeout.delayInSeconds = interval;
        }

        private void SendData(object obj, string endpoint = "events")
        {
            if (_enabled || endpoint == "init")
            {
                string json = JSONParser.ToJsonString(obj, false, false, false);
                Debug.Log("[GameAnalytics] " + json);


                Dictionary<string, string> headers = new Dictionary<string, string>();
                // The header signs the exact json string being posted, so the body must not be
                // serialized again after this point.
                headers.Add("Authorization", GenerateHmac(json, _secretKey));
                Locator.Get<IRemoteCaller>().Call<GAResponse>(BASE_URL + _gameKey + "/" + endpoint, json, OnComplete,
                    headers, false);
            }

            else
                Debug.LogError($"[GameAnalytics] SendData FAILED _enabled:{_enabled} endpoint:{endpoint}");
        }

        /// <summary>
        /// Runs for every request's reply, but _isInit lets only the first non-null reply with
        /// enabled set change state. With server_ts 1000000 and Time.time 12.7, the offset becomes
        /// 999988, so later client_ts values follow server time.
        /// </summary>
        private void OnComplete(GAResponse response)
        {
            Debug.Log("[GameAnalytics] Response " + response);
            if (response != null && !_isInit && response.enabled)
            {
                _isInit = true;
                _offsetTime = response.server_ts - (uint) Time.time;

                for (int i = 0; i < _queuePreEnabled.Count; i++)
                {
                    LogEvent(_queuePreEnabled[i]);
                }

                // The list is replaced after the replay, and the flush moves to 10 seconds so the
                // replayed events go out soon.
                _queuePreEnabled = new List<GADefaultAnnotations>();
                SetForceFlushInterval(10);
            }
        }

        private T GenerateDefaultAnnotations<T>() where T : GADefaultAnnotations, new()
        {
            T obj = new T();
            obj.user_id = _userId;
            obj.client_ts = (uint) Time.time + _offsetTime;
            obj.session_id = _sessionId;
            obj.session_num = _sessionNum;

            return obj;
        }

        /// <summary>
        /// Computes HMAC-SHA256 over the UTF-8 bytes of the body, keyed with the UTF-8 bytes of the
        /// secret key, and returns it as Base64 for the Authorization header.
        /// </summary>
        private string GenerateHmac(string json, string secretKey)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            Byte[] jsonBytes = encoding.GetBytes(json);

            using (HMACSHA256 hmac = new HMACSHA256(encoding.GetBytes(secretKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(jsonBytes));
            }
        }

        /// <summary>
        /// Turns each Unity error or exception log into a critical error event whose message is the
        /// log text, " : " and the stack trace.
        /// </summary>
        private void HandleLog(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                LogError(new ErrorEvent(ErrorEvent.ErrorSeverity.Critical, logString + " : " + stackTrace));
            }
        }
    }

    public class GAResponse
    {
        public bool enabled;
        public uint server_ts;
    }

    public class GAErrorEvent : GADefaultAnnotations
    {
        public string severity;
        public string message;
    }

    public class GABusinessEvent : GADefaultAnnotations
    {
        public uint amount;
        public string currency;
        public uint transaction_num;
    }

    /// <summary>
    /// Base record for every posted event. Field initializers run on each construction, so the
    /// device model and build version are read again for every event.
    /// </summary>
    public class GADefaultAnnotations
    {
        //Required
        public string category;
        public string event_id;

        //Dynamic
        public string user_id;
        public uint client_ts;

        //Optional
        public object device = SystemInfo.deviceModel.ToLowerInvariant();
        public int v = 2;
        public string session_id;
        public int session_num;
        public float value = 1;
        public string sdk_version = "rest api v2";
        public string manufacturer = "pc";
        public string build = Locator.Get<Settings>().Version.VersionString;
        public string platform = "webplayer";
        public string os_version = "webplayer 1";
    }
}
