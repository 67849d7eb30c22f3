/*
 * Exception type that carries a message and can wrap an inner exception; both constructors pass
 * their arguments straight to Exception.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Exceptions
{
    public class InvalidScheduleVersionException : Exception
    {
        public InvalidScheduleVersionException(string message)
            : base(message)
        {

        }

        public InvalidScheduleVersionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
