using System.Linq;

/// <summary>
/// Joins values into one flat string and splits it back.
/// </summary>
public static class LocalStorageHelper {
    public const char Separator = '|';

    public static string ArrayToString(params object[] values) {
        return string.Join(Separator.ToString(), values.Select(v => v.ToString()));
    }

    public static string[] StringToArray(string value) {
        return value.Split(Separator);
    }
}
