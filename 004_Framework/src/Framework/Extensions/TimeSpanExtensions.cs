/*
 * Formats a TimeSpan as text in one of three forms: a compact two-unit string, a single rounded
 * unit with a suffix, or zero-padded colon-separated fields. The RangeDisplay value picks the
 * branch. AUTOMATIC lands in the default branch, which jumps to the largest unit the span reaches.
 * Negative spans are shown as zero.
 */
using System;
using UnityEngine;

namespace Framework.Extensions
{
    public static class TimeSpanExtensions
    {
        [Serializable]
        public enum RangeDisplay
        {
            AUTOMATIC,
            DAYS,
            HOURS,
            MINUTES,
            SECONDS,
            SHORT
        }

        public static string FormatTime(this TimeSpan timeSpan, RangeDisplay rangeDisplay = RangeDisplay.SHORT, bool lexicalDisplay = true)
        {
            if (timeSpan.Ticks < 0)
            {
                timeSpan = TimeSpan.Zero;
            }

            switch (rangeDisplay)
            {
                case RangeDisplay.SHORT:
                    
                    // Floor of TotalDays keeps whole days, so the hours, minutes and seconds below
                    // are the remainders within the day.
                    var days = Math.Floor(timeSpan.TotalDays); 
                    var hours = timeSpan.Hours;
                    var minutes = timeSpan.Minutes;
                    var seconds = timeSpan.Seconds;

                    var first = days > 0 ? days.ToString("0d") : (hours > 0 ? hours.ToString("0h") :( minutes > 0 ? minutes.ToString("0m") : seconds.ToString("0s")));
                    // The second part is the next unit down, skipping a zero one: 1d 0h 5m gives
                    // "1d 5m", 2h 0m 7s gives "2h 7s", and 45s gives just "45s".
                    var next = days > 0 ? (hours > 0 ? hours.ToString(" 0h") : minutes.ToString(" 0m")) : (hours > 0 ? (minutes > 0 ? minutes.ToString(" 0m") : seconds.ToString(" 0s")) : (minutes > 0 ? seconds.ToString(" 0s") :  string.Empty));
                    return first + next;
                
                case RangeDisplay.DAYS:
                    // The lexical form rounds hours into days: 1d 13h gives Math.Round(1.54) = 2,
                    // so "2d". Math.Round uses banker's rounding, so an exact .5 goes to the even
                    // number.
                    return lexicalDisplay == true
                        ? string.Format("{0}d", Math.Round(timeSpan.Days + timeSpan.Hours/24.0f))
                        : string.Format("{0:00}:{1:00}:{2:00}:{3:00}", Math.Floor(timeSpan.TotalDays),
                              timeSpan.Hours,
                              timeSpan.Minutes, timeSpan.Seconds);
                case RangeDisplay.HOURS:
                    // Same rounding with minutes: 1h 29m gives "1h" and 1h 31m gives "2h". The
                    // numeric form can exceed 24 hours, as in "26:05:00".
                    return lexicalDisplay == true
                        ? string.Format("{0}h", Math.Round(Math.Floor(timeSpan.TotalHours) + timeSpan.Minutes/60.0f))
                        : string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeSpan.TotalHours), timeSpan.Minutes,
                              timeSpan.Seconds);
                case RangeDisplay.MINUTES:
                    return lexicalDisplay == true
                        ? string.Format("{0}m", Math.Round(timeSpan.TotalMinutes))
                        : string.Format("{0:00}:{1:00}", Math.Floor(timeSpan.TotalMinutes), timeSpan.Seconds);
                case RangeDisplay.SECONDS:
                    return lexicalDisplay == true
                        ? string.Format("{0}s", Math.Round(timeSpan.TotalSeconds))
                        : string.Format("{0:00}", Math.Floor(timeSpan.TotalSeconds));
                default:

                    // Reached for AUTOMATIC. Each goto case reuses the chosen branch with the same
                    // lexicalDisplay; for example, 90 minutes goes to HOURS and gives "2h".
                    if (timeSpan.TotalDays >= 1)
                        goto case RangeDisplay.DAYS;
                    if (timeSpan.TotalHours >= 1)
                        goto case RangeDisplay.HOURS;
                    if (timeSpan.TotalMinutes >= 1)
                        goto case RangeDisplay.MINUTES;
                    if (timeSpan.TotalSeconds >= 0)
                        goto case RangeDisplay.SECONDS;
                    return "00:00";
            }
        }

    }
}
