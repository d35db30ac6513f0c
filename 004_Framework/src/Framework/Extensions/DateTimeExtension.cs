/*
 * Turns the time elapsed since a moment into English text such as "3 hours ago", picking the
 * largest unit that fits, with months counted as 30 days and years as 365.
 */
using System;

namespace Framework.Extensions
{
    public static class DateTimeExtension
    {
        public static TimeSpan RelativePast(this DateTime date)
        {
            return DateTime.Now - date;
        }

        public static string Translate(this TimeSpan past)
        {
            // A negative span, from a date in the future, also lands here as "just now".
            if (past.TotalMinutes < 1)
            {
                return "just now";
            }

            if (past.TotalHours < 1)
            {
                return Ago((int)past.TotalMinutes, "minute");
            }

            if (past.TotalDays < 1)
            {
                return Ago((int)past.TotalHours, "hour");
            }

            if (past.TotalDays < 30)
            {
                return Ago((int)past.TotalDays, "day");
            }

            if (past.TotalDays < 365)
            {
                // 45 days gives 45 / 30 = 1.5, truncated to "1 month ago".
                return Ago((int)(past.TotalDays / 30), "month");
            }

            return Ago((int)(past.TotalDays / 365), "year");
        }

        private static string Ago(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? "" : "s") + " ago";
        }
    }
}
