namespace BatchScriptProcessor;

/// <summary>
/// The status of a file in the list. The first six keep the codes 0 to 5 that .grp lists store;
/// Canceled and Max come after and are not offered in the Set Status menu.
/// </summary>
public enum FileStatus
{
    Error,
    FailedToOpen,
    TimeoutExpired,
    Locked,
    ToDo,
    Done,
    Canceled,
    Max
}
