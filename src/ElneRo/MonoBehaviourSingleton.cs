using UnityEngine;

namespace ElneRo {
	/// <summary>
	/// A MonoBehaviour of which one instance is reached through <see cref="Instance"/>.
	/// The first access creates it on a new GameObject when none is registered; the instance
	/// registers itself in Awake, so one placed in a scene is used as is.
	/// It is not kept across scene loads unless the derived class calls DontDestroyOnLoad itself.
	/// </summary>
	public class MonoBehaviourSingleton<T> : MonoBehaviourExtend where T : MonoBehaviourSingleton<T> {
		private static T _instance;
		/// <summary>
		/// True once the application quits, so nothing creates a new instance during shutdown.
		/// A player started again (its clock back before the quit) runs normally again.
		/// </summary>
		protected static bool applicationIsQuitting {
			get {
				if(_quitTime >= 0f && Time.realtimeSinceStartup < _quitTime) _quitTime = -1f;
				return _quitTime >= 0f;
			}
		}
		private static float _quitTime = -1f;

		public static T Instance {
			get {
				if(applicationIsQuitting) return _instance;
				// A destroyed instance compares equal to null, so a new one is made then.
				if(_instance == null) {
					T created = new GameObject(typeof(T).Name).AddComponent<T>();
					// Awake has registered it already; this covers a disabled object whose Awake waits.
					if(_instance == null) _instance = created;
				}
				return _instance;
			}
		}

		protected virtual void Awake() {
			_instance = (T)this;
			OnAwake();
		}

		/// <summary>
		/// Called from Awake after the instance is registered.
		/// </summary>
		protected virtual void OnAwake() {
		}

		protected virtual void OnDestroy() {
			if(ReferenceEquals(_instance, this)) _instance = null;
		}

		private void OnApplicationQuit() {
			_quitTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// MonoBehaviour base of the game's components.
	/// </summary>
	public class MonoBehaviourExtend : MonoBehaviour {
	}

	/// <summary>
	/// Singleton form of <see cref="MonoBehaviourExtend"/>: <see cref="MonoBehaviourSingleton{T}"/> under the name its users call.
	/// </summary>
	public class MonoBehaviourExtendSingleton<T> : MonoBehaviourSingleton<T> where T : MonoBehaviourExtendSingleton<T> {
	}

	/// <summary>
	/// A pooled object that is put back to its first state before reuse.
	/// </summary>
	public interface IReset {
		void Reset();
	}

	/// <summary>
	/// An object set up with data after it is shown.
	/// </summary>
	public interface IInitial {
		void Initial(params object[] data);
	}

	/// <summary>
	/// What the common message popup does with its buttons.
	/// </summary>
	public enum MessageType {
		Confirm,
		Custom,
		RestartGame,
		ExitGame,
		ExitGameplay,
		BackPanel,
		GotoBuyQuartz,
		GotoBuyGold,
		Update,
	}
}

namespace ElneRo.InvokeExtension {
	public static class InvokeExtension {
		/// <summary>
		/// Calls the action when it is not null. An exception from it is logged and goes no further.
		/// </summary>
		public static void InvokeSafe(this System.Action action) {
			if(action == null) return;
			try {
				action();
			} catch(System.Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
