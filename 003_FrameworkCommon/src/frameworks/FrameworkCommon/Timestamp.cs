/*
 * Clock in Unix seconds, shifted by TimestampCorrection. For example, a correction of 5 makes Now
 * report five seconds earlier.
 */
using System;

namespace Framework.Common
{
    public static class Timestamp
    {
        public static long TimestampCorrection;

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() - TimestampCorrection;
        }
    }
}
