/*
 * One process-wide TraceSource named "Trace" carries every diagnostic message in the program.
 * Initialize sets its level from DebugTraceLevel and can add a timestamped file listener. Each
 * Trace method writes one event numbered from a shared counter and flushes at once. The TRACE
 * symbol is defined so that the conditional TraceSource.TraceEvent calls in this file are compiled
 * in.
 */
#define TRACE

namespace TORSATRA.Framework.SDK
{
	using System;
	using System.Diagnostics;
	using System.Windows.Forms;

	internal static class EventManager
	{
		internal enum DebugTraceLevel : int
		{
			Off = 0,
			Error = 1,
			Warning = 2,
			Information = 3,
			Verbose = 4,
		}

		private static TraceSource traceSource = new TraceSource("Trace");
		/// <summary>
		/// Each event takes the current value and then increments it, so the first event is 10000,
		/// the next 10001, across all levels.
		/// </summary>
		private static int eventID = 10000;

		internal static bool Initialize(string filename, DebugTraceLevel traceLevel)
		{
			bool success = true;
			switch (traceLevel)
			{
				case DebugTraceLevel.Off:
					traceSource.Switch.Level = SourceLevels.Off;
					break;
				case DebugTraceLevel.Error:
					// ActivityTracing is combined with each level so that Start and Stop events
					// from TraceStart and TraceStop pass the switch at every setting except Off.
					traceSource.Switch.Level = SourceLevels.Error | SourceLevels.ActivityTracing;
					break;
				case DebugTraceLevel.Warning:
					traceSource.Switch.Level = SourceLevels.Warning | SourceLevels.ActivityTracing;
					break;
				case DebugTraceLevel.Information:
					traceSource.Switch.Level = SourceLevels.Information | SourceLevels.ActivityTracing;
					break;
				case DebugTraceLevel.Verbose:
					traceSource.Switch.Level = SourceLevels.Verbose | SourceLevels.ActivityTracing;
					break;
				// An out-of-range value, such as (DebugTraceLevel)7, enables All. Because the
				// level is set first, the report of the bad value is itself written.
				default:
					traceSource.Switch.Level = SourceLevels.All;
					ArgumentValidation.UnexpectedEnum(typeof(DebugTraceLevel), traceLevel);
					break;
			}

			// An empty filename skips file logging and returns true. Success is false only when
			// the file cannot be written, and the level chosen above is still applied in that
			// case.
			if (filename.Length > 0)
			{
				if (FileInformation.HasAccessToWrite(filename))
				{
					// Each call with a writable filename adds one more listener to the shared
					// source.
					traceSource.Listeners.Add(new TextWriterTimeStampTraceListener(filename));
					// This is traced after the listener is added, so it reaches the new file when
					// the Information level is enabled.
					TraceInformation("Adding TextWriterTimeStampTraceListener for filename {0}.", filename);
				}
				else
				{
					success = false;
				}
			}
			return success;
		}

		internal static void NotImplemented()
		{
			NotImplemented("This feature has not yet been implemented.");
		}

		/// <summary>
		/// The message is formatted twice, once for the trace and once for the modal box, which
		/// blocks the calling thread until OK is pressed.
		/// </summary>
		internal static void NotImplemented(string message, params object[] args)
		{
			TraceWarning("Not Implemented: " + message, args);
			MessageBox.Show(string.Format(message, args), "Not Yet Implemented", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		internal static void TraceStart(string message, params object[] args)
		{
			// Flushing after every event keeps the file current if the process ends abruptly.
			traceSource.TraceEvent(TraceEventType.Start, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceStop(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Stop, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceVerbose(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceInformation(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Information, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceWarning(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Warning, eventID++, message, args);
			traceSource.Flush();
		}

		internal static void TraceError(string message, params object[] args)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message, args);
			traceSource.Flush();
		}

		/// <summary>
		/// This overload passes message without format arguments, so braces inside it, for example
		/// in exception text or text already formatted by ArgumentValidation, are not parsed as
		/// placeholders.
		/// </summary>
		internal static void TraceError(string message)
		{
			traceSource.TraceEvent(TraceEventType.Error, eventID++, message);
			traceSource.Flush();
		}

		internal static void LogException(Exception e)
		{
			TraceError(e.ToString());
		}
	}
}
