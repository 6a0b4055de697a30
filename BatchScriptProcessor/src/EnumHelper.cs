namespace EnumUtils;

/// <summary>
/// Typed forms of the Enum calls that the lists and the status menu make.
/// </summary>
public static class EnumHelper
{
    public static IEnumerable<string> GetNames<T>() where T : struct, Enum => Enum.GetNames(typeof(T));

    public static string GetName<T>(T value) where T : struct, Enum => Enum.GetName(typeof(T), value);

    /// <summary>
    /// A value that is no name of T throws.
    /// </summary>
    public static T Parse<T>(string value) where T : struct, Enum => (T)Enum.Parse(typeof(T), value);

    /// <summary>
    /// A value that is no name of T gives T's default.
    /// </summary>
    public static T TryParse<T>(string value, bool ignoreCase) where T : struct, Enum =>
        Enum.TryParse(value, ignoreCase, out T result) ? result : default;

    /// <summary>
    /// A number that no member of T has gives defaultValue.
    /// </summary>
    public static T Cast<T>(int value, T defaultValue) where T : struct, Enum =>
        Enum.IsDefined(typeof(T), value) ? (T)Enum.ToObject(typeof(T), value) : defaultValue;
}
