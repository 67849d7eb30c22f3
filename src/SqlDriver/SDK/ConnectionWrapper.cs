namespace TORSATRA.SqlDriver.SDK
{
	using System;
	using System.Data;
	using System.Data.SqlServerCe;

	using TORSATRA.Framework.SDK;

	/// <summary>
	/// Shares one SqlCeConnection per thread with a use counter. Each wrapper adds one use and
	/// disposing it removes one. The connection survives a count of zero until ReleaseConnection
	/// disposes it.
	/// </summary>
	internal class ConnectionWrapper : IDisposable
	{
		[ThreadStatic]
		private static int counter = 0;
		[ThreadStatic]
		private static SqlCeConnection connection = null;
		private bool disposed = false;

		/// <summary>
		/// NOTE! Use the static Sql::GetConnection method to request new instances of
		/// this type in your code.  Eg. Sql.GetConnection() instead of new
		/// ConnectionWrapper().
		/// </summary>
		/// <param name="connectionString"></param>
		internal ConnectionWrapper(string connectionString)
		{
			// The shared connection is set up only when no wrapper on this thread is using it. A
			// different connection string then replaces the existing connection.
			if (counter <= 0)
			{
				if (connection != null)
				{
					if (connection.ConnectionString.CompareTo(connectionString) != 0)
					{
						ReleaseConnection();
					}
				}
				if (connection == null)
				{
					connection = new SqlCeConnection();
					connection.ConnectionString = connectionString;
				}

				counter = 0;
			}

			// Nested wrappers on a thread must target the same database as the connection already
			// held.
			if (connectionString.Contains(connection.Database) == false)
			{
				ArgumentValidation.Fail("The requested connection string {0} does not match the already open connection string {1}.",connectionString,connection.ConnectionString);
			}

			counter++;
		}

		/// <summary>
		/// Disposes the thread's connection only when no wrapper is counted.
		/// </summary>
		public static void ReleaseConnection()
		{
			if (counter <= 0)
			{
				if (connection != null)
				{
					connection.Dispose();
					connection = null;
				}
			}
			else
			{
				ArgumentValidation.Fail("Cannot release a connection when the counter indicates that it is still needed.  Counter = {0}.",counter);
			}
		}

		/// <summary>
		/// Open the connection if it is closed
		/// </summary>
		public void Open()
		{
			// Only the outermost wrapper opens the connection; nested ones find it already open.
			if (counter == 1)
			{
				if (connection != null)
				{
					if (connection.State != ConnectionState.Open)
					{
						connection.Open();
					}
				}
				else
				{
					ArgumentValidation.Fail(string.Format("The connection has a value of null which means the counter value {0} has been corrupted.",counter));
				}
			}
		}

		/// <summary>
		/// Get the connection
		/// </summary>
		public SqlCeConnection Connection
		{
			get
			{
				return connection;
			}
		}

		/// <summary>
		/// Get the name of the database server.
		/// </summary>
		public string DataSource
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection,"connection"))
				{
					return connection.DataSource;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Get the name of the database requested.
		/// </summary>
		public string Database
		{
			get
			{
				if (ArgumentValidation.CheckNull(connection,"connection"))
				{
					return connection.Database;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Get whether the database is located on the local server.  We compare the
		/// data source with the machine name and all valid local references: .,
		/// (local), localhost.
		/// </summary>
		public bool IsLocalServer
		{
			get
			{
				bool isLocalServer = false;

				//
				// Snap Schedule 4 always installs a local version of the database.
				// We just check the name against the local references (case insensitive).
				//
				string targetServerName = this.DataSource.Trim().ToUpper();
				if (targetServerName.StartsWith(Environment.MachineName.Trim().ToUpper()))
				{
					isLocalServer = true;
				}
				else if (targetServerName.StartsWith("."))
				{
					isLocalServer = true;
				}
				else if (targetServerName.StartsWith("(LOCAL)"))
				{
					isLocalServer = true;
				}
				else if (targetServerName.StartsWith("LOCALHOST"))
				{
					isLocalServer = true;
				}

				return isLocalServer;
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implement the Dispose pattern.
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// Clamped at zero so extra disposes cannot push the count negative. The
					// disposed flag stops one wrapper from decrementing twice.
					counter--;
					if (counter <= 0)
					{
						counter = 0;
					}
				}
			}
			this.disposed = true;
		}
		#endregion
	}
}
