using System;
using System.Windows.Forms;

namespace TORSATRA.Framework.SDK
{
    /// <summary>
    /// This class handles all exceptions thrown by the UI that reach the global exception handler 
    /// This class cannot be instatiated since it is static
    /// </summary>
    internal static class ExceptionHandler
    {
        /// <summary>
        /// This method is used by the global exception handler to log the exception and display a message box
        /// </summary>
        /// <param name="e">The current exception</param>
        internal static void HandleException(Exception e)
        {
            // Log the exception
            EventManager.LogException(e);
            
            // The full text of e.ToString() is shown, including the stack trace and inner
            // exceptions. Logging comes first, so the exception is recorded even while the modal
            // box stays open.
            MessageBox.Show(e.ToString(),
                        "Global Exception Handler",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
        }
    }
}
