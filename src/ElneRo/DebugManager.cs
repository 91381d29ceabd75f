/*
 * Persistent singleton that collects debug data: up to eight timed messages in fixed slots,
 * appended lines of debug text, and event-button entries that pair a title with a target object, a
 * function name and an optional argument. The static entry points go through
 * MonoBehaviourSingleton<DebugManager>.Instance and return at once outside play mode. Messages and
 * text are also dropped while IsDrawDebugInfo is false, and OnAwake sets it false whatever the
 * serialized value was, so it has to be turned on before anything is recorded.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ElneRo {
    /// <summary>
    /// デバッグ関連のマネージャー
    /// </summary>
    public class DebugManager : MonoBehaviourSingleton<DebugManager> {
        /// <summary>
        /// メッセージボックスの最大数
        /// </summary>
        private const int BOX_MAX = 8;

        /// <summary>
        /// メモリ使用量表示
        /// </summary>
        public bool IsDrawMemory = false;

        /// <summary>
        /// デバッグ情報を表示しているか。
        /// </summary>
        public bool IsDrawDebugInfo = true;

        /// <summary>
        /// 文字サイズ
        /// </summary>
        public int FontSize = 14;

        /// <summary>
        /// 文字色
        /// </summary>
        public Color FontColor = Color.white;

        /// <summary>
        /// デバッグメッセージ
        /// </summary>
        private KeyValuePair<string, float>[] _debugMessageList;

        /// <summary>
        /// デバッグ情報
        /// </summary>
        private StringBuilder _debugString;

        /// <summary>
        /// キャッシュメッセージ
        /// </summary>
        private StringBuilder _cacheString;

        /// <summary>
        /// イベントリスト
        /// </summary>
        private List<EventData> _eventList;

        /// <summary>
        /// イベントリストのスクロール位置
        /// </summary>
        private Vector2 _eventScrollPos;

        protected override void OnAwake() {
            // DontDestroyOnLoad keeps this object alive across scene loads.
            DontDestroyOnLoad(gameObject);

            // The array starts with BOX_MAX default pairs whose null keys mark free slots.
            _debugMessageList = new KeyValuePair<string, float>[BOX_MAX];
            _debugString = new StringBuilder();

            // Overrides the inspector default of true, so nothing is recorded until
            // IsDrawDebugInfo is set again.
            IsDrawDebugInfo = false;

            _eventList = new List<EventData>();
        }
        
        /// <summary>
        /// イベントボタンを追加する。
        /// </summary>
        public static void AddEventButton(string title, GameObject target, string functionName) {
            // Same as the four-argument overload, with a null argument.
            MonoBehaviourSingleton<DebugManager>.Instance._AddEventButton(title, target, functionName, null);
        }
        
        /// <summary>
        /// イベントボタンを追加する。
        /// </summary>
        public static void AddEventButton(string title, GameObject target, string functionName, object obj) {
            MonoBehaviourSingleton<DebugManager>.Instance._AddEventButton(title, target, functionName, obj);
        }
        
        /// <summary>
        /// イベントボタンを追加する。
        /// </summary>
        private void _AddEventButton(string title, GameObject target, string functionName, object obj) {
            // Entries are appended in call order with no duplicate check, so adding the same title
            // twice gives two entries.
            _eventList.Add(new EventData(title, target, functionName, obj));
        }
    
        /// <summary>
        /// メッセージボックスを描画する
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="interval">消すまでの秒数</param>
        public static void DrawDebugMessageBox(string msg, float interval) {
            if(false == Application.isPlaying) {
				return;
            }

            if(MonoBehaviourSingleton<DebugManager>.Instance.IsDrawDebugInfo) {
                // Linear scan for the first slot whose key is null or empty; with slots 0 to 2
                // filled, id ends at 3.
                int id = 0;
                for(; id < BOX_MAX; id++) {
                    if(string.IsNullOrEmpty(MonoBehaviourSingleton<DebugManager>.Instance._debugMessageList[id].Key)) {
                        break;
                    }
                }

                // With all eight slots in use the new message is dropped, not queued and not
                // written over an older one.
                if(BOX_MAX <= id) {
                    return;
                }

                // The value holds an absolute expiry time: at Time.time 10 with interval 2.5 it
                // stores 12.5.
                MonoBehaviourSingleton<DebugManager>.Instance._debugMessageList[id] = new KeyValuePair<string, float>(msg, Time.time + interval);
            }
        }

        /// <summary>
        /// デバッグ情報を表示
        /// </summary>
        public static void AddDebugText(string msg) {
            if (!Application.isPlaying) {
                return;
            }

            if(MonoBehaviourSingleton<DebugManager>.Instance.IsDrawDebugInfo) {
                // AppendLine adds a newline after each message, so the builder grows by one line
                // per call.
                MonoBehaviourSingleton<DebugManager>.Instance._debugString.AppendLine(msg);
            }
        }
    
        void Start() {
        }

        /// <summary>
        /// イベント表示用データ
        /// </summary>
        private class EventData {
            /// <summary>
            /// All four properties have private setters, so an entry cannot change after
            /// construction.
            /// </summary>
            public string title { get; private set; }
            public GameObject target { get; private set; }
            public string functionName { get; private set; }
            public object obj { get; private set; }

            public EventData(string title, GameObject target, string functionName, object obj) {
                this.title = title;
                this.target = target;
                this.functionName = functionName;
                this.obj = obj;
            }
        }
    }
}
