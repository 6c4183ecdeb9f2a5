/// <summary>
/// Helpers for the UI scripts.
/// </summary>
public static class UIHelper {
    public static string Num(int value) {
        return value.ToString();
    }
}
