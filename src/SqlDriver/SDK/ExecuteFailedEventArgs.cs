/*
 * Carries the message and error number of a failed SQL command to ExecuteFailed handlers, which
 * may set Action; it defaults to Ignore.
 */
using System;
namespace TORSATRA.SqlDriver.SDK
{
	internal class ExecuteFailedEventArgs : EventArgs
	{
		internal int SqlErrorNumber;
		
		internal string Message = string.Empty;
		internal ExecuteAction Action = ExecuteAction.Ignore;

        internal ExecuteFailedEventArgs(string message, int sqlErrorNumber)
		{
			this.Message = message;
			this.SqlErrorNumber = sqlErrorNumber;
			this.Action = ExecuteAction.Ignore;
		}
		
		internal enum ExecuteAction
		{
			Abort,
			Retry,
			Ignore
		}
	}
}
