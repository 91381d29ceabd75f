/*
 * Serializable entry for one sound: a short name, a clip and two float loop times, set only by the
 * constructor or by Unity serialization and read through properties.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace ElneRo {
	/// <summary>
	/// 音声の定義。
	/// </summary>
	[Serializable]
	public class AudioDefine {
		[SerializeField]
		private string _shortName;
		[SerializeField]
		private AudioClip _clip;
		[SerializeField]
		private float _loopSTime;
		[SerializeField]
		private float _loopETime;
		/// <summary>
		/// Leaves every field at its default, null or zero, for Unity serialization to fill in.
		/// </summary>
		public AudioDefine() {}
		public AudioDefine(string shortName, AudioClip clip, float loopSTime, float loopETime) {
			_shortName = shortName;
			_clip = clip;
			_loopSTime = loopSTime;
			_loopETime = loopETime;
		}
		public string shortName { get { return _shortName; } }
		public AudioClip clip { get { return _clip; } }
		public float loopSTime { get { return _loopSTime; } }
		public float loopETime { get { return _loopETime; } }
	}
}
