using System;

namespace TORSATRA.Framework
{
	/// <summary>
	/// Each check traces its error through EventManager and returns false instead of throwing, so
	/// callers must act on the result themselves.
	/// </summary>
	internal static class ArgumentValidation
	{
		#region Members

		/// <summary>
		/// Verifies if the argument is of the same type as the one expected
		/// and traces an error if they do not match.
		/// </summary>
		public static bool CheckType (Type expectedType, Type argumentType, string argumentName)
		{
			bool success = true;
			// Compares exact types only; a derived type or an interface implementation still fails
			// the check.
			if (expectedType != argumentType) {
				string error = string.Format ("The argument {0} is of type {1} but was expected to be of type {2}.",
					argumentName, argumentType.ToString (), expectedType.ToString ());
				EventManager.TraceError (error);
				success = false;
			}

			return success;
		}	// End CheckType

		/// <summary>
		/// Verifies if the argument has the appropriate value.
		/// </summary>
		public static bool CheckValue (int expectedValue, int argumentValue, string argumentName)
		{
			bool success = true;
			if (expectedValue != argumentValue) {
				string error = string.Format ("The argument {0} has a value of {1} but was expected to have a value of {2}.",
					argumentName, argumentValue.ToString (), expectedValue.ToString ());
				EventManager.TraceError (error);
				success = false;
			}

			return success;
		}	                        // End CheckValue

		/// <summary>
		/// Verifies if the argument has the appropriate value.
		/// </summary>
		public static bool CheckValue (double expectedValue, double argumentValue, string argumentName)
		{
			bool success = true;
			// Exact floating-point equality, so a value produced by arithmetic can fail by a
			// rounding difference.
			if (expectedValue != argumentValue) {
				string error = string.Format ("The argument {0} has a value of {1} but was expected to have a value of {2}.",
					argumentName, argumentValue.ToString (), expectedValue.ToString ());
				EventManager.TraceError (error);
				success = false;
			}

			return success;
		}	                        // End CheckValue

		/// <summary>
		/// Verifies if the argument has the appropriate value.
		/// </summary>
		public static bool CheckValue (bool expectedValue, bool argumentValue, string argumentName)
		{
			bool success = true;
			if (expectedValue != argumentValue) {
				string error = string.Format ("The argument {0} has a value of {1} but was expected to have a value of {2}.",
					argumentName, argumentValue.ToString (), expectedValue.ToString ());
				EventManager.TraceError (error);
				success = false;
			}

			return success;
		}	                        // End CheckValue

		/// <summary>
		/// Verifies if the argument lies within the appropriate range.
		/// </summary>
		public static bool CheckRange (int expectedLowValue, int expectedHighValue, int argumentValue, string argumentName)
		{
			bool success = true;
			// Both bounds are inclusive: with low 1 and high 12, both 1 and 12 pass and 13 fails.
			if (argumentValue < expectedLowValue || argumentValue > expectedHighValue) {
				string error = string.Format (
					"The argument {0} has a value of {1} but was expected to be between {2} and {3}.",
					argumentName, argumentValue.ToString (), expectedLowValue.ToString (),
					expectedHighValue.ToString ());
				EventManager.TraceError (error);
				success = false;
			}

			return success;
		}	                        // End CheckRange

		/// <summary>
		/// Verifies if the argument is null.
		/// </summary>
		public static bool CheckNull (object argument, string argumentName)
		{
			bool success = true;
			if (argument == null) {
				string error = string.Format ("The argument {0} is null and should not have been.",
					argumentName);
				EventManager.TraceError (error);
				success = false;
			}
			return success;
		}	// End CheckNull

		/// <summary>
		/// Verifies if the argument is non-zero.
		/// </summary>
		public static bool CheckNonZero (int argument, string argumentName)
		{
			bool success = true;
			if (argument == 0) {
				string error = string.Format ("The argument {0} has a value of zero (0) and should not have.",
					argumentName);
				EventManager.TraceError (error);
				success = false;
			}
			return success;
		}	// End CheckNonZero

		/// <summary>
		/// Verifies if the argument is a non-empty string.
		/// </summary>
		public static bool CheckNonEmpty (string argument, string argumentName)
		{
			bool success = true;
			// Only the empty string fails here; a null argument passes, so pair this with
			// CheckNull when null is also invalid.
			if (argument == String.Empty) {
				string error = string.Format ("The argument {0} has a value of empty string and should not have.",
					argumentName);
				EventManager.TraceError (error);
				success = false;
			}
			return success;
		}	// End CheckNonEmpty

		/// <summary>
		/// Something very wrong has happened.  This method should never get called.
		/// </summary>
		public static void Fail (string message, params object[] args)
		{
			// The message is joined to the prefix before formatting, so braces in the caller's
			// message are format items and must match args.
			message = String.Format (
				"An internal logic error occurred--this should not have happened.  \n\n" + message, args);
			EventManager.TraceError (message);
		}

		/// <summary>
		/// Renders an unexpected enum type error message.
		/// </summary>
		public static void UnexpectedEnum (Type enumType, object value)
		{
			// Throws if value is null, because ToString is called on it directly.
			string error =
				string.Format ("Unexpected value {0} encountered for enum {1}.",
					value.ToString (), enumType.ToString ());
			EventManager.TraceError (error);
		}	// End UnexpectedEnum

		/// <summary>
		/// Verifies if the value is defined for the given enum.
		/// </summary>
		public static bool CheckEnum (Type enumType, object value)
		{
			bool success = true;
			// Enum.IsDefined throws rather than returning false when value is null or its type
			// does not fit enumType.
			if (!Enum.IsDefined (enumType, value)) {
				string error =
					string.Format ("The value {0} is not defined in the enum {1}.",
						value.ToString (), enumType.ToString ());
				EventManager.TraceError (error);
				success = false;
			}
			return success;
		}	// End CheckEnum

		#endregion
	}
}
