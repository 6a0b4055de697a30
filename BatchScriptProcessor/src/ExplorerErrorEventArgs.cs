/*
 * Event data that hands an error's exception on to its handlers.
 */
namespace BatchScriptProcessor;

public class ExplorerErrorEventArgs : EventArgs
{
    public ExplorerErrorEventArgs(Exception exception) => Exception = exception;

    public Exception Exception { get; }
}
