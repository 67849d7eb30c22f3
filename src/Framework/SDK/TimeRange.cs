/*
 * Models a time-of-day span as a half-open interval, start inclusive and end exclusive, and offers
 * point and range containment, overlap tests, preset spans, duration and shifting. Both ends are
 * mutable through the setters and Offset.
 */
using System;

namespace TORSATRA.Framework.SDK
{
	public sealed class TimeRange
	{
		private TimeSpan startTime;
		private TimeSpan endTime;

		public TimeRange(TimeSpan startTime, TimeSpan endTime)
		{
			this.startTime = startTime;
			this.endTime = endTime;
		}

		public TimeSpan StartTime
		{
			get { return startTime; }
			set { startTime = value; }       
		}

		public TimeSpan EndTime
		{
			get { return endTime; }
			set { endTime = value; }       
		}

		/// <summary>
		/// WorkDay (8:00 to 17:00) contains 8:00 but not 17:00.
		/// </summary>
		public bool Contains(TimeSpan time)
		{
			return (time >= startTime && time < endTime);
		}

		/// <summary>
		/// The inner start must lie in [start, end) but the inner end may equal this end, so
		/// WorkDay contains Afternoon (12:00 to 17:00), while Afternoon does not contain
		/// LateAfternoon because 18:00 is past 17:00.
		/// </summary>
		public bool Contains(TimeRange timeRange)
		{
			return (
				(timeRange.StartTime >= startTime && timeRange.StartTime < endTime) &&
				(timeRange.EndTime >= startTime && timeRange.endTime <= endTime));
		}

		/// <summary>
		/// Covers three cases: this range spans b's start, this range spans b's end, or this range
		/// lies inside b. Ranges that only touch do not intersect: Morning (7 to 12) against
		/// Afternoon (12 to 17) fails all three tests.
		/// </summary>
		public bool Intersects(TimeRange b)
		{
			return (
				(this.startTime <= b.StartTime && this.endTime > b.StartTime)
				||
				(this.startTime < b.EndTime && this.endTime >= b.EndTime)
				||
				(this.startTime >= b.StartTime && this.endTime <= b.EndTime)
				);          
        }

		/// <summary>
		/// 8 am to 5 pm:
		/// </summary>
		public static TimeRange WorkDay
		{
			// Each preset getter builds a new instance, so changing one returned range never
			// affects later calls.
			get { return new TimeRange(new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0)); }
		}

		/// <summary>
		/// 6 am to 9 am:
		/// </summary>
		public static TimeRange EarlyMorning
		{
			get { return new TimeRange(new TimeSpan(6, 0, 0), new TimeSpan(9, 0, 0)); }
		}

		/// <summary>
		/// 7 am to 12 pm:
		/// </summary>
		public static TimeRange Morning
		{
			get { return new TimeRange(new TimeSpan(7, 0, 0), new TimeSpan(12, 0, 0)); }
		}

		/// <summary>
		/// 10am to 12pm
		/// </summary>
		public static TimeRange MidMorning
		{
			get { return new TimeRange(new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0)); }
		}

		/// <summary>
		/// 11am to 1pm
		/// </summary>
		public static TimeRange Lunchtime
		{
			get { return new TimeRange(new TimeSpan(11, 0, 0), new TimeSpan(13, 0, 0)); }
		}

		/// <summary>
		/// 12:00pm to 5:00pm:
		/// </summary>
		public static TimeRange Afternoon
		{
			get { return new TimeRange(new TimeSpan(12, 0, 0), new TimeSpan(17, 0, 0)); }
		}

		/// <summary>
		/// 3pm to 6pm:
		/// </summary>
		public static TimeRange LateAfternoon
		{
			get { return new TimeRange(new TimeSpan(15, 0, 0), new TimeSpan(18, 0, 0)); }
		}

		/// <summary>
		/// 6pm to 9pm
		/// </summary>
		public static TimeRange Evening
		{
			get { return new TimeRange(new TimeSpan(18, 0, 0), new TimeSpan(21, 0, 0)); }
		}

		public static TimeSpan Min(TimeSpan a,
		                           TimeSpan b)
		{
			return (a < b? a : b);
		}

		public static TimeSpan Max(TimeSpan a,
		                           TimeSpan b)
		{
			return (a > b? a : b);
		}

		public int DurationMinutes
		{
			get
			{
				// The cast drops fractional minutes, so 90 seconds gives 1. An end before the
				// start gives a negative value.
				return (int)endTime.Subtract (startTime).TotalMinutes;
			}
		}

		/// <summary>
		/// Both ends move by the same amount, so the duration is kept. Times are not wrapped at 24
		/// hours.
		/// </summary>
		public void Offset (TimeSpan timeSpan)
		{
			startTime = startTime.Add (timeSpan);
			endTime = endTime.Add (timeSpan);
		}
	}
}
