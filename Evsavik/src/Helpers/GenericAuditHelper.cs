/*
 * Computes calendar period boundaries from the device's local clock and steps dates by day, week,
 * month, quarter or year. Each boundary getter recomputes from DateTime.Now on every call, so a
 * start and an end taken in separate calls can fall in different periods if a period changes
 * between them. GetRecurrentDate maps a one-letter code to private adders, which pass a null start
 * through unchanged. The month-based adders keep a date that sits on its month's last day on the
 * last day of the target month. The class holds no fields; Instance is a shared object for
 * callers.
 */
using System;

namespace Evsavik.Helpers
{
    public class GenericAuditHelper
    {
        public DateTime GetStartDateOfWeek()
        {
            var initialDate = DateTime.Now;
            // DayOfWeek numbers Sunday 0 and Monday 1, so Sunday gives -1, which is wrapped to 6
            // below; Wednesday gives 2.
            int delta = initialDate.DayOfWeek - DayOfWeek.Monday;
            if (delta < 0)
            {
                delta += 7;
            }
            // Built from Now, so the result keeps the current time of day rather than midnight: on
            // a Wednesday at 14:30 it returns the preceding Monday at 14:30.
            var monday = DateTime.Now.AddDays(-delta);
            var sunday = monday.AddDays(6);
            return monday;
        }

        public  DateTime GetEndDateOfWeek()
        {
            var initialDate = DateTime.Now;
            int delta = initialDate.DayOfWeek - DayOfWeek.Monday;
            if (delta < 0)
            {
                delta += 7;
            }
            var monday = DateTime.Now.AddDays(-delta);
            // Six days after that Monday is the Sunday ending the week, again at the current time
            // of day.
            var sunday = monday.AddDays(6);
            return sunday;
        }

        public DateTime GetStartDateOfMonth()
        {
            DateTime firstDayOfTheMonth;
            DateTime lastDayOfTheMonth;
            //this gives us today
            var currentDate = DateTime.Now;

            //set it to the first day of the current month
            firstDayOfTheMonth =
                new DateTime(currentDate.Year, currentDate.Month, 1);


            //now we find last day of the month too
            lastDayOfTheMonth =
                firstDayOfTheMonth.AddMonths(1).AddDays(-1);
            // Midnight on the first day of the current month.
            return firstDayOfTheMonth;
        }

        public DateTime GetEndDateOfMonth()
        {
            DateTime firstDayOfTheMonth;
            DateTime lastDayOfTheMonth;
            //this gives us today
            var currentDate = DateTime.Now;

            //set it to the first day of the current month
            firstDayOfTheMonth =
                new DateTime(currentDate.Year, currentDate.Month, 1);

            //now we find last day of the month too
            lastDayOfTheMonth =
                firstDayOfTheMonth.AddMonths(1).AddDays(-1);
            // The first of next month minus one day lands on the last day whatever the month's
            // length. In February 2024 that is March 1 minus a day, February 29, at midnight.
            return lastDayOfTheMonth;
        }


        public  DateTime GetStartDateOfYear()
        {
            int year = DateTime.Now.Year;
            DateTime firstDay = new DateTime(year, 1, 1);

            DateTime lastDay = new DateTime(year, 12, 31);
            return firstDay;

        }
        public  DateTime GetEndDateOfYear()
        {
            int year = DateTime.Now.Year;
            DateTime firstDay = new DateTime(year, 1, 1);
            DateTime lastDay = new DateTime(year, 12, 31);
            // Midnight at the start of December 31, so a timestamp later that day compares greater
            // than this value.
            return lastDay;

        }

        public DateTime GetStartDateOfThisQuarter()
        {
            var today = DateTime.Now;
            // Integer division puts months 1 to 3 in quarter 1, 4 to 6 in quarter 2 and so on: May
            // gives (5 - 1) / 3 + 1 = 2.
            int currentQuarterNumber = (today.Month - 1) / 3 + 1;
            // The quarter's first month is (quarter - 1) * 3 + 1, so quarter 2 starts on April 1.
            var firstDayOfQuarter = new DateTime(today.Year, (currentQuarterNumber - 1) * 3 + 1, 1);
            var lastDayOfQuarter = firstDayOfQuarter.AddMonths(3).AddDays(-1);
            return firstDayOfQuarter;
        }
        public DateTime GetEndDateOfThisQuarter()
        {
            var today = DateTime.Now;
            int currentQuarterNumber = (today.Month - 1) / 3 + 1;
            var firstDayOfQuarter = new DateTime(today.Year, (currentQuarterNumber - 1) * 3 + 1, 1);
            // The first of the next quarter minus one day: for quarter 2, July 1 minus a day gives
            // June 30.
            var lastDayOfQuarter = firstDayOfQuarter.AddMonths(3).AddDays(-1);
            return lastDayOfQuarter;
        }


        /// <summary>
        /// Moves start by count periods of the given code: d days, w weeks, m months, q quarters, y
        /// years. A negative count moves backward. Any other code, including null, returns start
        /// unchanged, and a null start stays null.
        /// </summary>
        public DateTime? GetRecurrentDate(DateTime? start, int count, string type)
        {
            switch (type)
            {
                case "d":
                    return AddDays(start, count);
                case "w":
                    return AddWeeks(start, count);
                case "m":
                    return AddMonths(start, count);
                case "q":
                    return AddQuarters(start, count);
                case "y":
                    return AddYears(start, count);
                default:
                    return start;
            }
        }

        public static readonly GenericAuditHelper Instance = new GenericAuditHelper();

        private DateTime? AddDays(DateTime? start, int count)
        {
            if (start != null)
            {
                return start?.AddDays(count);
            }
            return start;
        }

        private DateTime? AddWeeks(DateTime? start, int count)
        {
            if (start != null)
            {
                // A week is exactly 7 days, so 2 weeks from a Tuesday is the Tuesday 14 days
                // later.
                count = count * 7;
                return start?.AddDays(count);
            }
            return start;
        }

        private DateTime? AddMonths(DateTime? start, int count)
        {
            if (start != null)
            {
                var daysOriginal = DateTime.DaysInMonth(start?.Year ?? 0, start?.Month ?? 0);
                DateTime? dateTime = start?.AddMonths(count);
                // Only a start on its month's last day is snapped. February 28, 2023 plus one
                // month gives March 28 from AddMonths, which then moves to March 31. A January 31
                // start is already clamped by AddMonths to the end of February, so the snap leaves
                // it there.
                if (start?.Day == daysOriginal)
                {
                    var daysNew = DateTime.DaysInMonth(dateTime.Value.Year, dateTime.Value.Month);
                    // Rebuilt from date parts down to seconds, so the milliseconds and
                    // DateTimeKind of start are not carried over.
                    dateTime = new DateTime(dateTime.Value.Year, dateTime.Value.Month, daysNew, dateTime.Value.Hour, dateTime.Value.Minute, dateTime.Value.Second);
                }

                return dateTime;
            }
            return start;

        }

        private DateTime? AddQuarters(DateTime? start, int count)
        {
            if (start != null)
            {
                // A quarter is three calendar months, followed by the same last-day snap: November
                // 30 plus one quarter gives February 28 or 29.
                var monthsAdded = count * 3;
                var daysOriginal = DateTime.DaysInMonth(start?.Year ?? 0, start?.Month ?? 0);
                DateTime? dateTime = start?.AddMonths(monthsAdded);
                if (start?.Day == daysOriginal)
                {
                    var daysNew = DateTime.DaysInMonth(dateTime.Value.Year, dateTime.Value.Month);
                    dateTime = new DateTime(dateTime.Value.Year, dateTime.Value.Month, daysNew, dateTime.Value.Hour, dateTime.Value.Minute, dateTime.Value.Second);
                }
                return dateTime;
            }
            return start;
        }

        private DateTime? AddYears(DateTime? start, int count)
        {
            if (start != null)
            {
                var daysOriginal = DateTime.DaysInMonth(start?.Year??0, start?.Month ?? 0);
                DateTime? dateTime = start?.AddYears(count);
                // This matters around leap years: February 28, 2023 plus one year snaps to
                // February 29, 2024, and February 29, 2024 gives February 28, 2025.
                if (start?.Day == daysOriginal)
                {
                    var daysNew = DateTime.DaysInMonth(dateTime.Value.Year, dateTime.Value.Month);
                    dateTime = new DateTime(dateTime.Value.Year, dateTime.Value.Month, daysNew, dateTime.Value.Hour, dateTime.Value.Minute, dateTime.Value.Second);
                }

                return dateTime;
            }
            return start;
        }
    }
}
