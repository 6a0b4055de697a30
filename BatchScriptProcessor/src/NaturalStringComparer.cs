using NaturalSort.Extension;

namespace BatchScriptProcessor;

/// <summary>
/// Compares names with their numbers in natural order, so "Plan2" comes before "Plan10". Case is
/// ignored.
/// </summary>
public class NaturalStringComparer : IComparer<string>
{
    private static readonly IComparer<string> comparer = StringComparison.OrdinalIgnoreCase.WithNaturalSort();

    public int Compare(string? x, string? y) => comparer.Compare(x, y);
}
