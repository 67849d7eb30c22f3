using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using TORSATRA.Framework;

namespace TORSATRA.SqlDriver
{
    internal class ConnectionManager
    {
        #region Constructors

        public ConnectionManager()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// The ConnectionFailed event can be listened to by external event handlers
        /// to provide UI feedback.
        /// </summary>
        public event ConnectionFailedHandler ConnectionFailed;

        /// <summary>
        /// The ExecuteFailed event can be listened to by external event handlers
        /// to provide UI feedback.
        /// </summary>
        public event ExecuteFailedHandler ExecuteFailed;

        #endregion

        #region Members

        private ConnectionFailedEventArgs lastConnectionFailedEventArgs;

        /// <summary>
        /// Returns the last ConnectionFailedEventArgs object.
        /// </summary>
        public ConnectionFailedEventArgs LastConnectionFailedEventArgs
        {
            get { return lastConnectionFailedEventArgs; }
        }

        string connectionString = String.Empty;

        public void SetConnectionString ( string connectionString )
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Connects to the Local Maintenance Database so that
        /// maintenance operations can be carried out.
        /// </summary>
        public ConnectionWrapper GetConnection()
        {
            // Open failures are reported through events and logging, and a wrapper is still
            // returned, so callers must not assume the connection is open.
            ConnectionWrapper wrapper = new ConnectionWrapper(this.connectionString);
            try
            {
                wrapper.Open();
            }
            catch (SqlCeException sqlce)
            {
                RaiseConnectionFailedEvent(sqlce);
            }
            catch (InvalidOperationException ex)
            {
                EventManager.LogException(ex);
            }
            return wrapper;
        }	// End GetConnection

        /// <summary>
        /// Connects to the Local Maintenance Database so that
        /// maintenance operations can be carried out.
        /// </summary>        
        /// <returns>Returns True if the connection to the database is successful.  False otherwise.</returns>
        public bool TestConnectionPassword(string connectionString, out bool connectionOK)
        {
            connectionOK = true;
            bool pwGood = false;
            ConnectionWrapper wrapper = new ConnectionWrapper(connectionString);
            try
            {
                wrapper.Open();
                pwGood = true;
            }
            catch (SqlCeException sqlce)
            {
                // Native error 25028 is not raised as a connection failure: connectionOK stays
                // true while pwGood stays false.
                if (sqlce.NativeError != 25028)
                {
                    RaiseConnectionFailedEvent(sqlce);
                    connectionOK = false;
                }
            }
            catch (InvalidOperationException ioe)
            {
                EventManager.LogException(ioe);
                connectionOK = false;
            }
            // The wrapper is disposed before ReleaseConnection, because ReleaseConnection refuses
            // while counter is above zero.
            wrapper.Dispose();
            ReleaseConnection();

            return pwGood;
        }	// End TestConnectionPassword

        public void ReleaseConnection()
        {
            ConnectionWrapper.ReleaseConnection();
        }

        /// <summary>
        /// RaiseConnectionFailedEvent is called to notify external event handlers
        /// that a ConnectionFailed event has occured.  This event will allow
        /// those event handlers to provide UI feedback.
        /// </summary>
        /// <param name="e"></param>
        private void RaiseConnectionFailedEvent(SqlCeException e)
        {
            // Create a new RaiseConnectionFailedEventArgs:
            ConnectionFailedEventArgs eventArgs = new ConnectionFailedEventArgs(e.Message);

            // Log the exception:
            EventManager.LogException(e);

            // Record the last event:
            lastConnectionFailedEventArgs = eventArgs;

            // Raise the ConnectionFailedEvent:
            if (ConnectionFailed != null)
                ConnectionFailed(this, eventArgs);
        }	// End RaiseConnectionFailedEvent

        /// <summary>
        /// Executes the command specified by the CommandWrapper object and
        /// fills a DataSet with the results.
        /// </summary>
        /// <param name="commandWrapper">The command to execute.</param>
        /// <returns>The filled DataSet.</returns>
        public DataSet ExecuteDataSet(CommandWrapper commandWrapper)
        {
            DataSet dataSet = new DataSet();

            // Fill opens and closes the connection itself if it is closed; on failure an empty or
            // partly filled DataSet is returned.
            SqlCeDataAdapter da = new SqlCeDataAdapter(commandWrapper.Command);

            try
            {
                da.Fill(dataSet);
            }
            catch (SqlCeException sqlex)
            {
                // Save the Sql Exception
                RaiseExecuteFailedEvent(sqlex);
            }

            da.Dispose();
            return dataSet;
        }	// End ExecuteDataSet

        /// <summary>
        /// Executes the command specified by the CommandWrapper object and
        /// fills a DataSet with the results.
        /// </summary>
        /// <param name="commandWrapper">The command to execute.</param>
        /// <returns>The filled DataSet.</returns>
        public DataSet ExecuteUpdateableResultset(CommandWrapper commandWrapper)
        {
            DataSet dataSet2 = new DataSet();

            SqlCeDataAdapter da = new SqlCeDataAdapter(commandWrapper.Command);

            try
            {
                da.Fill(dataSet2);
            }
            catch (SqlCeException sqlex)
            {
                // Save the Sql Exception
                RaiseExecuteFailedEvent(sqlex);
            }

            da.Dispose();
            return dataSet2;
        }	// End ExecuteUpdateableResultset

        /// <summary>
        /// Executes the command specified by the CommandWrapper object and
        /// returns the number of rows affected.
        /// </summary>
        /// <param name="commandWrapper">The command to execute.</param>
        /// <returns>True if the command was executed.</returns>
        public bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
        {
            // -2 is the "not executed" marker: ExecuteNonQuery returns -1 for statements that
            // affect no rows, so a result of -1 still counts as success.
            rowsAffected = -2;
            bool success = false;
            try
            {
                SqlCeCommand dbCommand = commandWrapper.Command;
                rowsAffected = dbCommand.ExecuteNonQuery();
                success = (rowsAffected != -2);
            }
            catch (SqlCeException sqlex)
            {
                // Save the Sql Exception

                RaiseExecuteFailedEvent(sqlex);
            }

            return success;
        }	// End Execute

        /// <summary>
        /// Executes the command specified by the CommandWrapper object, and returns the resulting scalar ID.
        /// </summary>
        /// <param name="commandWrapper">The command to execute.</param>
        /// <returns>True if a non-zero identifier for the new key was returned.</returns>
        public bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
        {
            bool success = false;
            newID = 0;
            string identityStr = String.Format("SELECT\t@@IDENTITY");
            SqlCeCommand command = commandWrapper.Command;
            try
            {
                // This is having difficulty with sql mobiles... Temporary fix (on client side):
                if (command.CommandText.Contains(identityStr))
                {
                    // Split out this command:
                    string tempSql = command.CommandText;
                    command.CommandText = command.CommandText.Replace(identityStr, String.Empty);
                    command.ExecuteNonQuery();

                    // Create a new command to get the result of the ID of the previous INSERT statement:
                    SqlCeCommand idCommand = new SqlCeCommand(identityStr, command.Connection, command.Transaction);
                    idCommand.CommandText = identityStr;
                    newID = Convert.ToInt32(idCommand.ExecuteScalar());
                    // An identity of 0 is treated as failure.
                    success = (newID != 0);

                    command.CommandText = tempSql;
                }
                else
                {
                    newID = Convert.ToInt32(command.ExecuteScalar());
                    success = (newID != 0);
                }
            }
            catch (SqlCeException sqlex)
            {
                // Save the Sql Exception
                RaiseExecuteFailedEvent(sqlex);
            }

            return success;
        }	// End ExecuteInsert

        /// <summary>
        /// RaiseExecuteFailedEvent is called to notify external event handlers
        /// that a ExecuteFailed event has occured.  This event will allow
        /// those event handlers to provide UI feedback.
        /// </summary>
        /// <param name="e"></param>
        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(SqlCeException e)
        {
            // Log the exception:
            EventManager.LogException(e);

            // Create a new RaiseExecuteFailedEventArgs:
            ExecuteFailedEventArgs eventArgs = new ExecuteFailedEventArgs(e.Message, e.NativeError);

            // Raise the ExecuteFailedEvent:
            if (ExecuteFailed != null)
                ExecuteFailed(this, eventArgs);

            // Handlers may set Action; Ignore is the default when none do, and all current callers
            // ignore the return value.
            return eventArgs.Action;
        }	// End RaiseExecuteFailedEvent

        #endregion
    }

    internal class ConnectionFailedEventArgs : EventArgs
    {
        public string Message = String.Empty;

        public ConnectionFailedEventArgs(string message)
        {
            Message = message;
        }
    }

    internal class ExecuteFailedEventArgs : EventArgs
    {
        public enum ExecuteAction
        {
            Abort,
            Retry,
            Ignore
        }

        public int SqlErrorNumber;
        public string Message = String.Empty;
        /// <summary>
        /// Ignore is the default action so that execution carries on when no handler answers.
        /// </summary>
        public ExecuteAction Action = ExecuteAction.Ignore;

        public ExecuteFailedEventArgs(string message, int sqlErrorNumber)
        {
            Message = message;
            SqlErrorNumber = sqlErrorNumber;
            Action = ExecuteAction.Ignore;
        }
    }

}
