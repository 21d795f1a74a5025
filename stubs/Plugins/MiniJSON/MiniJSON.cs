// Stand-in for MiniJSON (plug-in source not available): Json.Deserialize hands on to System.Text.Json and returns MiniJSON's shapes.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		// Dictionary<string,object>, List<object>, string, long, double, bool or null, as MiniJSON gives; null for text that is not JSON
		public static object Deserialize(string json) {
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				return e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
