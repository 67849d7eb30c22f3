/*
 * Passes a caught exception on to EventManager.LogException; nothing else is done with it.
 */
using System;

namespace TORSATRA.Framework
{
    internal static class ExceptionHandler
    {
        #region Public Methods

        public static void HandleException(Exception e)
        {
            EventManager.LogException(e);
        }

        #endregion
    }
}
