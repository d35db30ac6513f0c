/*
 * Shows an elapsed-time timer on the table whose whole state lives in the model's info string.
 * That string is S followed by the elapsed seconds when paused, or the start time in round-trip O
 * format while running. Any change to info rebuilds the local state, and while the timer runs a
 * repeating one-second ticker refreshes the displayed hours, minutes and seconds. Toggling writes
 * a new info string locally and sends it to the room as ChangeModelInfo.
 */
using System;
using System.Globalization;
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Ticker;
using Game.Data;
using Game.Multiplayer;

namespace Game.Table
{
    public class TimerOnTable : ElementOnTable
    {
        /// <summary>
        /// Round-trip format, parsed with RoundtripKind so the start time keeps its UTC kind on
        /// every client.
        /// </summary>
        private const string FMT = "O";

        /// <summary>
        /// Last info string applied; unchanged info is not reprocessed, so repeated change
        /// notifications leave the ticker alone.
        /// </summary>
        private string _latestInfo;
        private TickerTimeout _ticker;
        /// <summary>
        /// Elapsed seconds while paused; zero while running.
        /// </summary>
        private long _pausedSeconds;
        private DateTime _lastDateTime;

        private Observable<bool> _playing;
        private Observable<string> _timePassedString;
        private ObservableAction _togglePlayPause;

        public TimerOnTable()
        {
            AddObservable("_playing", ref _playing, false);
            AddObservable("_timePassedString", ref _timePassedString).Value = "00 : 00 : 00";
            AddObservable("_togglePlayPause", ref _togglePlayPause).Value = TogglePlayPause;
        }

        protected override void OnModelChange()
        {
            if (!string.IsNullOrEmpty(Model.info))
                if (!Equals(_latestInfo, Model.info))
                {
                    _latestInfo = Model.info;
                    if (Model.info.StartsWith("S"))
                    {
                        _playing.Value = false;
                        // If the number after S does not parse, the previous paused value is kept.
                        if (long.TryParse(Model.info.Substring(1, Model.info.Length - 1), out var pausedSeconds))
                        {
                            _pausedSeconds = pausedSeconds;
                        }

                        // Disposing the ticker freezes the display, and UpdateTimer runs once to
                        // show the paused time.
                        _ticker.SafeDispose();
                        _ticker = null;
                        UpdateTimer();
                    }
                    else
                    {
                        _lastDateTime = DateTime.ParseExact(Model.info, FMT, CultureInfo.InvariantCulture,
                            DateTimeStyles.RoundtripKind);

                        _playing.Value = true;
                        _pausedSeconds = 0;
                        // A ticker is created only if none exists, so a new start time received
                        // while already running reuses it.
                        _ticker ??= TickerController.AddTimeout(1, UpdateTimer, true);
                    }
                }

            base.OnModelChange();
        }

        /// <summary>
        /// Does nothing for spectators; otherwise pauses a running timer or resumes a paused one.
        /// </summary>
        private void TogglePlayPause()
        {
            // Spectators can't play/pause timers
            if (Locator.Get<IDataService>().PlayerBasicData.isSpectator)
                return;

            if (_playing.Value)
                PauseTimer();
            else
                StartTimer();
        }

        private void PauseTimer()
        {
            // Elapsed time is stored in whole seconds with fractions dropped; 125.7 s becomes
            // S125.
            TimeSpan elapsed = DateTime.UtcNow - GetParsedTime();
            UpdateInfo($"S{(long) elapsed.TotalSeconds}");
        }

        private void StartTimer()
        {
            // Resuming backdates the start by the paused seconds so counting continues from there:
            // paused at S125, the new start is now minus 125 s.
            var date = DateTime.UtcNow;
            date = date.AddSeconds(-_pausedSeconds);

            UpdateInfo(date.ToString(FMT));
        }

        /// <summary>
        /// The local model changes first so the display updates without waiting for the room; the
        /// new info is then sent with the model's id and name.
        /// </summary>
        private void UpdateInfo(string info)
        {
            Model.info = info;
            Model.RaiseChange();

            Locator.Get<IMultiplayerServerService>().SendMessage("ChangeModelInfo",
                Model.uniqueId, Model.name, Model.info);
        }

        private void UpdateTimer()
        {
            TimeSpan dateTimePassed = DateTime.UtcNow - GetParsedTime();
            // Each part is zero-padded to two digits, so 125 s shows 00 : 02 : 05.
            string sec = ((dateTimePassed.Seconds > 9) ? "" : "0") + dateTimePassed.Seconds.ToString(CultureInfo.InvariantCulture);
            string min = ((dateTimePassed.Minutes > 9) ? "" : "0") + dateTimePassed.Minutes.ToString(CultureInfo.InvariantCulture);
            string hour = ((dateTimePassed.Hours > 9) ? "" : "0") + dateTimePassed.Hours.ToString(CultureInfo.InvariantCulture);

            _timePassedString.Value = hour + " : " + min + " : " + sec;
        }

        private DateTime GetParsedTime()
        {
            // While paused, this yields now minus the paused seconds, so the computed elapsed time
            // equals the paused value. When _pausedSeconds is zero, the stored start time is used.
            return _pausedSeconds > 0 ? DateTime.UtcNow.AddSeconds(-_pausedSeconds) : _lastDateTime;
        }

        protected override void OnDestroy()
        {
            // The ticker is disposed so it stops calling UpdateTimer once the element is gone.
            _ticker.SafeDispose();
            base.OnDestroy();
        }
    }
}
