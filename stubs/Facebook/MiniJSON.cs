// Stand-in for the Facebook SDK's MiniJSON: plain .NET values to and from JSON text, on System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string,object>, arrays List<object>, whole numbers long, others double; null for bad text.
		public static object Deserialize (string json)
		{
			try {
				return json == null ? null : Convert (JsonDocument.Parse (json).RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> obj = new Dictionary<string, object> ();
				foreach (JsonProperty p in e.EnumerateObject ())
					obj [p.Name] = Convert (p.Value);
				return obj;
			case JsonValueKind.Array:
				List<object> list = new List<object> ();
				foreach (JsonElement item in e.EnumerateArray ())
					list.Add (Convert (item));
				return list;
			case JsonValueKind.String:
				return e.GetString ();
			case JsonValueKind.Number:
				long whole;
				return e.TryGetInt64 (out whole) ? (object)whole : e.GetDouble ();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static string Serialize (object value)
		{
			MemoryStream stream = new MemoryStream ();
			using (Utf8JsonWriter writer = new Utf8JsonWriter (stream))
				Write (writer, value);
			return Encoding.UTF8.GetString (stream.ToArray ());
		}

		static void Write (Utf8JsonWriter w, object value)
		{
			if (value == null) {
				w.WriteNullValue ();
			} else if (value is string || value is char || value is System.Enum) {
				w.WriteStringValue (value.ToString ());
			} else if (value is bool) {
				w.WriteBooleanValue ((bool)value);
			} else if (value is IDictionary) {
				w.WriteStartObject ();
				foreach (DictionaryEntry entry in (IDictionary)value) {
					w.WritePropertyName (entry.Key.ToString ());
					Write (w, entry.Value);
				}
				w.WriteEndObject ();
			} else if (value is IEnumerable) {
				w.WriteStartArray ();
				foreach (object item in (IEnumerable)value)
					Write (w, item);
				w.WriteEndArray ();
			} else if (value is float || value is double || value is decimal) {
				// A float is widened to double first, so 0.1f is written as 0.10000000149011612;
				// Facebook's MiniJSON writes a float with its own round-trip text, 0.1.
				w.WriteNumberValue (System.Convert.ToDouble (value));
			} else if (value is System.IConvertible) {
				w.WriteNumberValue (System.Convert.ToInt64 (value));
			} else {
				w.WriteStringValue (value.ToString ());
			}
		}
	}
}
