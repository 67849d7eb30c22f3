/*
 * Exception type that carries only a message, passed to Exception.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Exceptions
{
    public class SessionDisposedException : Exception
    {
        public SessionDisposedException(string message)
            : base(message) {}
    }
}
