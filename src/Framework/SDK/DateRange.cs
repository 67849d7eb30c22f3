using System;
using System.Collections.Generic;

namespace TORSATRA.Framework.SDK
{
    /// <summary>
    /// Provides period calculating object and static property
    /// to return commonly used time periods
    /// </summary>
    public sealed class DateRange
    {
        #region private members

        private DateTime startDate;
        private DateTime endDate;

        #endregion

        #region ctors

        /// <summary>
        /// Constructs a new DateRange instance.
        /// </summary>
        public DateRange(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;
        }

        /// <summary>
        /// Constructs a new DateRange instance.
        /// </summary>
        public DateRange(DateTime startDate, int days)
        {
            this.startDate = startDate;
            // days counts both ends, so 7 days starting on the 1st end on the 7th. With days equal
            // to 0, the end falls one day before the start.
            this.endDate = startDate.AddDays(days - 1);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns the startdate of this DateRange instance
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        /// <summary>
        /// Returns the enddate of this DateRange instance
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
            }
        }

        /// <summary>
        /// Indicates if the comparison range overlaps
        /// this DateRange instance or if either
        /// range contains the other.
        /// </summary>
        public bool Intersects(DateRange dateRange)
        {
            // Inclusive comparisons mean ranges that only share an endpoint count here. A range
            // that encloses the other is caught through the Contains checks.
            return (this.StartDate >= dateRange.StartDate &&
                this.StartDate <= dateRange.EndDate)
                 ||
                 (this.EndDate >= dateRange.StartDate &&
                 this.EndDate <= dateRange.EndDate)
                 ||
                 (this.Contains(dateRange))
                 ||
                (dateRange.Contains(this));
        }

        /// <summary>
        /// Indicates if the comparison range is
        /// within this DateRange instance.
        /// Both ranges can use same date values.
        /// </summary>
        public bool Contains(DateRange dateRange)
        {
            // An inner range whose start equals its end is reported as contained when it lies
            // inside this one. For example, Today is contained in ThisWeek.
            return (this.StartDate <= dateRange.StartDate
                && this.endDate >= dateRange.EndDate);
        }

        /// <summary>
        /// Indicates if the comparison date value
        /// is contained within this DateRange
        /// instance.
        /// </summary>
        public bool Contains(DateTime date)
        {
            return (this.StartDate <= date
                && this.endDate >= date);
        }


        /// <summary>
        /// Offsets the start and end date by the number 
        /// of days
        /// </summary>
        public void OffsetDays(int days)
        {
            this.startDate = this.startDate.AddDays(days);
            this.endDate = this.endDate.AddDays(days);
        }

        /// <summary>
        /// Gets the number of days between the start
        /// and end date of this DateRange instance.
        /// </summary>
        public int DurationDays()
        {
            // Both dates are included in a range, so this is one less than the number of days
            // covered. A range from the 1st to the 7th gives 6.
            return this.endDate.Subtract(this.startDate).Days;
        }

        /// <summary>
        /// Gets the whole minutes between the start and end date of this DateRange instance.
        /// </summary>
        public int DurationMinutes()
        {
            return (int)this.endDate.Subtract(this.startDate).TotalMinutes;
        }

        /// <summary>
        /// Gets the overlap of two ranges: the later start and the earlier end. Ranges that do
        /// not overlap give a zero-length range at the later start.
        /// </summary>
        public static DateRange Intersection(DateRange a, DateRange b)
        {
            DateTime start = (a.StartDate > b.StartDate) ? a.StartDate : b.StartDate;
            DateTime end = (a.EndDate < b.EndDate) ? a.EndDate : b.EndDate;
            return new DateRange(start, (end > start) ? end : start);
        }

        /// <summary>
        /// Gets the day number of a date: whole days since 1900-01-01, the base date of stored
        /// times. The time of day is ignored.
        /// </summary>
        public static int DateToDaysOffset(DateTime date)
        {
            return (int)date.Date.Subtract(new DateTime(1900, 1, 1)).TotalDays;
        }

        #endregion

        #region commonly used date periods

        /// <summary>
        /// Gets a report period for today
        /// </summary>
        public static DateRange Today
        {
            get
            {
                return new DateRange(DateTime.Today, DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for tommorow
        /// </summary>
        public static DateRange Tomorrow
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(1), DateTime.Today.AddDays(1));
            }
        }

        private static DayOfWeek WeekEndDay(DayOfWeek weekStartDay)
        {
            if (weekStartDay == DayOfWeek.Sunday)
            {
                return DayOfWeek.Saturday;
            }
            else
            {
                // The week ends on the day before it starts. A Monday start gives Sunday, and
                // Sunday (0) is handled separately to avoid -1.
                return (DayOfWeek)(weekStartDay - 1);
            }
        }

        /// <summary>
        /// Gets a report period for this week
        /// </summary>
        public static DateRange ThisWeek()
        {
            return ThisWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Gets a report period for this week
        /// </summary>
        public static DateRange ThisWeek(DayOfWeek weekStartDay)
        {
            // This is the count of days back to the most recent week start, in the range 0 to 6.
            // If today is Tuesday and the week starts Thursday, 2 - 4 = -2, and adding 7 gives 5.
            int offsetDaysToStart = DateTime.Today.DayOfWeek - weekStartDay;
            if (offsetDaysToStart < 0)
            {
                offsetDaysToStart += 7;
            }

            // This is the count of days forward to the week end, in the range 0 to 6. The start
            // and end offsets always add up to 6, so the range spans seven dates.
            int offsetDaysToEnd = (int)WeekEndDay(weekStartDay) - (int)DateTime.Today.DayOfWeek;
            if (offsetDaysToEnd < 0)
            {
                offsetDaysToEnd += 7;
            }

            return new DateRange(DateTime.Today.AddDays(-1 * offsetDaysToStart),
            DateTime.Today.AddDays(offsetDaysToEnd));
        }

        /// <summary>
        /// Gets a report period for this month
        /// </summary>
        public static DateRange ThisMonth
        {
            get
            {
                // Subtracting Day - 1 lands on the 1st. Adding a month and stepping back one day
                // gives the last day, which handles 28, 29, 30 and 31 day months.
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day),
                    DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(1).AddDays(-1));
            }
        }

        /// <summary>
        /// Gets a report period for this quarter
        /// </summary>
        public static DateRange ThisQuarter
        {
            get
            {
                int startMonth;
                int endMonth;

                if (DateTime.Today.Month <= 3)
                {
                    startMonth = 1;
                    endMonth = 3;
                }
                else if (DateTime.Today.Month <= 6)
                {
                    startMonth = 4;
                    endMonth = 6;
                }
                else if (DateTime.Today.Month <= 9)
                {
                    startMonth = 7;
                    endMonth = 9;
                }
                else
                {
                    startMonth = 10;
                    endMonth = 12;
                }

                return new DateRange(
                    new DateTime(DateTime.Today.Year, startMonth, 1),
                    new DateTime(DateTime.Today.Year, endMonth, DateTime.DaysInMonth(DateTime.Today.Year, endMonth)));
            }
        }

        /// <summary>
        /// Gets a report period for this year
        /// </summary>
        public static DateRange ThisYear
        {
            get
            {
                return new DateRange(new DateTime(DateTime.Today.Year, 1, 1),
                    new DateTime(DateTime.Today.Year, 12, 31));
            }
        }

        /// <summary>
        /// Gets a report period for yesterday
        /// </summary>
        public static DateRange Yesterday
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));
            }
        }

        /// <summary>
        /// Gets a report period for week to date
        /// </summary>
        public static DateRange WeekToDate()
        {
            return WeekToDate(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Gets a report period for week to date
        /// </summary>
        public static DateRange WeekToDate(DayOfWeek weekStartDay)
        {
            DateRange period = ThisWeek(weekStartDay);
            period.EndDate = DateTime.Today;
            return period;
        }

        /// <summary>
        /// Gets a report period for month to date
        /// </summary>
        public static DateRange MonthToDate
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.Day), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for year to date
        /// </summary>
        public static DateRange YearToDate
        {
            get
            {
                // Subtracting DayOfYear - 1 lands on 1 January.
                return new DateRange(DateTime.Today.AddDays(1 - DateTime.Today.DayOfYear), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for last week
        /// </summary>
        public static DateRange LastWeek()
        {
            return LastWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Gets a report period for last week
        /// </summary>
        public static DateRange LastWeek(DayOfWeek weekStartDay)
        {
            DateRange period = ThisWeek(weekStartDay);
            period.OffsetDays(-7);
            return period;
        }

        /// <summary>
        /// Gets a report period for last month
        /// </summary>
        public static DateRange LastMonth
        {
            get
            {
                int startMonth;
                int endMonth;

                // The variable names are swapped: startMonth holds the previous month and endMonth
                // holds its year. In January this gives December of the prior year.
                startMonth = DateTime.Today.Month == 1
                                     ? 12 : DateTime.Today.AddMonths(-1).Month;
                endMonth = DateTime.Today.Month == 1
                                     ? DateTime.Today.Year - 1 : DateTime.Today.Year;

                return new DateRange(
                    new DateTime(endMonth, startMonth, 1),
                    new DateTime(endMonth, startMonth, DateTime.DaysInMonth(endMonth, startMonth)));

            }
        }

        /// <summary>
        /// Gets a report period for last quarter
        /// </summary>
        public static DateRange LastQuarter
        {
            get
            {
                int startMonth;
                int endMonth;
                int year;

                if (DateTime.Today.Month <= 3)
                {
                    year = DateTime.Today.Year - 1;
                    startMonth = 10;
                    endMonth = 12;
                }
                else if (DateTime.Today.Month <= 6)
                {
                    year = DateTime.Today.Year;
                    startMonth = 1;
                    endMonth = 3;
                }
                else if (DateTime.Today.Month <= 9)
                {
                    year = DateTime.Today.Year;
                    startMonth = 4;
                    endMonth = 6;
                }
                else
                {
                    year = DateTime.Today.Year;
                    startMonth = 7;
                    endMonth = 9;
                }

                return new DateRange(
                    new DateTime(year, startMonth, 1),
                    new DateTime(year, endMonth, DateTime.DaysInMonth(year, endMonth)));

            }
        }

        /// <summary>
        /// Gets a report period for last year
        /// </summary>
        public static DateRange LastYear
        {
            get
            {
                return new DateRange(new DateTime(DateTime.Today.Year - 1, 1, 1),
                    new DateTime(DateTime.Today.Year - 1, 12, 31));
            }
        }

        /// <summary>
        /// Gets a report period for last 30 days
        /// </summary>
        public static DateRange Last30Days
        {
            get
            {
                // These ranges include both ends, so Last30Days covers 31 dates: today and the 30
                // days before it. The same holds for the 45, 60 and 90 day versions.
                return new DateRange(DateTime.Today.AddDays(-30), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for last 45 days
        /// </summary>
        public static DateRange Last45Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-45), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for last 60 days
        /// </summary>
        public static DateRange Last60Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-60), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for last 90 days
        /// </summary>
        public static DateRange Last90Days
        {
            get
            {
                return new DateRange(DateTime.Today.AddDays(-90), DateTime.Today);
            }
        }

        /// <summary>
        /// Gets a report period for quarter to date
        /// </summary>
        public static DateRange QuarterToDate
        {
            get
            {
                DateRange period = MonthToDate;

                // Months 1, 4, 7 and 10 give a remainder of 1 and already start a quarter. A
                // remainder of 2 steps back one month, and 0 (months 3, 6, 9, 12) steps back two.
                switch (period.StartDate.Month % 3)
                {
                    case 2:
                        period.StartDate = period.StartDate.AddMonths(-1);
                        break;
                    case 0:
                        period.StartDate = period.StartDate.AddMonths(-2);
                        break;
                }
                return period;
            }
        }

        /// <summary>
        /// Gets a report period for the next 7 days
        /// </summary>
        public static DateRange Next7Days
        {
            get
            {
                // Both ends are included, so this covers eight dates, from today through the same
                // weekday next week.
                return new DateRange(DateTime.Today, DateTime.Today.AddDays(7));
            }
        }

        /// <summary>
        /// Gets a report period for next week
        /// </summary>
        public static DateRange NextWeek()
        {
            return NextWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Gets a report period for next week
        /// </summary>
        public static DateRange NextWeek(DayOfWeek weekStartDay)
        {
            DateRange period = ThisWeek(weekStartDay);
            period.OffsetDays(7);
            return period;
        }

        /// <summary>
        /// Gets a report period for net month
        /// </summary>
        public static DateRange NextMonth
        {
            get
            {
                int startMonth;
                int endMonth;

                // startMonth is the following month and endMonth is its year, so December rolls
                // over to January of the next year.
                startMonth = DateTime.Today.Month == 12
                                     ? 1 : DateTime.Today.AddMonths(1).Month;
                endMonth = DateTime.Today.Month == 12
                                     ? DateTime.Today.Year + 1 : DateTime.Today.Year;

                return new DateRange(
                    new DateTime(endMonth, startMonth, 1),
                    new DateTime(endMonth, startMonth, DateTime.DaysInMonth(endMonth, startMonth)));



            }
        }

        /// <summary>
        /// Gets a report period for the remainder of this week
        /// </summary>
        public static DateRange RemainderOfWeek()
        {
            return RemainderOfWeek(DayOfWeek.Sunday);
        }

        /// <summary>
        /// Gets a report period for the remainder of this week
        /// </summary>
        public static DateRange RemainderOfWeek(DayOfWeek weekStartDay)
        {
            DateRange period = ThisWeek(weekStartDay);
            period.StartDate = DateTime.Today;
            return period;
        }

        /// <summary>
        /// Gets a report period for the remainder of this month
        /// </summary>
        public static DateRange RemainderOfMonth
        {
            get
            {
                DateTime firstMonthDay = DateTime.Today.AddMonths(1);
                // firstMonthDay is a date one month ahead, not a first day. Subtracting its Day
                // steps back to the last day of the current month. From 31 January, AddMonths
                // gives 28 or 29 February, which still lands on 31 January.
                return new DateRange(DateTime.Today, firstMonthDay.AddDays(-firstMonthDay.Day));
            }
        }

        /// <summary>
        /// Gets a report period for the remainder of this quarter
        /// </summary>
        public static DateRange RemainderOfQuarter
        {
            get
            {
                DateTime end;

                if (DateTime.Today.Month <= 3)
                {
                    end = new DateTime(DateTime.Today.Year, 3, 31);
                }
                else if (DateTime.Today.Month <= 6)
                {
                    end = new DateTime(DateTime.Today.Year, 6, 30);
                }
                else if (DateTime.Today.Month <= 9)
                {
                    end = new DateTime(DateTime.Today.Year, 9, 30);
                }
                else
                {
                    end = new DateTime(DateTime.Today.Year, 12, 31);
                }

                return new DateRange(DateTime.Today, end);
            }
        }

        /// <summary>
        /// Gets a report period for the remainder of this year
        /// </summary>
        public static DateRange RemainderOfYear
        {
            get
            {
                return new DateRange(DateTime.Today, new DateTime(DateTime.Today.Year, 12, 31));
            }
        }

        /// <summary>
        /// Get the next occurrence of the week day
        /// after today
        /// </summary>
        public static DateTime Next(DayOfWeek day)
        {
            // WeekEndDay(day) + 1 comes back to day, so the result is 1 to 7 days ahead. When
            // today is already that weekday, the date returned is a week later, never today.
            int offsetDays = (int)WeekEndDay(day) - (int)DateTime.Today.DayOfWeek;
            if (offsetDays < 0)
            {
                offsetDays += 7;
            }
            return DateTime.Today.AddDays(offsetDays + 1);
        }

        /// <summary>
        /// Gets all DateTimes that are in between the start
        /// and end dates.
        /// </summary>
        public List<DateTime> GetAllDates()
        {
            List<DateTime> allDates = new List<DateTime>();

            // Dates step by whole days from the start, so a time component on the start carries
            // into every entry. An end before the start gives an empty list.
            for (DateTime date = this.startDate; date <= this.endDate; date = date.AddDays(1))
            {
                allDates.Add(date);
            }
            return allDates;
        }

        #endregion
    }
}
