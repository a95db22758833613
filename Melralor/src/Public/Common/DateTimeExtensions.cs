/*
 * Extension methods that compare nullable DateTime values by calendar day only. When both values
 * are null they count as equal: the "or equals" and Equals variants return true, and the strict
 * Before and After variants return false. When exactly one value is null, every comparison returns
 * false. As a result, NotEqualsIgnoreTimePart returns true in that case. When both values are
 * present, each is cut to midnight before comparing, so 9 a.m. and 3 p.m. on the same day count as
 * equal.
 */
using System;

namespace Melralor.Public.Common
{
    public static class DateTimeExtensions
    {
        public static bool BeforeOrEqualsIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && dateTime2.HasValue)
            {
                // Trim drops the time of day, so only the date parts are compared.
                DateTime first = dateTime1.Value.Trim(TimeSpan.TicksPerDay);
                DateTime second = dateTime2.Value.Trim(TimeSpan.TicksPerDay);
                if (first <= second)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool BeforeIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && dateTime2.HasValue)
            {
                DateTime first = dateTime1.Value.Trim(TimeSpan.TicksPerDay);
                DateTime second= dateTime2.Value.Trim(TimeSpan.TicksPerDay);
                // A strict comparison, so two times on the same day return false.
                if (first < second)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AfterOrEqualsIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && dateTime2.HasValue)
            {
                DateTime first = dateTime1.Value.Trim(TimeSpan.TicksPerDay);
                DateTime second = dateTime2.Value.Trim(TimeSpan.TicksPerDay);
                // Same-day values pass, because the trimmed values are equal.
                if (first >= second)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AfterIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && dateTime2.HasValue)
            {
                DateTime first = dateTime1.Value.Trim(TimeSpan.TicksPerDay);
                DateTime second = dateTime2.Value.Trim(TimeSpan.TicksPerDay);
                if (first > second)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool EqualsIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }
            if (dateTime1.HasValue && !dateTime2.HasValue)
            {
                return false;
            }
            if (!dateTime1.HasValue && dateTime2.HasValue)
            {
                return false;
            }
            if (dateTime1.HasValue && dateTime2.HasValue)
            {
                DateTime first = dateTime1.Value;
                // Uses DateTime.Date instead of Trim; the day is compared in the same way.
                if (first.Date == dateTime2.Value.Date)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both null gives false; exactly one null gives true, since EqualsIgnoreTimePart returns
        /// false in that case.
        /// </summary>
        public static bool NotEqualsIgnoreTimePart(this DateTime? dateTime1, DateTime? dateTime2)
        {
            return !(dateTime1.EqualsIgnoreTimePart(dateTime2));
        }

        /// <summary>
        /// Rounds ticks down to a multiple of roundTicks. With TicksPerDay, a value 10.5 days of
        /// ticks from the epoch becomes exactly 10 days, which is midnight. The result has
        /// DateTimeKind.Unspecified. DateTime comparisons use ticks only, so the kind does not
        /// affect the comparisons above.
        /// </summary>
        static DateTime Trim(this DateTime date, long roundTicks)
        {
            return new DateTime(date.Ticks - date.Ticks % roundTicks);
        }
    }
}
