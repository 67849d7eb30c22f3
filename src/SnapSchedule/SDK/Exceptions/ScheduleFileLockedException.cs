/*
 * Exception type that carries only a message, handed to the base Exception.
 */
namespace TORSATRA.SnapSchedule.SDK.Exceptions
{
	using System;

	public class ScheduleFileLockedException : Exception
	{
		public ScheduleFileLockedException(string message)
			: base(message)
		{
		}
	}
}
