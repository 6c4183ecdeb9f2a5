// Stand-in for the analytics SDK's ZennebexDataAnalyse: keeps a copy of each custom event (the caller
// reuses its table) and logs it; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ZennebexDataAnalyse {
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void custom(string eventID, Dictionary<string, string> datas) {
		var copy = new Dictionary<string, string>(datas);
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventID, copy));
		Debug.Log("analytics " + eventID + " " + string.Join(" ", copy.Select(d => d.Key + "=" + d.Value)));
	}
}
