/*
 * Extension that truncates a date to midnight on the first day of its month.
 */
namespace NorraRen.SMM.Connector.Core.Helpers;

public static class DateTimeHelper
{
    public static DateTime MonthStart(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, 1);
    }
}
