/*
 * Converts between local DateTime values and Java time, the millisecond count since the UTC 1970
 * epoch, going through UTC both ways so the offset is applied once.
 */
using System;

namespace ixvatro.component
{
    /// <summary>
    /// Java 时间（1970-01-01 UTC 起的毫秒数）与本地时间的转换
    /// </summary>
    public static class DateHelper
    {
        private static readonly DateTime JavaEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long LocaTimeTojavaDate(DateTime time)
        {
            // A DateTime of Unspecified kind is treated as local by ToUniversalTime; the cast
            // drops fractions, so 1500.7 ms becomes 1500.
            return (long)(time.ToUniversalTime() - JavaEpoch).TotalMilliseconds;
        }

        public static DateTime JavaDateToLocaTime(long javaDate)
        {
            // For example, 1000 gives 00:00:01 UTC on the epoch day, shifted to the machine's
            // zone.
            return JavaEpoch.AddMilliseconds(javaDate).ToLocalTime();
        }
    }
}
