/*
 * ScriptableObject asset that holds a named list of audio entries. It looks entries up by short
 * name or by clip name, and treats the first entry as the main one. OnEnable creates an empty list
 * when none was serialized, and the lookups and main also guard against a null list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElneRo {
	/// <summary>
	/// オーディオ管理クラスを払い出すScriptableObject。
	/// </summary>
	public class AudioGroupDefine : ScriptableObject {
		[SerializeField]
		private string _groupName;
		/// <inheritdoc cref="_groupName"/>
		public string groupName { get { return string.IsNullOrEmpty(_groupName) ? name : _groupName; } }
		[SerializeField, FormerlySerializedAs("audio")]
		private List<AudioDefine> _audio;
		/// <summary>
		/// 音声リスト。
		/// </summary>
		public ReadOnlyCollection<AudioDefine> defines { get { return _audio.AsReadOnly(); } }
		/// <summary>
		/// 最初に定義された音声を返します。
		/// </summary>
		public AudioDefine main {
			get { return (_audio != null && 0 < _audio.Count) ? _audio[0] : null; }
		}

		public AudioDefine FindWithShortName(string shortName) {
			if(_audio == null) return null;
			// List.Find returns the first match, so with duplicate short names the earlier entry
			// wins; no match gives null.
			return _audio.Find(val => val.shortName == shortName);
		}
		public AudioDefine FindWithClipName(string clipName) {
			if(_audio == null) return null;
			return _audio.Find(val => val.clip != null && val.clip.name == clipName);
		}

		void OnEnable() {
			if(_audio == null) _audio = new List<AudioDefine>();
		}
	}
}
