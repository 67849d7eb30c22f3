using System.Data;
using System.Data.SqlServerCe;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// Opens connections and runs commands. A SqlCeException is logged and raised through
    /// ConnectionFailed or ExecuteFailed rather than thrown to the caller.
    /// </summary>
    internal class ConnectionManager
    {
        internal event ConnectionFailedHandler ConnectionFailed;
        internal event ExecuteFailedHandler ExecuteFailed;

        private string connectionString = string.Empty;
        private ConnectionFailedEventArgs lastConnectionFailedEventArgs;

        internal ConnectionFailedEventArgs LastConnectionFailedEventArgs
        {
            get
            {
                return lastConnectionFailedEventArgs;
            }
        }

        internal void SetConnectionString(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal string GetConnectionString()
        {
            return this.connectionString;
        }

        /// <summary>
        /// Creates a connection to the database.
        /// Note:  Use the "using" keyword after calling this to ensure the connection will be closed!
        /// </summary>
        internal ConnectionWrapper GetConnection()
        {
            // Returned even when Open fails, so the caller may get a connection that is not open.
            // LastConnectionFailedEventArgs holds the message of a SqlCe failure.
            ConnectionWrapper connection = new ConnectionWrapper(this.connectionString);
            try
            {
                connection.Open();
            }
            catch (SqlCeException e)
            {
                RaiseConnectionFailedEvent(e);
            }
            catch (System.InvalidOperationException e)
            {
                EventManager.LogException(e);
            }

            return connection;
        }

        /// <summary>
        /// result is true only when Open succeeds. A rejected password gives false with
        /// connectionOK still true. Any other SqlCe or invalid-operation error also sets
        /// connectionOK to false.
        /// </summary>
        internal bool TestConnectionPassword(string connectionString, out bool connectionOK)
        {
            connectionOK = true;
            bool result = false;
            ConnectionWrapper connection = new ConnectionWrapper(connectionString);
            try
            {
                connection.Open();
                result = true;
            }
            catch (SqlCeException e)
            {
                if (e.NativeError != 25028) //Invalid database password
                {
                    RaiseConnectionFailedEvent(e);
                    connectionOK = false;
                }
            }
            catch (System.InvalidOperationException e)
            {
                EventManager.LogException(e);
                connectionOK = false;
            }
            connection.Dispose();

            // Runs whether or not Open succeeded.
            ReleaseConnection();

            return result;
        }

        /// <summary>
        /// Release the connection object.  It will block subsequent connections until it is released.
        /// </summary>
        internal void ReleaseConnection()
        {
            ConnectionWrapper.ReleaseConnection();
        }

        private void RaiseConnectionFailedEvent(SqlCeException e)
        {
            ConnectionFailedEventArgs evt = new ConnectionFailedEventArgs(e.Message);
            EventManager.LogException(e);
            // Stored before the handlers run, so they can already read it through
            // LastConnectionFailedEventArgs.
            this.lastConnectionFailedEventArgs = evt;
            if (ConnectionFailed != null)
            {
                ConnectionFailed(this, evt);
            }
        }

        internal DataSet ExecuteDataSet(CommandWrapper commandWrapper)
        {
            // On failure the DataSet comes back empty, not null.
            DataSet ds = new DataSet();
            SqlCeDataAdapter da = new SqlCeDataAdapter(commandWrapper.Command);

            try
            {
                da.Fill(ds); 	
            }
            catch (SqlCeException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            da.Dispose();

            return ds;
        }

        internal DataSet ExecuteUpdateableResultset(CommandWrapper commandWrapper)
        {
            DataSet ds = new DataSet();
            SqlCeDataAdapter da = new SqlCeDataAdapter(commandWrapper.Command);

            try
            {
                da.Fill(ds);
            }
            catch (SqlCeException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            da.Dispose();

            return ds;
        }

        internal bool Execute(CommandWrapper commandWrapper, out int rowsAffected)
        {
            //Return value is negative 2 because -1 is reserved as the standard "could not execute" value in ADO.Net)
            //In many cases we might want to carry out an operation that will 
            //  return 0 rows for a valid reason and -1 just would logically not make sense...
            rowsAffected = -2;
            bool result = false;
            try
            {            
                SqlCeCommand command = commandWrapper.Command;
                rowsAffected = command.ExecuteNonQuery();
                // -2 can only remain after an exception, so this is true whenever ExecuteNonQuery
                // returns, including when it returns -1.
                result = (rowsAffected != -2);					
            }
            catch (SqlCeException e)
            {
                RaiseExecuteFailedEvent(e);	
            }
            return result;
        }

        /// <summary>
        /// EXPLANATION:
        /// The objective of this method is to insert a new row into a table
        /// in the MSDE and then return the ID of the row just added.
        /// This insert operation must also allow for an ID to be specified.  That
        /// specified ID is NOT for setting the ID of the newly added row, instead
        /// it is for "pre-seeding" the next ID which will be generated.  THIS IS IMPORTANT.  
        /// Examplefull By pre-seeding the next generated value of an ID, you can have
        /// Add, Update, and Delete operations use TempIDs until a final SaveAll
        /// occurs, at which point the TempIDs (identified by less than zero) can 
        /// be replaced with their actual ID values.
        /// 
        /// Many databases wont allow a column to be a PRIMARY KEY and the value of
        /// IDENTITY(-1,-1).  The way around this is removing the "IDENTITY" from
        /// the CREATE TABLE statement and replace it with ("-1",-1).  Adding the
        /// NOT NULL after the PRIMARY KEY ensures that PRIMARY KEY is enforced.
        /// This is only needed when you need to seed the ID prior to insertion!
        /// 
        /// Next we dynamically build a string which we will execute another Command
        /// against.  This string must be executed on the same SqlCeCommand object
        /// so that the MSDE context, and specifically the @@IDENTITY can be 
        /// recognized.  See the bottom of this documentation for more information.
        /// 
        /// Currently the insert string looks like this:
        /// 
        /// INSERT INTO Table(Column, Column, Column...)
        /// VALUES(@Column, @Column, @Column...)
        /// 
        /// @Column is a parameter prepended by an @ sign.
        /// 
        /// Once the insert command is dynamically built, we must determine the ID 
        /// of the last inserted row and return that ID.  We then ExecuteScalar()
        /// using a simple string:
        /// 
        /// SELECT @@IDENTITY
        /// 
        /// You must use ExecuteScalar() to call this command and NOT ExecuteNoQuery(),
        /// as ExecuteScalar() treats the connection context entirely different that
        /// ExecuteNoQuery.  ExecuteScalar keeps the connection open and thus preserves
        /// the @@IDENTITY for the insert command.
        /// 
        /// 
        /// HISTORIC NOTES BELOW...
        /// 
        /// 
        /// The insert may fail due to a variety of reasons such as foreign
        /// key constraint operations.  The error would bubble.
        /// If the insert succeeds the returned IDENTITY is the the new PRIMARY 
        /// KEY value.
        /// 
        /// IMPORTANT!  This method only returns the newly inserted row's ID if
        /// there is a column (any name) with the name IDENTITY in a SQL statement 
        /// in the format "IDENTITY(-1, -1) PRIMARY KEY NOT NULL".
        /// 
        /// This method (overall) is geared towards doing mass
        /// creations off the client app without respect to database ID values 
        /// conflicting.  Impliments the objective stated above.
        /// </summary>
        internal bool ExecuteInsert(CommandWrapper commandWrapper, out int newID)
        {
            bool result = false;
            newID = 0;

            // The tab between SELECT and @@IDENTITY must match the command text exactly, or
            // Contains misses it and the else branch runs.
            string selectStatement = string.Format("SELECT\t@@IDENTITY");

            SqlCeCommand command = commandWrapper.Command;

            try
            {
                //WARNING:  If weird database behavior occurs this code segment is why: 
                // HACK to wait for the previous insert operation to complete, before querying @@IDENTITY.
                if (command.CommandText.Contains(selectStatement))
                {
                    string insertCMD = command.CommandText;             //backup statement          
                    // The insert runs on its own first. @@IDENTITY is then read by a separate
                    // command on the same connection and transaction.
                    command.CommandText = command.CommandText.Replace(selectStatement, string.Empty);   // remove the IDENTITY command and execute it.
                    command.ExecuteNonQuery();

                    //create a second command to run which will capture the @@IDENTITY
                    SqlCeCommand idCommand = new SqlCeCommand(selectStatement, command.Connection, command.Transaction);
                    idCommand.CommandText = selectStatement;
                    newID = System.Convert.ToInt32(idCommand.ExecuteScalar());
                    // A new ID of 0 is reported as failure.
                    result = (newID != 0);
                    // Restores the combined statement, so the same CommandWrapper can be run
                    // again.
                    command.CommandText = insertCMD; //restore original statement to the command object.
                }
                else
                {
                    // Without the marker, the command text itself must return the new ID as its
                    // first value.
                    newID = System.Convert.ToInt32(command.ExecuteScalar());
                    result = (newID != 0);
                }
            }
            catch (SqlCeException e)
            {
                RaiseExecuteFailedEvent(e);
            }

            return result;
        }

        /// <summary>
        /// Handlers may change evt.Action. With no handler, or none that sets it, Ignore is
        /// returned.
        /// </summary>
        private ExecuteFailedEventArgs.ExecuteAction RaiseExecuteFailedEvent(SqlCeException e)
        {
            EventManager.LogException(e);
            ExecuteFailedEventArgs evt = new ExecuteFailedEventArgs(e.Message, e.NativeError);
            
            if (ExecuteFailed != null)
            {
                ExecuteFailed(this, evt);
            }

            return evt.Action;
        }
    }
}
