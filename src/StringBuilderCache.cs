using System.Text;

/// <summary>
/// One reused StringBuilder, handed out empty.
/// </summary>
public static class StringBuilderCache {
	private static StringBuilder cache;

	public static StringBuilder Acquire(int capacity) {
		if (cache == null)
			cache = new StringBuilder(capacity);
		cache.Clear();
		return cache;
	}
}
