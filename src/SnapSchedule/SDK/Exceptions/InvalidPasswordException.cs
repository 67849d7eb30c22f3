/*
 * Defines an exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace TORSATRA.SnapSchedule.SDK.Exceptions
{
	public class InvalidPasswordException : Exception
	{
		#region Constructors

		public InvalidPasswordException(string message)
			: base(message)
		{
		}

		#endregion Constructors
	}
}
