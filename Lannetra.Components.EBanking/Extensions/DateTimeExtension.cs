using System;

namespace Lannetra.Components.EBanking.Extensions;

public static class DateTimeExtension
{

    /// <summary>
    /// The time of day is dropped. Each step moves one day in the sign of days and counts only days
    /// that EBankingHelper.IsWorkday accepts, and the start day itself is never counted. If
    /// IsWorkday rejects weekends, Friday plus 1 gives Monday and Monday minus 1 gives Friday. A
    /// days value of 0 returns the same date at midnight.
    /// </summary>
    public static DateTime AddWorkdays(this DateTime date, int days)
    {
        var start = new DateTime(date.Year, date.Month, date.Day);
        // The value is -1, 0 or 1. It gives the step direction and the amount taken off the
        // remaining count.
        var step = Math.Sign(days);
        while (days != 0)
        {
            start = start.AddDays(step);
            if (EBankingHelper.IsWorkday(start))
                days -= step;
        }
        return start.Date;
    }


}
