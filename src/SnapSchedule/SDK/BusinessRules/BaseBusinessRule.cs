/*
 * Serves as a disposable base for business rule classes and gives subclasses a helper that appends
 * timestamped entries to a notes string.
 */
using System;

using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
	public class BaseBusinessRule : IDisposable
	{
		#region Constructors

		public BaseBusinessRule()
		{
		}

		#endregion Constructors

		#region Protected Methods

		/// <summary>
		/// notes must not be null, since its Length is read. A non-empty notes gets a blank line
		/// between its old text and the new entry, and every entry is a current timestamp line
		/// followed by the note line.
		/// </summary>
		protected string AddNote(string notes, string newNote)
		{
			if (notes.Length > 0)
				notes += Environment.NewLine;

			notes += Formatter.FormatDateTime(DateTime.Now) + Environment.NewLine;
			notes += newNote + Environment.NewLine;
			return notes;
		}

		#endregion Protected Methods

		#region IDispose Members

		private bool disposed;
		public virtual void Dispose()
		{
			Dispose(true);
			// Take yourself off the Finalization queue 
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
			}

			disposed = true;
		}

		#endregion IDispose Members
	}
}
