/*
 * Extension that returns midnight on day 1 of the given date's month; the time is dropped and Kind
 * becomes Unspecified.
 */
using System;

namespace NorraRen.SMM.Connector.Core.Helpers
{
    public static class DateTimeHelper
    {
        public static DateTime MonthStart(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

      
    }
}
