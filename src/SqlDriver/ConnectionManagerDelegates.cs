/*
 * Signatures for the ConnectionManager failure events.
 */
namespace TORSATRA.SqlDriver
{
    internal delegate void ConnectionFailedHandler(object sender, ConnectionFailedEventArgs e);

    internal delegate void ExecuteFailedHandler(object sender, ExecuteFailedEventArgs e);
}
