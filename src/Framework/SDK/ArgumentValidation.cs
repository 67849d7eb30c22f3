/*
 * Static checks that compare an argument with an expected type, value, range or condition. On a
 * mismatch each check writes an error through EventManager.TraceError and returns false. None of
 * them throw, so a caller must test the returned bool to stop. Fail and UnexpectedEnum return
 * nothing and only record the error.
 */
namespace TORSATRA.Framework.SDK
{
	using System;

	internal static class ArgumentValidation
	{
		/// <summary>
		/// The types must match exactly, so a subclass of expectedType counts as a mismatch and is
		/// reported.
		/// </summary>
		internal static bool CheckType(Type expectedType, Type argumentType, string argumentName)
		{
			bool valid = true;
			if (expectedType != argumentType)
			{
				// This line is reached only when the types differ, and a null argumentType then
				// throws NullReferenceException.
				string message = string.Format("The argument {0} is of type {1} but was expected to be of type {2}.", argumentName, argumentType.ToString(), expectedType.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static bool CheckValue(int expectedValue, int argumentValue, string argumentName)
		{
			bool valid = true;
			if (expectedValue != argumentValue)
			{
				string message = string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Doubles are compared exactly, so 0.1 + 0.2 checked against 0.3 fails. NaN never equals
		/// itself, so an expected NaN fails on every input.
		/// </summary>
		internal static bool CheckValue(double expectedValue, double argumentValue, string argumentName)
		{
			bool valid = true;
			if (expectedValue != argumentValue)
			{
				string message = string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static bool CheckValue(bool expectedValue, bool argumentValue, string argumentName)
		{
			bool valid = true;
			if (expectedValue != argumentValue)
			{
				string message = string.Format("The argument {0} has a value of {1} but was expected to have a value of {2}.", argumentName, argumentValue.ToString(), expectedValue.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Both bounds are inclusive: with low 1 and high 7, the values 1 and 7 pass and 0 and 8
		/// fail. If low is greater than high, every value fails.
		/// </summary>
		internal static bool CheckRange(int expectedLowValue, int expectedHighValue, int argumentValue, string argumentName)
		{
			bool valid = true;
			if (argumentValue < expectedLowValue || argumentValue > expectedHighValue)
			{
				string message = string.Format("The argument {0} has a value of {1} but was expected to be between {2} and {3}.", argumentName, argumentValue.ToString(), expectedLowValue.ToString(), expectedHighValue.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static bool CheckNull(object argument, string argumentName)
		{
			bool valid = true;
			if (argument == null)
			{
				string message = string.Format("The argument {0} is null and should not have been.", argumentName);
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static bool CheckNonZero(int argument, string argumentName)
		{
			bool valid = true;
			if (argument == 0)
			{
				string message = string.Format("The argument {0} has a value of zero (0) and should not have.", argumentName);
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static bool CheckNonEmpty(string argument, string argumentName)
		{
			bool valid = true;
			// This compares by value with string.Empty, so null passes here; call CheckNull as
			// well when null must also be rejected.
			if (argument == string.Empty)
			{
				string message = string.Format("The argument {0} has a value of empty string and should not have.", argumentName);
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}

		internal static void Fail(string message, params object[] args)
		{
			// The message is joined into the format string before formatting, so braces in message
			// act as placeholders filled from args. A stray literal brace makes string.Format
			// throw FormatException.
			message = string.Format("An internal logic error occurred--this should not have happened.  \n\n" + message, args);
			EventManager.TraceError(message);
		}

		internal static void UnexpectedEnum(Type enumType, object value)
		{
			// A null value throws NullReferenceException when ToString is called on it.
			string message = string.Format("Unexpected value {0} encountered for enum {1}.", value.ToString(), enumType.ToString());
			EventManager.TraceError(message);
		}

		internal static bool CheckEnum(Type enumType, object value)
		{
			bool valid = true;
			// Enum.IsDefined matches named members only, so for a flags enum a combination of
			// defined bits that has no name of its own is reported as undefined.
			if (!Enum.IsDefined(enumType, value))
			{
				string message = string.Format("The value {0} is not defined in the enum {1}.", value.ToString(), enumType.ToString());
				EventManager.TraceError(message);
				valid = false;
			}
			return valid;
		}
	}
}
