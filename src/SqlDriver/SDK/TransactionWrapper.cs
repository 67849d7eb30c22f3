using System;

using System.Data.SqlServerCe;

namespace TORSATRA.SqlDriver.SDK
{
    /// <summary>
    /// This class represents a transaction wrapper meant for use in a "using" clause.
    /// </summary>
    internal class TransactionWrapper : IDisposable
    {
        /// <summary>
        /// This property holds the current transaction of the thread
        /// </summary>
        [ThreadStatic()]
        private static SqlCeTransaction scope;

        /// <summary>
        /// Is the transaction wrapper disposed
        /// </summary>
        private bool disposed = false;

        #region Constructors

        /// <summary>
        /// This constructor defines the transaction object
        /// </summary>
        internal TransactionWrapper(ConnectionManager connectionManager)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method marks the transaction as complete
        /// </summary>
        public void Complete()
        {
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// This property gets the current transaction (null of none)
        /// </summary>
        internal static System.Data.SqlServerCe.SqlCeTransaction CurrentTransaction
        {
            get
            {
                // This returns null when no transaction has been set on the current thread.
                return scope;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// This method disposes the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because all cleanup happens in Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method disposes the object
        /// </summary>
        /// <param name="disposing">Is the object being dispoased?</param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
            }
            // The flag is set whether or not this is the first call, so repeated Dispose calls are
            // harmless.
            disposed = true;
        }
        #endregion
    }
}
