using System;
using System.Data.SqlServerCe;
using System.Data;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
	/// <summary>
	/// This class manages the lifetime of an async command execution thread.
	/// </summary>
	internal class AsyncManager : IDisposable
	{
		private readonly IAsyncResult result;

		private SqlCeCommand command;
		
		// We track the total execution time, to assist in the generation of a 
		// timed-out status.
		private DateTime executionStartTime;

		public AsyncManager(CommandWrapper command, IAsyncResult result)
		{
			this.command = command.Command;
			this.result = result;
			executionStartTime = DateTime.Now;
		}

		public void Dispose()
		{
			if (command != null)
			{
				command.Dispose();
				command = null;
			}
		}

		/// <summary>
		/// Also false when no IAsyncResult was given.
		/// </summary>
		public bool IsCompleted
		{
			get { return ArgumentValidation.CheckNull(result, "this.result") && result.IsCompleted; }
		}


		/// <summary>
		/// Only compares the time elapsed with CommandTimeout; a timeout of 0 reports true as soon
		/// as any time has passed. It throws once the object is disposed, because the command is
		/// then null.
		/// </summary>
		public bool IsTimeOutError
		{
			get
			{
				return DateTime.Now > executionStartTime.AddSeconds(command.CommandTimeout);
			}
		}

		public DataSet GetDataSet()
		{
			DataSet ds = new DataSet();
			return ds;
		}
	}
}
