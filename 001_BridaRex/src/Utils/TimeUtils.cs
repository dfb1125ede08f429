using System;

namespace BridaRex.Utils
{
    public static class TimeUtils
    {

        public enum TIMER_DEFS
        {
            SECONDS_IN_MINUTE = 60,
            SECONDS_IN_HOUR = (60 * 60),
            SECONDS_IN_DAY = (24 * 60 * 60)

        }

        /// <summary>
        /// Converts a datetime to unix timestamp
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static long ToUnixTimestamp(this DateTime value)
        {
            // ToUniversalTime treats a DateTime of Unspecified kind as local time. Truncation goes
            // toward zero, so 00:00:01.9 UTC on the epoch day gives 1.
            return (long)Math.Truncate(value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
        }

        /// <summary>
        /// Retrieves the current system time in UTC as a unix timestamp
        /// </summary>
        /// <returns></returns>
        public static long CurrentUnixTimestamp()
        {
            TimeSpan nowTs = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1));
            // The cast drops fractional seconds, the same as Math.Truncate above.
            return (long)nowTs.TotalSeconds;
        }





    }
}
