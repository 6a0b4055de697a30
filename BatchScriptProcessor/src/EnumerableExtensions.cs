namespace BatchScriptProcessor;

public static class EnumerableExtensions
{
    /// <summary>
    /// Runs the action on each item in turn.
    /// </summary>
    public static void Apply<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
            action(item);
    }
}
