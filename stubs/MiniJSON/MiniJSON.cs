// Stand-in for the MiniJSON codec the game shipped as outside code (not in the first commit): Hashtable/ArrayList <-> JSON text.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
	/// <summary>JSON text to Hashtable / ArrayList / string / double / bool / null; null when the text is malformed.</summary>
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return FromElement(doc.RootElement);
		}
		catch (Exception)	// JsonException, or a number out of double's range
		{
			return null;
		}
	}

	/// <summary>Hashtable/IDictionary, IList/arrays, strings, numbers, bool and null to JSON text; anything else as its ToString().</summary>
	public static string JsonEncode(object obj)
	{
		StringBuilder sb = new StringBuilder();
		Encode(obj, sb);
		return sb.ToString();
	}

	static object FromElement(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable ht = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) ht[p.Name] = FromElement(p.Value);
				return ht;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(FromElement(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	static void Encode(object obj, StringBuilder sb)
	{
		switch (obj)
		{
			case null: sb.Append("null"); break;
			case string s: EncodeString(s, sb); break;
			case char c: EncodeString(c.ToString(), sb); break;
			case bool b: sb.Append(b ? "true" : "false"); break;
			case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
			case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
			case sbyte or byte or short or ushort or int or uint or long or ulong or decimal:
				sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture)); break;
			case IDictionary dict:
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first) sb.Append(',');
					first = false;
					EncodeString(entry.Key.ToString(), sb);
					sb.Append(':');
					Encode(entry.Value, sb);
				}
				sb.Append('}');
				break;
			case IEnumerable items:
				sb.Append('[');
				bool firstItem = true;
				foreach (object item in items)
				{
					if (!firstItem) sb.Append(',');
					firstItem = false;
					Encode(item, sb);
				}
				sb.Append(']');
				break;
			default: EncodeString(obj.ToString(), sb); break;
		}
	}

	static void EncodeString(string s, StringBuilder sb)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}

/// <summary>The second spelling of the same codec (MiniJsonExtensions).</summary>
public static class MiniJSON2
{
	public static object jsonDecode(string json)
	{
		return MiniJSON.JsonDecode(json);
	}

	public static string jsonEncode(object obj)
	{
		return MiniJSON.JsonEncode(obj);
	}
}
