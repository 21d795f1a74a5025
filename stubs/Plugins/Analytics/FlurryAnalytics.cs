// Stand-in for the Flurry analytics SDK: events are printed, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAnalytics {
	public static void LogEvent(string eventName, Dictionary<string, string> parameters) {
		string line = "[analytics] event " + eventName;
		if (parameters != null)
			foreach (KeyValuePair<string, string> p in parameters) line += " " + p.Key + "=" + p.Value;
		Driver.Print(line);
	}
}
