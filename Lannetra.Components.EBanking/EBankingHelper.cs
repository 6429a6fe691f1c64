using System;
using System.Globalization;
using NLog;

namespace Lannetra.Components.EBanking;

/// <summary>
/// Easter and workday calculations.
/// </summary>
public static class EBankingHelper
{
    /// <summary>
    /// Calculates the date of easter based on a given year.
    /// </summary>
    /// <param name="year">The given year.</param>
    /// <returns>Tuple with the calculated easter dates</returns>
    public static (DateTime GoodFriday, DateTime EasterSunday, DateTime EasterMonday) CalculateEaster(int year)
    {
        // Gregorian Easter computus: lunarCycleYear is the year's place in the 19-year lunar
        // cycle.
        var lunarCycleYear = year % 19;
        var century = year / 100;
        // lunarCorrection and leapDayCorrection are the century corrections for the lunar cycle
        // and for skipped leap days.
        var lunarCorrection = (8 * century +
                    13) / 25 - 2;
        var leapDayCorrection = century - year / 400 -
                   2;
        // daysToFullMoon is the number of days from March 21 to the paschal full moon, in the
        // range 0 to 29.
        var daysToFullMoon =
            (19 * lunarCycleYear + (15 - lunarCorrection + leapDayCorrection) % 30) % 30;
        // Exceptions to the rule: 29 becomes 28 always, and 28 becomes 27 only when
        // lunarCycleYear is greater than 10, so the full moon never falls after April 18.
        if (daysToFullMoon == 28)
        {
            if (lunarCycleYear > 10)
            {
                daysToFullMoon = 27;
            }
        }
        else if (daysToFullMoon == 29)
        {
            daysToFullMoon = 28;
        }

        // daysToSunday is the number of days from the full moon forward to the next Sunday.
        var daysToSunday =
            (leapDayCorrection + 6 * daysToFullMoon + 2 * (year % 4) + 4 * (year % 7) +
             6) % 7;
        // Example for 2024: lunarCycleYear 10, daysToFullMoon 2, daysToSunday 4, day 28, which
        // gives March 31.
        var day = daysToFullMoon + daysToSunday + 22;
        var month = 3;

        // The day counts from March 1, so any value over 31 moves into April; for example, 35
        // becomes April 4.
        if (day > 31)
        {
            month++;
            day -= 31;
        }

        var easterSunday = new DateTime(year, month, day).Date;
        var goodFriday = easterSunday.AddDays(-2);
        var easterMonday = easterSunday.AddDays(1);

        return (goodFriday, easterSunday, easterMonday);
    }

    /// <summary>
    /// Checks if the given day is a workday.
    /// </summary>
    /// <param name="dayToCheck">Day to check for workday.</param>
    /// <returns>True if it's a workday, false otherwise.</returns>
    public static bool IsWorkday(DateTime dayToCheck)
    {
        // Weekends and fixed holidays: New Year, May 1, and December 25 and 26. No regional
        // holidays are checked.
        if (dayToCheck.DayOfWeek == DayOfWeek.Saturday
            || dayToCheck.DayOfWeek == DayOfWeek.Sunday
            || (dayToCheck.Month == 1 && dayToCheck.Day == 1)
            || (dayToCheck.Month == 5 && dayToCheck.Day == 1)
            || (dayToCheck.Month == 12 && dayToCheck.Day == 25)
            || (dayToCheck.Month == 12 && dayToCheck.Day == 26))
        {
            return false;
        }

        // Good Friday and Easter Monday always fall in March or April, so other months skip the
        // Easter calculation.
        if ((dayToCheck.Month != 3) && (dayToCheck.Month != 4))
        {
            return true;
        }

        var easter = CalculateEaster(dayToCheck.Year);
        return (dayToCheck.Date != easter.GoodFriday) && (dayToCheck.Date != easter.EasterMonday);
    }

    /// <summary>
    /// Get Minimum direct debit days of segment v2.
    /// The segment holds groups of direct debit type, sequence type, minimum lead days and cut-off time.
    /// One day is added when the cut-off time has already passed today.
    /// </summary>
    /// <param name="segmentStr">The segment string.</param>
    /// <param name="sequenceName">The sequence name.</param>
    /// <param name="cor1FromCore">Whether or not Cor1Transactions from CoreAccounts as well</param>
    /// <returns>Minimum direct debit days.</returns>
    public static int GetMinDirectDebitDaysOfSegmentV2(string segmentStr, string sequenceName, bool cor1FromCore)
    {
        // Items come in groups of four: type;sequence;minDays;cutoff as HHmmss. A trailing
        // incomplete group is ignored, and an empty string gives 0.
        var items = segmentStr.Split(';');
        int minDirectDebitDays = 0;
        for (int i = 0; i + 3 < items.Length; i += 4)
        {
            DirectDebitType directDebitType = (DirectDebitType)int.Parse(items[i]);
            DirectDebitSequenceType directDebitSequenceType = (DirectDebitSequenceType)int.Parse(items[i + 1]);
            var minDays = int.Parse(items[i + 2]);
            // ParseExact with time only gives today's date at that time, so it can be compared
            // directly with now.
            var cutOffTime = DateTime.ParseExact(items[i + 3], "HHmmss", CultureInfo.InvariantCulture);
            bool cutOffReached = cutOffTime < DateTime.Now;
            // && binds tighter than ||, so CoreCor1 matches whatever cor1FromCore is set to.
            if (cor1FromCore && directDebitType == DirectDebitType.Cor1 || !cor1FromCore && directDebitType == DirectDebitType.Core || directDebitType == DirectDebitType.CoreCor1)
            {
                switch (directDebitSequenceType)
                {
                    case DirectDebitSequenceType.FNAL_RCUR_FRST_OOFF:
                        // A later matching group overwrites an earlier one, so the last match
                        // wins. Example: minDays 2 with a cutoff already passed gives 3.
                        minDirectDebitDays = minDays + (cutOffReached ? 1 : 0);
                        break;
                    case DirectDebitSequenceType.FNAL_RCUR:
                        if (sequenceName == "FNAL" || sequenceName == "RCUR")
                        {
                            minDirectDebitDays = minDays + (cutOffReached ? 1 : 0);
                        }

                        break;
                    case DirectDebitSequenceType.FRST_OOFF:
                        if (sequenceName == "FRST" || sequenceName == "OOFF")
                        {
                            minDirectDebitDays = minDays + (cutOffReached ? 1 : 0);
                        }

                        break;
                    default:
                        // An unknown sequence code in a matching group throws instead of being
                        // skipped.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        return minDirectDebitDays;
    }

    /// <summary>
    /// Get Maximum direct debit days of segment v2.
    /// The segment holds groups of direct debit type, sequence type and maximum lead days.
    /// The first matching group gives the result.
    /// </summary>
    /// <param name="segmentStr">The segment string.</param>
    /// <param name="sequenceName">The sequence name.</param>
    /// <param name="cor1FromCore">Whether or not Cor1Transactions from CoreAccounts as well</param>
    /// <returns>Maximum direct debit days.</returns>
    public static int GetMaxDirectDebitDaysOfSegmentV2(string segmentStr, string sequenceName, bool cor1FromCore)
    {
        // Items come in groups of three. A trailing incomplete group is ignored, and an empty
        // string gives 0.
        var items = segmentStr.Split(';');
        for (int i = 0; i + 2 < items.Length; i += 3)
        {
            DirectDebitType directDebitType = (DirectDebitType)int.Parse(items[i]);
            DirectDebitSequenceType directDebitSequenceType = (DirectDebitSequenceType)int.Parse(items[i + 1]);
            var maxDays = int.Parse(items[i + 2]);
            if (cor1FromCore && directDebitType == DirectDebitType.Cor1 || !cor1FromCore && directDebitType == DirectDebitType.Core || directDebitType == DirectDebitType.CoreCor1)
            {
                switch (directDebitSequenceType)
                {
                    case DirectDebitSequenceType.FNAL_RCUR_FRST_OOFF:
                        // Unlike the minimum, the first matching group returns at once.
                        return maxDays;
                    case DirectDebitSequenceType.FNAL_RCUR:
                        if (sequenceName == "FNAL" || sequenceName == "RCUR")
                        {
                            return maxDays;
                        }

                        break;
                    case DirectDebitSequenceType.FRST_OOFF:
                        if (sequenceName == "FRST" || sequenceName == "OOFF")
                        {
                            return maxDays;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        // 0 means no group matched. Callers cannot tell this apart from a real maximum of 0.
        return 0;
    }

    private enum DirectDebitSequenceType
    {
        FNAL_RCUR_FRST_OOFF = 0,
        FNAL_RCUR = 1,
        FRST_OOFF = 2
    }

    private enum DirectDebitType
    {
        Core = 0,
        Cor1 = 1,
        CoreCor1 = 2
    }
}
