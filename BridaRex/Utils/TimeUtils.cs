/*
 * Converts between DateTime values and Unix timestamps in seconds, and formats a timestamp either
 * as a local date string or as translated relative-age text. Conversions to seconds truncate
 * fractions, and conversions back start from the epoch in UTC. The relative text sorts the age
 * into hours, days, weeks and months using TIMER_DEFS.
 */
using System;

namespace BridaRex.Utils
{
    public static class TimeUtils
    {
        public enum TIMER_DEFS
        {
            SECONDS_IN_MINUTE = 60,
            SECONDS_IN_HOUR = 3600,
            SECONDS_IN_DAY = 86400,
            SECONDS_IN_WEEK = 604800,
            /// <summary>
            /// A month here is 30 days of 86,400 seconds.
            /// </summary>
            SECONDS_IN_MONTH = 2592000
        }

        public enum FORMAT_TYPE
        {
            LOCAL_FORMAT,
            SPECIAL
        }

        public static long DateTimeToUnixTimestamp(DateTime value)
        {
            // ToUniversalTime treats a Local or Unspecified value as local time. The cast drops
            // fractional seconds, so 90.9 seconds after the epoch gives 90.
            return (long)(value.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        public static DateTime UnixTimeToLocalDateTime(double unixTimeStamp)
        {
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Adds the seconds in UTC first and then converts, so the result's Kind is Local.
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dtDateTime;
        }

        public static DateTime UnixTimeToDateTime(double unixTimeStamp)
        {
            System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(unixTimeStamp);
            // The result stays in UTC, with Kind Utc.
            return dtDateTime;
        }

        /// <summary>
        /// Time to compare server-issued expirations with: this machine's clock, in UTC when utc
        /// is set and local time otherwise.
        /// </summary>
        public static DateTime GetServerTime(bool utc)
        {
            return utc ? DateTime.UtcNow : DateTime.Now;
        }

        public static long CurrentUnixTimestamp()
        {
            System.TimeSpan span = (DateTime.UtcNow - new DateTime(1970, 1, 1));
            // The cast truncates, dropping fractional seconds.
            return (long)span.TotalSeconds;
        }

        public static string GetUnixTimeAsString(long value, FORMAT_TYPE type)
        {
            string time = "";

            if (type == FORMAT_TYPE.SPECIAL)
            {
                // Age in seconds. A timestamp at or after now gives 0 or less and falls through to
                // the recent text below.
                long span = DateTimeToUnixTimestamp(DateTime.Now) - value;

                if (span > 0)
                {
                    // Any positive age under an hour also reads as recent.
                    if (span < (int)TIMER_DEFS.SECONDS_IN_HOUR)
                    {
                        time = Translator.UATranslate("reciente");
                    }
                    else if (span < (int)TIMER_DEFS.SECONDS_IN_DAY)
                    {
                        if (span < (int)TIMER_DEFS.SECONDS_IN_HOUR * 2)
                        {
                            time = Translator.UATranslate("hace 1 hora");
                        }
                        else
                        {
                            // Integer division floors, so a span of 10,000 seconds gives 10,000 /
                            // 3,600 = 2 hours.
                            time = string.Format(Translator.UATranslate("hace {0} horas"), (int)(span / (int)TIMER_DEFS.SECONDS_IN_HOUR));
                        }
                    }
                    else if (span < (int)TIMER_DEFS.SECONDS_IN_WEEK)
                    {
                        if (span < (int)TIMER_DEFS.SECONDS_IN_DAY * 2)
                        {
                            time = Translator.UATranslate("hace 1 día");
                        }
                        else
                        {
                            // For example, 200,000 seconds is under a week and at least two days,
                            // so it gives 200,000 / 86,400 = 2 days.
                            time = string.Format(Translator.UATranslate("hace {0} días"), (int)(span / (int)TIMER_DEFS.SECONDS_IN_DAY));
                        }
                    }
                    else if (span < (int)TIMER_DEFS.SECONDS_IN_MONTH)
                    {
                        if ( span < (int)TIMER_DEFS.SECONDS_IN_WEEK * 2)
                        {
                            time = Translator.UATranslate("hace 1 semana");
                        }
                        else
                        {
                            time = string.Format(Translator.UATranslate("hace {0} semanas"), (int)(span / (int)TIMER_DEFS.SECONDS_IN_WEEK));
                        }
                    }
                    else
                    {
                        if (span < (int)TIMER_DEFS.SECONDS_IN_MONTH * 2)
                        {
                            time = Translator.UATranslate("hace 1 mes");
                        }
                        else
                        {
                            // For example, 10,000,000 seconds gives 10,000,000 / 2,592,000 = 3
                            // months. With no year bucket, older ages keep counting in months.
                            time = string.Format(Translator.UATranslate("hace {0} meses"), (int)(span / (int)TIMER_DEFS.SECONDS_IN_MONTH));
                        }
                    }
                }
                else
                {
                    time = Translator.UATranslate("reciente");
                }
            }
            else if (type == FORMAT_TYPE.LOCAL_FORMAT)
            {
                try
                {
                    // Uses DateTime.ToString with the current culture. An out-of-range timestamp
                    // throws in AddSeconds and leaves the empty string.
                    time = TimeUtils.UnixTimeToLocalDateTime(value).ToString();
                }
                catch (Exception) { }
            }
            // Any type other than the two handled returns an empty string.
            return time;
        }
    }
}
