using System;
using UnityEngine;

namespace ElneRo {
	/// <summary>
	/// The game's text by key ("016000012", error codes ...), from the translation data that
	/// GameAPI loads (trans_data, in the language the request asked for).
	/// </summary>
	public static class Localization {
		/// <summary>
		/// The text of <paramref name="key"/>, formatted with <paramref name="args"/> by string.Format.
		/// A key with no text gives the key itself.
		/// </summary>
		public static string GetString(string key, params object[] args) {
			if(key == null) return string.Empty;
			string text = FindText(key);
			if(text == null) text = key;
			if(args == null || args.Length == 0) return text;
			try {
				return string.Format(text, args);
			} catch(FormatException) {
				Debug.LogWarning("Localization.GetString : bad format for " + key + " : " + text);
				return text;
			}
		}

		/// <summary>
		/// The text of key, or null when there is none (or no translation data is loaded yet).
		/// </summary>
		private static string FindText(string key) {
			APIClass.Trans_Data trans = MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data();
			if(trans == null || trans.trans_data == null) return null;
			string text;
			return trans.trans_data.TryGetValue(key, out text) ? text : null;
		}
	}
}
