namespace TORSATRA.SqlDriver.SDK
{
	/// <summary>
    /// Indicates the method that will handle the ConnectionFailed event of a ConnectionFactory object.
    /// </summary>
    /// <remarks>
    /// The method that will handle the ConnectionFailed event of a ConnectionFactory object. The ConnectionFactory class provides the data for the ConnectionFailed event.
    /// </remarks>
    /// <param name="sender">The source of the event. </param>
    /// <param name="e">The ConnectionFailedEventArgs access to connection error information.</param>
    internal delegate void ConnectionFailedHandler(object sender, ConnectionFailedEventArgs e);

	/// <summary>
    /// Indicates the method that will handle the ExecuteFailed event of a connection object.
    /// </summary>
    /// <remarks>
    /// The method that will handle the ExecuteFailed event of a ConnectionWrapper object. The ConnectionWrapper
    /// class provides the data for the ExecuteFailedHandler event.
    /// </remarks>
    /// <param name="sender">The source of the event. </param>
    /// <param name="e">The ExecuteFailedEventArgs access to connection error information.</param>
    internal delegate void ExecuteFailedHandler(object sender, ExecuteFailedEventArgs e);
}
