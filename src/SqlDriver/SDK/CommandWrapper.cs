/*
 * Holds one SqlCeCommand, built from SQL text on the wrapper's connection, and exposes it through
 * a read-only property.
 */
using System.Data.SqlServerCe;

namespace TORSATRA.SqlDriver.SDK
{
    internal class CommandWrapper
    {
		private SqlCeCommand command;
		internal CommandWrapper(string SQL, ConnectionWrapper connectionWrapper)
        {
			command = new SqlCeCommand(SQL, connectionWrapper.Connection);
		}
		internal SqlCeCommand Command
        {
            get
            {
				return command;
			}
		}
    }
}
