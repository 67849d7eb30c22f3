/*
 * Shares one SqlCeConnection per thread among nested wrappers by reference counting. Each
 * constructor increments a per-thread counter and each Dispose decrements it. Only the wrapper
 * that brings the counter to 1 opens the connection. The connection stays alive when the count
 * returns to zero, so the next outermost wrapper reuses it. It is disposed only by
 * ReleaseConnection, or by a constructor that receives a different connection string while no
 * wrapper is live.
 */
using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
    class ConnectionWrapper : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Each thread has its own counter and connection, whose default values of 0 and null match
        /// the initializers.
        /// </summary>
        [ThreadStatic]
        static int counter = 0;

        [ThreadStatic]
        static SqlCeConnection connection = null;

        internal ConnectionWrapper(string connectionString)
        {
            // A count of zero or less means no wrapper on this thread still uses the cached
            // connection, so it may be replaced.
            if (counter <= 0)
            {
                if (connection != null && connection.ConnectionString.CompareTo(connectionString) != 0)
                {
                    EventManager.TraceVerbose("The requested connection string {0} does not match the already open connection string {1}. So the old connection will be closed.",
                        connectionString, connection.ConnectionString);
                    // Allowed here because the counter is not positive. The connection is disposed
                    // and nulled, so the block below builds a new one for the requested string.
                    ReleaseConnection();
                }
                EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so creating a new connection object.", counter);
                if (connection == null)
                {
                    connection = new SqlCeConnection();
                    connection.ConnectionString = connectionString;
                }
                // Clamps any negative count, so the increment below leaves the first wrapper at
                // exactly 1, the value Open checks.
                counter = 0;
            }
            else
                EventManager.TraceVerbose("ConnectionWrapper Constructor.  Counter={0} so NOT creating a new connection object.", counter);

            // In the nested case a different string does not replace the shared connection. The
            // wrapper keeps using the outer connection, and a database-name mismatch is only
            // reported through Fail.
            if (connectionString.Contains(connection.Database) == false)
                ArgumentValidation.Fail("The requested connection string {0} does not match the already open connection string {1}.",
                    connectionString, connection.ConnectionString);

            // Each constructed wrapper counts as one user until its Dispose runs.
            counter++;

        }

        #endregion

        #region Members

        /// <summary>
        /// Releases any open connection by disposing it.
        /// </summary>
        static public void ReleaseConnection()
        {
            // Disposing while wrappers are live would pull the connection from under them, so a
            // positive count only reports through Fail and keeps the connection.
            if (counter <= 0)
            {
                if (connection != null)
                {
                    // Force release of any connection resources:

                    connection.Dispose();
                    // Setting this to null makes the next outermost constructor create a fresh
                    // connection.
                    connection = null;
                }
            }
            else
                ArgumentValidation.Fail("Cannot release a connection when the counter indicates that it is still needed.  Counter = {0}.", counter);
        }	// End ReleaseConnection

        /// <summary>
        /// Opens the connection when requested by the outer-most scope.
        /// </summary>
        public void Open()
        {
            // Open the connection only if it is being requested by the outer-most scope.
            if (counter == 1)
            {
                // Open must follow construction directly: if an outer wrapper (count 1) calls Open
                // only after an inner one is built (count 2), neither wrapper opens the
                // connection.
                EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so opening connection object.", counter);
                if (connection != null)
                {
                    // A connection kept from an earlier cycle may still be open, and opening it
                    // again is skipped.
                    if (connection.State != System.Data.ConnectionState.Open)
                        connection.Open();
                }
                else
                    ArgumentValidation.Fail("The connection has a value of null which means the counter value {0} has been corrupted.", counter);
            }
            else
                EventManager.TraceVerbose("ConnectionWrapper.Open().  Counter={0} so NOT opening connection object.", counter);
        }

        /// <summary>
        /// The shared connection of the current thread.
        /// </summary>
        public SqlCeConnection Connection
        {
            get { return connection; }
        }

        public string DataSource
        {
            get
            {
                // CheckNull traces an error and returns false when no connection exists, and an
                // empty string is returned instead.
                if (ArgumentValidation.CheckNull(connection, "connection"))
                    return connection.DataSource;
                return string.Empty;
            }
        }

        public string Database
        {
            get
            {
                if (ArgumentValidation.CheckNull(connection, "connection"))
                    return connection.Database;
                return string.Empty;
            }
        }
        public bool IsLocalServer
        {
            get
            {
                bool isLocal = false;
                // Comparison is case-insensitive through upper-casing. For example ".\\X",
                // "(local)" or "localhost" count as local, as does any name that starts with this
                // machine's name.
                string dataSource = DataSource.Trim().ToUpper();
                if (dataSource.StartsWith(System.Environment.MachineName.Trim().ToUpper()))
                    isLocal = true;
                else if (dataSource.StartsWith("."))         // special windows syntax for local machine
                    isLocal = true;
                else if ( dataSource.StartsWith( "(LOCAL)" ) )         // special windows syntax for local machine
                    isLocal = true;
                else if (dataSource.StartsWith("LOCALHOST")) // special windows syntax for local machine
                    isLocal = true;
                return isLocal;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Invokes Dispose:
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Decrements the counter with each call; the connection itself is kept open:
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The disposed flag keeps a second Dispose on the same wrapper from decrementing the
            // shared counter twice.
            if (!disposed)
            {
                if (disposing)
                {
                    counter--;
                    if (counter <= 0)
                    {
                        EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so disposing the connection object.", counter);
                        // The count is clamped at zero, and the connection is neither closed nor
                        // disposed, so a later constructor with the same string reuses it.
                        counter = 0;
                        // Keep the connection around until next time (this cycle could start at 1).
                    }
                    else
                        EventManager.TraceVerbose("ConnectionWrapper.Dispose().  Counter={0} so NOT disposing the connection object.", counter);
                }
            }
            disposed = true;
        }

        #endregion

        #region Fields
        bool disposed;
        #endregion
    }
}
