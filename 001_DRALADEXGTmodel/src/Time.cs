using System;

namespace GTLib
{
    /// <summary>
    /// Timeroutines used for SYG-III
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// Convert datetime to local time at winter time. Removes one hour if the local daytime is at daylightsaving
        /// </summary>
        /// <param name="time">Given datetime</param>
        /// <returns>Datetime at Winter time</returns>
        public static DateTime ToLocalWinterTime(DateTime time)
        {
            // ToLocalTime treats Unspecified Kind as UTC and returns Local unchanged. The one hour
            // shift is fixed, not read from the time zone.
            DateTime ret = time.ToLocalTime();
            if (ret.IsDaylightSavingTime())
                ret -= new TimeSpan(1, 0, 0);
            return ret;
        }

        /// <summary>
        /// Used in Hypsometer database where timestamps are without daylight saving.
        /// Returns 1 if the given time is in daylight saving time, otherwise 0
        /// </summary>
        /// <param name="time">Given datetime</param>
        /// <returns>1 at daylight saving time, otherwise 0</returns>
        public static int IsSummerTime(DateTime time)
        {
            return Convert.ToInt32(time.IsDaylightSavingTime());
        }

        /// <summary>
        /// Converts a MS DateTime to a Matlab Datenum datetime
        /// </summary>
        /// <param name="date">Given DateTime</param>
        /// <returns>String that represent Matlab Datenum</returns>
        public static string toMatlabDate(DateTime date)
        {
            // Year*365 plus (Year-1)/4 leap days by integer division. 2007-01-01 00:00 gives
            // 732555+501+1-14 = 733043, and noon adds 0.5. The value is printed 15 wide with 9
            // decimals.
            return string.Format("{0,15:F9}", date.Year * 365 + ((date.Year - 1) / 4) + date.DayOfYear - 14 + date.TimeOfDay.TotalHours / 24.0);
        }
    }
}
