// Replacement for the SimpleJSON library: read-only nodes over System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		// Null for blank or malformed text, as the library gives no tree for it.
		public static JSONNode Parse (string text)
		{
			try {
				return string.IsNullOrWhiteSpace (text) ? null : new JSONNode (JsonDocument.Parse (text).RootElement);
			} catch (JsonException) {
				return null;
			}
		}
	}

	// A missing index or key gives an empty node: no value, Count 0, AsInt 0.
	public class JSONNode
	{
		readonly JsonElement element;

		internal JSONNode (JsonElement element) { this.element = element; }

		public JSONNode this [int index] {
			get {
				bool found = element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength ();
				return new JSONNode (found ? element [index] : default(JsonElement));
			}
		}

		/// <summary>
		/// A missing key gives an empty node that does not equal null here, as no == operator is
		/// defined; in SimpleJSON the node for a missing key compares equal to null.
		/// </summary>
		public JSONNode this [string key] {
			get {
				JsonElement value = default(JsonElement);
				if (element.ValueKind == JsonValueKind.Object)
					element.TryGetProperty (key, out value);
				return new JSONNode (value);
			}
		}

		public int Count {
			get {
				if (element.ValueKind == JsonValueKind.Array)
					return element.GetArrayLength ();
				int count = 0;
				if (element.ValueKind == JsonValueKind.Object)
					foreach (JsonProperty p in element.EnumerateObject ())
						count++;
				return count;
			}
		}

		public string Value {
			get {
				switch (element.ValueKind) {
				case JsonValueKind.String:
					return element.GetString ();
				case JsonValueKind.Undefined:
				case JsonValueKind.Null:
					return null;
				default:
					return element.GetRawText ();
				}
			}
		}

		public int AsInt {
			get {
				double value;
				return double.TryParse (Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)value : 0;
			}
		}

		public static implicit operator string (JSONNode node) { return node == null ? null : node.Value; }

		public override string ToString () { return element.ValueKind == JsonValueKind.Undefined ? string.Empty : element.GetRawText (); }
	}
}
