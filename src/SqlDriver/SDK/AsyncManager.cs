/*
 * Keeps the SqlCeCommand and IAsyncResult of a started asynchronous command together with a start
 * time. Callers can poll it for completion or an elapsed timeout and then dispose the command.
 */
using TORSATRA.Framework.SDK;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace TORSATRA.SqlDriver.SDK {
    internal class AsyncManager : IDisposable {
        SqlCeCommand command;
        readonly IAsyncResult result;
        DateTime executionStartTime;
        public AsyncManager(CommandWrapper command, IAsyncResult result) {
            this.command = command.Command;
            this.result = result;
            // The start time is taken when this object is built, not when the command began, and
            // IsTimeOutError measures from it.
            this.executionStartTime = DateTime.Now;
        }

        #region public methods
        /// <summary>
        /// Disposing twice is harmless because command is set to null after the first call.
        /// </summary>
        public void Dispose() {
            if (command != null) {
                command.Dispose();
                command = null;
            }
        }
        #endregion


        #region public dervied accessor properties
        public bool IsCompleted {
            get {
                return ArgumentValidation.CheckNull(result, "this.result") && result.IsCompleted;
            }
        }

        /// <summary>
        /// True once the current time passes the start plus CommandTimeout seconds: started at
        /// 10:00:00 with a timeout of 30, it turns true after 10:00:30. It reads command, so it
        /// must be used before Dispose.
        /// </summary>
        public bool IsTimeOutError {
            get {
                return DateTime.Now > this.executionStartTime.AddSeconds(this.command.CommandTimeout);
            }
        }
        #endregion

        public DataSet GetDataSet() {
            DataSet ds = new DataSet();
            return ds;
        }
    }
}
