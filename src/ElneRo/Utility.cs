using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace ElneRo {
	/// <summary>
	/// Helpers used all over the game: child lookups, tolerant conversions of loosely typed data,
	/// colour and alpha of UI graphics, reflection on data classes, named countdown timers and
	/// unix timestamps. The first parameter is <c>this</c>, so each can also be called as an extension.
	/// </summary>
	public static class Utility {
		#region Child lookup
		/// <summary>
		/// The component T on the child at <paramref name="path"/> ("A/B" allowed) under root, or null.
		/// </summary>
		public static T GetComponent<T>(this GameObject root, string path) {
			if(root == null) return default(T);
			return GetComponent<T>(root.transform, path);
		}
		public static T GetComponent<T>(this Component root, string path) {
			if(root == null) return default(T);
			Transform child = root.transform.Find(path);
			if(child == null) {
				Debug.LogWarning("Utility.GetComponent : " + root.name + "/" + path + " not found");
				return default(T);
			}
			return child.GetComponent<T>();
		}

		/// <summary>
		/// The child GameObject at <paramref name="path"/> under root, or null.
		/// </summary>
		public static GameObject GetGameObject(this GameObject root, string path) {
			if(root == null) return null;
			return GetGameObject(root.transform, path);
		}
		public static GameObject GetGameObject(this Component root, string path) {
			if(root == null) return null;
			Transform child = root.transform.Find(path);
			return child != null ? child.gameObject : null;
		}
		#endregion

		#region Conversion
		/// <summary>
		/// The value as an int: numbers are truncated, strings parsed (integral or decimal), other
		/// types go through their own conversion to int; <paramref name="def"/> when that fails.
		/// </summary>
		public static int LoadInt(this object value, int def = 0) {
			double d;
			if(TryGetDouble(value, out d)) {
				if(d >= int.MinValue && d <= int.MaxValue) return (int)d;
			}
			return def;
		}

		public static float LoadFloat(this object value, float def = 0f) {
			double d;
			if(TryGetDouble(value, out d)) return (float)d;
			return def;
		}

		/// <summary>
		/// ToString of the value; <paramref name="def"/> when it is null.
		/// </summary>
		public static string LoadString(this object value, string def = "") {
			if(value == null) return def;
			string s = value as string;
			if(s != null) return s;
			object converted;
			if(TryConvert(value, typeof(string), out converted) && converted != null) return (string)converted;
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// bool from a bool, a number (non-zero is true) or a string ("true"/"false" or a number).
		/// </summary>
		public static bool LoadBool(this object value, bool def = false) {
			if(value == null) return def;
			if(value is bool) return (bool)value;
			string s = value as string;
			if(s != null) {
				bool b;
				if(bool.TryParse(s.Trim(), out b)) return b;
			}
			object converted;
			if(!(value is IConvertible) && TryConvert(value, typeof(bool), out converted)) return (bool)converted;
			double d;
			if(TryGetDouble(value, out d)) return d != 0;
			return def;
		}

		/// <summary>
		/// True when the value holds text: not null, not empty, and not the master data's "null" (no value).
		/// </summary>
		public static bool StringCheck(this object value) {
			if(value == null) return false;
			string s = LoadString(value, null);
			return !string.IsNullOrEmpty(s) && s != "null";
		}

		private static bool TryGetDouble(object value, out double result) {
			result = 0;
			if(value == null) return false;
			switch(value) {
				case int i: result = i; return true;
				case long l: result = l; return true;
				case float f: result = f; return true;
				case double db: result = db; return true;
				case bool b: result = b ? 1 : 0; return true;
				case string s: return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
				case Enum e: result = Convert.ToDouble(e, CultureInfo.InvariantCulture); return true;
			}
			if(value is IConvertible) {
				try {
					result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					return true;
				} catch(Exception) {
					return false;
				}
			}
			// Wrapper types (the obscured values) convert through their own operators.
			object converted;
			foreach(Type t in new[] { typeof(double), typeof(float), typeof(long), typeof(int) }) {
				if(TryConvert(value, t, out converted)) {
					result = Convert.ToDouble(converted, CultureInfo.InvariantCulture);
					return true;
				}
			}
			return double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		/// <summary>
		/// Converts value to target: as is when it already is one, else through an implicit or explicit
		/// conversion operator declared on either type, else through IConvertible.
		/// </summary>
		private static bool TryConvert(object value, Type target, out object result) {
			result = null;
			if(value == null) {
				return !target.IsValueType;
			}
			Type source = value.GetType();
			if(target.IsAssignableFrom(source)) { result = value; return true; }
			foreach(Type holder in new[] { source, target }) {
				foreach(MethodInfo m in holder.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
					if((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == target) {
						ParameterInfo[] ps = m.GetParameters();
						if(ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(source)) {
							result = m.Invoke(null, new[] { value });
							return true;
						}
					}
				}
			}
			// One step through an intermediate type: e.g. long -> int -> wrapper of int.
			if(value is IConvertible) {
				foreach(MethodInfo m in target.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
					if(m.Name == "op_Implicit" && m.ReturnType == target) {
						Type p = m.GetParameters()[0].ParameterType;
						if(p.IsPrimitive || p == typeof(string)) {
							try {
								object mid = Convert.ChangeType(value, p, CultureInfo.InvariantCulture);
								result = m.Invoke(null, new[] { mid });
								return true;
							} catch(Exception) {
							}
						}
					}
				}
				if(typeof(IConvertible).IsAssignableFrom(target)) {
					try {
						result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
						return true;
					} catch(Exception) {
					}
				}
			}
			// A wrapper read as a primitive of another size: e.g. a wrapper of int read as long.
			if(target.IsPrimitive && !(value is IConvertible)) {
				foreach(MethodInfo m in source.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
					if(m.Name == "op_Implicit" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == source
						&& (m.ReturnType.IsPrimitive || m.ReturnType == typeof(string))) {
						try {
							result = Convert.ChangeType(m.Invoke(null, new[] { value }), target, CultureInfo.InvariantCulture);
							return true;
						} catch(Exception) {
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region Colour
		/// <summary>
		/// "rrggbb" or "rrggbbaa", with or without a leading '#'.
		/// </summary>
		public static Color HexToColor(string hex) {
			if(string.IsNullOrEmpty(hex)) return Color.white;
			hex = hex.Trim().TrimStart('#');
			if(hex.Length < 6) return Color.white;
			byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
			byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		/// <summary>
		/// Sets the alpha of every UI graphic on the object and its children (a fade of the whole object).
		/// </summary>
		public static void SetAlpha(this Transform target, float alpha) {
			if(target == null) return;
			foreach(Graphic graphic in target.GetComponentsInChildren<Graphic>(true)) {
				Color c = graphic.color;
				c.a = alpha;
				graphic.color = c;
			}
		}
		public static void SetAlpha(this GameObject target, float alpha) {
			if(target == null) return;
			SetAlpha(target.transform, alpha);
		}

		/// <summary>
		/// Tints every UI graphic on the object and its children with the colour, keeping each one's alpha.
		/// </summary>
		public static void SetColor(this Transform target, Color color) {
			if(target == null) return;
			foreach(Graphic graphic in target.GetComponentsInChildren<Graphic>(true)) {
				graphic.color = new Color(color.r, color.g, color.b, graphic.color.a);
			}
		}
		public static void SetColor(this GameObject target, Color color) {
			if(target == null) return;
			SetColor(target.transform, color);
		}
		#endregion

		#region Reflection
		/// <summary>
		/// The value of the public field (or property) <paramref name="name"/> of obj, converted to T.
		/// </summary>
		public static T GetValue<T>(object obj, string name) {
			if(obj == null || string.IsNullOrEmpty(name)) return default(T);
			Type type = obj.GetType();
			object value;
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if(field != null) {
				value = field.GetValue(obj);
			} else {
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if(property == null) {
					Debug.LogWarning("Utility.GetValue : " + type.Name + " has no member " + name);
					return default(T);
				}
				value = property.GetValue(obj, null);
			}
			object converted;
			if(TryConvert(value, typeof(T), out converted)) return (T)converted;
			return default(T);
		}

		/// <summary>
		/// Writes value into the public field (or property) <paramref name="name"/> of obj, converted to its type.
		/// </summary>
		public static void SetValue(object obj, string name, object value) {
			if(obj == null || string.IsNullOrEmpty(name)) return;
			Type type = obj.GetType();
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			PropertyInfo property = field == null ? type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) : null;
			Type memberType = field != null ? field.FieldType : property != null ? property.PropertyType : null;
			if(memberType == null) {
				Debug.LogWarning("Utility.SetValue : " + type.Name + " has no member " + name);
				return;
			}
			object converted;
			if(!TryConvert(value, memberType, out converted)) {
				// A wrapper of a number given as another number type (e.g. long for a wrapper of int).
				double d;
				if(!TryGetDouble(value, out d) || !TryConvert((int)d, memberType, out converted)) {
					Debug.LogWarning("Utility.SetValue : cannot convert " + value + " to " + memberType.Name);
					return;
				}
			}
			if(field != null) field.SetValue(obj, converted);
			else property.SetValue(obj, converted, null);
		}
		#endregion

		#region Timers and time
		/// <summary>
		/// End times of the named countdowns, in UTC.
		/// </summary>
		private static readonly Dictionary<string, DateTime> _timers = new Dictionary<string, DateTime>();

		/// <summary>
		/// Starts (or restarts) the countdown <paramref name="key"/> of <paramref name="seconds"/>.
		/// </summary>
		public static void ScheduleTimer(string key, double seconds) {
			if(key == null) return;
			_timers[key] = DateTime.UtcNow.AddSeconds(seconds);
		}

		/// <summary>
		/// Seconds left on the countdown <paramref name="key"/> (0 once it has run out); -1 when there is no such countdown.
		/// </summary>
		public static double GetTimerInterval(string key) {
			DateTime end;
			if(key == null || !_timers.TryGetValue(key, out end)) return -1;
			double left = (end - DateTime.UtcNow).TotalSeconds;
			return left > 0 ? left : 0;
		}

		public static TimeSpan GetCountdownTimeSpan(double seconds) {
			return TimeSpan.FromSeconds(seconds > 0 ? seconds : 0);
		}

		/// <summary>
		/// Now as unix seconds.
		/// </summary>
		public static long GetUtcTimestamp() {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// The time as unix seconds (a local or unspecified time is taken as local).
		/// </summary>
		public static long GetTimestamp(DateTime time) {
			return new DateTimeOffset(time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime()).ToUnixTimeSeconds();
		}

		/// <summary>
		/// Unix seconds as a local time.
		/// </summary>
		public static DateTime ReturnTimestamp(long unixSeconds) {
			return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
		}
		#endregion

		/// <summary>
		/// Logs the message.
		/// </summary>
		public static void DebugLog(object message) {
			Debug.Log(message);
		}
	}
}
