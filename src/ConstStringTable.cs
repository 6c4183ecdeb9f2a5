using System.Collections.Generic;

/// <summary>
/// Interned number strings, so that showing a count does not make a new string each time.
/// </summary>
public static class ConstStringTable {
	private static readonly Dictionary<int, string> numbers = new Dictionary<int, string>();

	public static string GetNumIntern(int num) {
		string text;
		if (!numbers.TryGetValue(num, out text)) {
			text = num.ToString();
			numbers[num] = text;
		}
		return text;
	}
}
