// Stand-in for the JSON helper (MiniJSON), which is not in the project: hands on to
// System.Text.Json. Objects become Dictionary<string, object>, arrays List<object>, numbers long
// or double; text that is not JSON gives null.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions plainText = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Serialize(object _Obj)
		{
			return JsonSerializer.Serialize(_Obj, plainText);
		}

		public static object Deserialize(string _Json)
		{
			try
			{
				// Nesting deeper than 64 levels makes Parse throw, so the result is null here,
				// whereas MiniJSON sets no depth limit.
				using (JsonDocument document = JsonDocument.Parse(_Json ?? string.Empty))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement _Element)
		{
			switch (_Element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> fields = new Dictionary<string, object>();
				foreach (JsonProperty p in _Element.EnumerateObject())
				{
					fields[p.Name] = ToObject(p.Value);
				}
				return fields;
			case JsonValueKind.Array:
				List<object> items = new List<object>();
				foreach (JsonElement e in _Element.EnumerateArray())
				{
					items.Add(ToObject(e));
				}
				return items;
			case JsonValueKind.String:
				return _Element.GetString();
			case JsonValueKind.Number:
				return _Element.TryGetInt64(out long whole) ? whole : _Element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string _Json)
		{
			return global::MiniJSON.Json.Deserialize(_Json);
		}
	}
}
