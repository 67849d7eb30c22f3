using System;
using System.Data.SqlServerCe;

namespace TORSATRA.SqlDriver
{
    /// <summary>
    /// Only marks the scope; Complete and Dispose do not commit or roll back, and scope is never
    /// assigned, so CurrentTransaction stays null.
    /// </summary>
    class TransactionWrapper : IDisposable
    {
        #region Members
        /// <summary>
        /// ThreadStatic: each thread sees its own value, and the initializer runs only on the first
        /// thread.
        /// </summary>
        [ThreadStatic]
        static SqlCeTransaction scope = null;

        #endregion

        #region Constructors

        internal TransactionWrapper(ConnectionManager connectionManager)
        {
        }
        #endregion

        #region Members

        /// <summary>
        /// Acknowledges that the transaction can be committed:
        /// </summary>
        public void Complete()
        {
        }

        /// <summary>
        /// CurrentTransaction can be used to retrieve the current transaction:
        /// </summary>
        static internal SqlCeTransaction CurrentTransaction
        {
            get { return scope; }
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
        /// Marks this wrapper as disposed:
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            disposed = true;
        }
        #endregion

        #region Fields

        bool disposed;
        #endregion

    }
}
