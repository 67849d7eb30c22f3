using System;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// Arguments for connection failure events
    /// </summary>
    internal class ConnectionFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Message of the SqlCeException that made the open fail.
        /// </summary>
        internal string Message = string.Empty;

        /// <summary>
        /// Create a new instance of ConnectionFailedEventArgs
        /// </summary>
        /// <param name="message"></param>
        internal ConnectionFailedEventArgs(string message)
        {
            this.Message = message;
        }
    }
}
