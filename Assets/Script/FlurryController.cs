/*
 * Wraps event logging: a name alone sends no parameters, otherwise exactly one name-value pair is
 * attached.
 */
using System.Collections.Generic;

// Game events for the analytics service (FlurryAnalytics).
public class FlurryController {
	public static void LogEvent(string eventName) {
		FlurryAnalytics.LogEvent(eventName, null);
	}

	public static void LogEvent(string eventName, string parameterName, string parameterValue) {
		FlurryAnalytics.LogEvent(eventName, new Dictionary<string, string>() { { parameterName, parameterValue } });
	}
}
