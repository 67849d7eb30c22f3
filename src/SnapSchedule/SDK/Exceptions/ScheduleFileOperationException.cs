/*
 * Exception type that carries a message and can wrap the exception that caused it.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Exceptions
{
    public class ScheduleFileOperationException : Exception
    {
        public ScheduleFileOperationException(string message) : base(message) { }
        /// <summary>
        /// The caught cause is kept as InnerException.
        /// </summary>
        public ScheduleFileOperationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
