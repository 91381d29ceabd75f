/*
 * Converts between JSON text and plain .NET values. Deserialize reads a single value with
 * Newtonsoft's token reader, rejects any trailing content, and hands the token tree to ToObject,
 * which rebuilds it recursively as dictionaries, lists and scalars. Serialize goes the other way:
 * SerializeValue recurses into dictionaries and lists, and every piece of text passes through
 * SerializeString for quoting and escaping. No state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElneRo {
	/// <summary>
	/// JSON with MiniJSON's rules: an object reads as Dictionary&lt;string, object&gt;, an array as
	/// List&lt;object&gt;, an integral number as long, any other number as double; text that is not
	/// JSON reads as null. Writing takes dictionaries, lists, strings, bools and numbers; any other
	/// value is written as the string of its ToString().
	/// </summary>
	public static class Json {
		public static object Deserialize(string json) {
			if(json == null) return null;
			try {
				using(JsonTextReader reader = new JsonTextReader(new StringReader(json))) {
					// Date parsing is off so date-like strings stay strings, and floats come back
					// as double rather than decimal.
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					JToken token = JToken.ReadFrom(reader);
					// Anything after the value means the text is not one JSON value.
					if(reader.Read()) return null;
					return ToObject(token);
				}
			} catch(JsonException) {
				return null;
			}
		}

		private static object ToObject(JToken token) {
			switch(token.Type) {
				case JTokenType.Object: {
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach(JProperty property in ((JObject)token).Properties()) {
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				}
				case JTokenType.Array: {
					List<object> list = new List<object>();
					foreach(JToken item in (JArray)token) {
						list.Add(ToObject(item));
					}
					return list;
				}
				// Newtonsoft gives a long for any integer that fits; only larger values reach the
				// conversion below.
				case JTokenType.Integer: {
					object value = ((JValue)token).Value;
					if(value is long) return value;
					// Beyond long: kept as a double, as MiniJSON does.
					return Convert.ToDouble(value, CultureInfo.InvariantCulture);
				}
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				// Strings land here. Any other scalar token is returned as its invariant text, or
				// null when it holds no value.
				default:
					object v = ((JValue)token).Value;
					return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
			}
		}

		public static string Serialize(object obj) {
			StringBuilder builder = new StringBuilder();
			SerializeValue(obj, builder);
			return builder.ToString();
		}

		/// <summary>
		/// The order of checks matters. Strings and bools are matched before the collection checks,
		/// and dictionaries before lists.
		/// </summary>
		private static void SerializeValue(object value, StringBuilder builder) {
			if(value == null) {
				builder.Append("null");
			} else if(value is string) {
				SerializeString((string)value, builder);
			} else if(value is bool) {
				builder.Append((bool)value ? "true" : "false");
			} else if(value is IDictionary) {
				IDictionary dict = (IDictionary)value;
				bool first = true;
				builder.Append('{');
				foreach(object key in dict.Keys) {
					if(!first) builder.Append(',');
					// Keys are written through ToString, so an int key 5 becomes the JSON key "5".
					SerializeString(key.ToString(), builder);
					builder.Append(':');
					SerializeValue(dict[key], builder);
					first = false;
				}
				builder.Append('}');
			} else if(value is IList) {
				bool first = true;
				builder.Append('[');
				foreach(object item in (IList)value) {
					if(!first) builder.Append(',');
					SerializeValue(item, builder);
					first = false;
				}
				builder.Append(']');
			} else if(value is char) {
				SerializeString(new string((char)value, 1), builder);
			} else if(value is float || value is double || value is decimal) {
				// Floats are widened to double before printing with "R". For example, 0.1f is
				// written as 0.10000000149011612, not 0.1.
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			} else if(value is int || value is uint || value is long || value is ulong
				|| value is short || value is ushort || value is sbyte || value is byte) {
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			} else {
				// Enums and any other value fall through to here and are written as the quoted
				// text of ToString, e.g. an enum gives its member name.
				SerializeString(value.ToString(), builder);
			}
		}

		private static void SerializeString(string str, StringBuilder builder) {
			builder.Append('\"');
			foreach(char c in str) {
				switch(c) {
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						int code = c;
						if(code >= 32 && code <= 126) {
							builder.Append(c);
						} else {
							builder.Append("\\u");
							builder.Append(code.ToString("x4"));
						}
						break;
				}
			}
			builder.Append('\"');
		}
	}
}
