using System;
using System.Diagnostics;
using System.Threading;

namespace TORSATRA.Framework.SDK
{
    /// <summary>
    /// Trace listener that prefixes each line with a time stamp and the thread ID.
    /// </summary>
    internal class TextWriterTimeStampTraceListener : TextWriterTraceListener
    {
        public TextWriterTimeStampTraceListener(string filename) : base(filename)
        {
            GetSupportedAttributes();
        }

        /// <summary>
        /// Only WriteLine adds the prefix; text sent through Write alone is not stamped.
        /// </summary>
        public override void WriteLine(string message)
        {
            // Day-month-year with hundredths of a second, followed by the managed thread ID in
            // brackets, then the message.
            string timeStamp = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ff");
            base.Write(timeStamp);
            base.Write(" [");
            base.Write(Thread.CurrentThread.ManagedThreadId.ToString());
            base.Write("] ");
            base.WriteLine(message);
        }
    }
}
