using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElneRo
{
	/// <summary>
	/// Maps a server reply (JSON text) onto a reply class: each top-level key goes to the public
	/// instance field of the same name, recursively. Keys without a field are ignored (the envelope's
	/// status/message among them); a field without a key stays as it is (null for classes).
	/// </summary>
	public class ApiGenerator : MonoBehaviourSingleton<ApiGenerator>
	{
		/// <summary>Base of the entries of a <see cref="Dict{T}"/> (a JSON object keyed by id).</summary>
		public class ApiTemplate
		{
		}

		/// <summary>Base of the elements of reply arrays and of nested reply objects.</summary>
		public class ApiResponseData
		{
		}

		/// <summary>
		/// A JSON object whose keys are ids and whose values are entries of T, in the reply's order.
		/// </summary>
		public class Dict<T> where T : ApiTemplate
		{
			public Dictionary<string, object> data_Dict = new Dictionary<string, object>();

			public int Count
			{
				get { return data_Dict == null ? 0 : data_Dict.Count; }
			}

			public T GetData(string key)
			{
				return (T)data_Dict[key];
			}

			public bool ContainsKey(string key)
			{
				return data_Dict != null && key != null && data_Dict.ContainsKey(key);
			}

			public T GetDataByIndex(int index)
			{
				return (T)data_Dict.Values.ElementAt(index);
			}

			public string GetKeyByIndex(int index)
			{
				return data_Dict.Keys.ElementAt(index);
			}

			public void Add(string key, T data)
			{
				if (data_Dict == null)
				{
					data_Dict = new Dictionary<string, object>();
				}
				data_Dict.Add(key, data);
			}
		}

		static readonly Dictionary<Type, Dictionary<string, FieldInfo>> s_Fields = new Dictionary<Type, Dictionary<string, FieldInfo>>();

		/// <summary>
		/// Parses json and fills a new instance of type. Empty or unreadable text, or text whose root
		/// is not an object, gives null.
		/// </summary>
		public object JSONPopulate(string json, Type type)
		{
			if (type == null || string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			JToken root;
			try
			{
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					root = JToken.ReadFrom(reader);
				}
			}
			catch (JsonException)
			{
				return null;
			}
			if (root.Type != JTokenType.Object)
			{
				return null;
			}
			return Convert(root, type);
		}

		static object Convert(JToken token, Type type)
		{
			if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
			{
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			}
			Type nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
			{
				type = nullable;
			}
			if (type == typeof(object))
			{
				return ToPlain(token);
			}
			if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal) || type.IsEnum)
			{
				return token is JValue value ? ConvertScalar(value.Value, type) : DefaultOf(type);
			}
			MethodInfo implicitOp = FindImplicit(type);
			if (implicitOp != null)
			{
				// Obscured types: reflection does not apply implicit operators, so call the operator.
				if (!(token is JValue scalar))
				{
					return DefaultOf(type);
				}
				Type from = implicitOp.GetParameters()[0].ParameterType;
				return implicitOp.Invoke(null, new object[] { ConvertScalar(scalar.Value, from) });
			}
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				List<JToken> items = Items(token);
				Array array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(Convert(items[i], elementType), i);
				}
				return array;
			}
			if (type.IsGenericType)
			{
				Type definition = type.GetGenericTypeDefinition();
				Type[] arguments = type.GetGenericArguments();
				if (definition == typeof(Dict<>))
				{
					object dict = Activator.CreateInstance(type);
					Dictionary<string, object> data = new Dictionary<string, object>();
					foreach (KeyValuePair<string, JToken> entry in Entries(token))
					{
						data[entry.Key] = Convert(entry.Value, arguments[0]);
					}
					type.GetField("data_Dict").SetValue(dict, data);
					return dict;
				}
				if (definition == typeof(List<>))
				{
					IList list = (IList)Activator.CreateInstance(type);
					foreach (JToken item in Items(token))
					{
						list.Add(Convert(item, arguments[0]));
					}
					return list;
				}
				if (definition == typeof(Dictionary<,>))
				{
					IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
					foreach (KeyValuePair<string, JToken> entry in Entries(token))
					{
						object key = Convert(new JValue(entry.Key), arguments[0]);
						if (key != null)
						{
							dictionary[key] = Convert(entry.Value, arguments[1]);
						}
					}
					return dictionary;
				}
			}
			if (type.IsClass && token is JObject jObject)
			{
				object instance = Activator.CreateInstance(type, true);
				Dictionary<string, FieldInfo> fields = FieldsOf(type);
				foreach (JProperty property in jObject.Properties())
				{
					FieldInfo field;
					if (fields.TryGetValue(property.Name, out field))
					{
						field.SetValue(instance, Convert(property.Value, field.FieldType));
					}
				}
				return instance;
			}
			return DefaultOf(type);
		}

		/// <summary>Elements of an array; an object (a keyed list) gives its values in order.</summary>
		static List<JToken> Items(JToken token)
		{
			if (token is JArray array)
			{
				return array.ToList();
			}
			if (token is JObject obj)
			{
				return obj.Properties().Select(p => p.Value).ToList();
			}
			return new List<JToken>();
		}

		/// <summary>Entries of an object; an array (an empty object sent as []) gives its indexes as keys.</summary>
		static List<KeyValuePair<string, JToken>> Entries(JToken token)
		{
			if (token is JObject obj)
			{
				return obj.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)).ToList();
			}
			if (token is JArray array)
			{
				return array.Select((item, i) => new KeyValuePair<string, JToken>(i.ToString(CultureInfo.InvariantCulture), item)).ToList();
			}
			return new List<KeyValuePair<string, JToken>>();
		}

		static Dictionary<string, FieldInfo> FieldsOf(Type type)
		{
			lock (s_Fields)
			{
				Dictionary<string, FieldInfo> fields;
				if (!s_Fields.TryGetValue(type, out fields))
				{
					fields = new Dictionary<string, FieldInfo>();
					foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
					{
						if (!field.IsInitOnly && !fields.ContainsKey(field.Name))
						{
							fields.Add(field.Name, field);
						}
					}
					s_Fields.Add(type, fields);
				}
				return fields;
			}
		}

		static MethodInfo FindImplicit(Type type)
		{
			Type[] sources = { typeof(int), typeof(float), typeof(string), typeof(bool), typeof(long), typeof(double) };
			foreach (Type source in sources)
			{
				MethodInfo method = type.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, null, new[] { source }, null);
				if (method != null && method.ReturnType == type)
				{
					return method;
				}
			}
			return null;
		}

		static object DefaultOf(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		/// <summary>A JSON scalar as the asked primitive; numbers and strings convert both ways.</summary>
		static object ConvertScalar(object value, Type type)
		{
			if (value == null)
			{
				return DefaultOf(type);
			}
			if (type == typeof(string))
			{
				if (value is bool b)
				{
					return b ? "true" : "false";
				}
				if (value is DateTime date)
				{
					return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				}
				return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			try
			{
				if (type.IsEnum)
				{
					if (value is string name)
					{
						return Enum.Parse(type, name, true);
					}
					return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
				if (type == typeof(bool))
				{
					if (value is string text)
					{
						text = text.Trim();
						return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
					}
					if (value is bool)
					{
						return value;
					}
					return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
				}
				if (value is string s)
				{
					s = s.Trim();
					if (s.Length == 0)
					{
						return DefaultOf(type);
					}
					if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte))
					{
						long whole;
						if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
						{
							return System.Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
						}
						double real;
						if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
						{
							return System.Convert.ChangeType((long)real, type, CultureInfo.InvariantCulture);
						}
						return DefaultOf(type);
					}
				}
				if ((type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)) && (value is double || value is float || value is decimal))
				{
					value = Math.Truncate(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
				}
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return DefaultOf(type);
			}
		}

		/// <summary>An untyped field gets what MiniJSON would give: dictionaries, lists, long, double, string, bool.</summary>
		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = ToPlain(property.Value);
					}
					return dict;
				case JTokenType.Array:
					return ((JArray)token).Select(ToPlain).ToList();
				case JTokenType.Integer:
					return System.Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return token is JValue value ? value.Value : token.ToString();
			}
		}
	}
}

namespace Generator
{
	/// <summary>The parsed JSON node handed to a reply class's OnCreate hook.</summary>
	public class DynamicData
	{
		public object data;
	}
}
