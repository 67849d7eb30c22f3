namespace TORSATRA.Framework.SDK
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Converts durations, numbers and times to and from text. A duration is a whole number of
	/// minutes throughout the SDK.
	/// </summary>
	internal static class Formatter
	{
		#region Durations

		internal static double DurationToHours(int duration)
		{
			return duration / 60.0;
		}

		internal static double DurationToDays(int duration)
		{
			return duration / 1440.0;
		}

		internal static TimeSpan DurationToTimeSpan(int duration)
		{
			return TimeSpan.FromMinutes(duration);
		}

		internal static int TimeSpanToDuration(TimeSpan timeSpan)
		{
			return (int)timeSpan.TotalMinutes;
		}

		internal static int HoursToDuration(int hours)
		{
			return hours * 60;
		}

		#endregion

		#region Text

		/// <summary>
		/// Hours with up to two decimals, such as "8.5".
		/// </summary>
		internal static string FormatHours(TimeSpan timeSpan)
		{
			return timeSpan.TotalHours.ToString("0.##", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// A short time of day, such as "8:00 AM".
		/// </summary>
		internal static string FormatShortTime(DateTime dateTime)
		{
			return dateTime.ToString("h:mm tt", CultureInfo.InvariantCulture);
		}

		internal static string FormatDateTime(DateTime dateTime)
		{
			return dateTime.ToString(CultureInfo.CurrentCulture);
		}

		internal static string FormatTime(TimeSpan timeSpan)
		{
			return timeSpan.ToString();
		}

		/// <summary>
		/// Plain digits with no grouping, since codes are built from it ("EMP" + 42).
		/// </summary>
		internal static string FormatInteger(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		internal static string FormatDouble(double value)
		{
			return value.ToString(CultureInfo.CurrentCulture);
		}

		internal static string FormatDecimal(decimal value)
		{
			return value.ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Parses an integer; value is 0 when the text does not parse.
		/// </summary>
		internal static bool StringToInteger(string text, out int value)
		{
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Parses a number written in the invariant culture, such as a version "5"; text that
		/// does not parse gives 0.
		/// </summary>
		internal static double StringToSystemDouble(string text)
		{
			double value;
			double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		#endregion
	}
}
