// Stand-in for the bundled JSON scripts: MiniJSON (and the Facebook SDK's and OpenRec's copies of it)
// and Procurios.Public.JSON. Parsing is handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>JSON to Dictionary&lt;string, object&gt; / List&lt;object&gt; / string / long / double / bool / null, and back.</summary>
	public class Json
	{
		/// <summary>The parsed value; null for empty or malformed text.</summary>
		public static object Deserialize(string json)
		{
			return Parse(json, e => ToObject(e));
		}

		internal static object Parse(string json, Func<JsonElement, object> convert)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>JSON text of dictionaries, lists and arrays, strings, numbers, bools and null; anything else as its string.</summary>
		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
				sb.Append("null");
			else if (value is string || value is char || value is Enum)
				WriteString(sb, value.ToString());
			else if (value is bool)
				sb.Append((bool)value ? "true" : "false");
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					WriteString(sb, entry.Key.ToString());
					sb.Append(':');
					Write(sb, entry.Value);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else if (value is float)
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is double || value is decimal)
				sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is IConvertible && value.GetType().IsPrimitive)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else
				WriteString(sb, value.ToString());
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ' || c > '~')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}

namespace Facebook.MiniJSON
{
	/// <summary>The Facebook SDK's copy of MiniJSON.</summary>
	public class Json : global::MiniJSON.Json
	{
	}
}

namespace OpenRecJson
{
	/// <summary>OpenRec's copy of MiniJSON.</summary>
	public class Json : global::MiniJSON.Json
	{
	}
}

namespace Procurios.Public
{
	/// <summary>Procurios JSON: objects as Hashtable, arrays as ArrayList, numbers as double.</summary>
	public class JSON
	{
		/// <summary>The parsed value; null for empty or malformed text.</summary>
		public static object JsonDecode(string json)
		{
			return global::MiniJSON.Json.Parse(json, e => ToObject(e));
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject())
						table[p.Name] = ToObject(p.Value);
					return table;
				case JsonValueKind.Array:
					var list = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string JsonEncode(object json)
		{
			// Procurios returns null when a value has no JSON form; this stub writes any such
			// value as its string through MiniJSON's Serialize.
			return global::MiniJSON.Json.Serialize(json);
		}
	}
}
