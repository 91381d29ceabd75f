/*
 * Runs an action once after a delay in scaled or real time, using a coroutine started on a given
 * MonoBehaviour, which is the singleton itself by default. Each call gets an id from an increasing
 * counter, and the action only fires if its id is still in a shared set after the wait. CancelCall
 * removes one id, Reset and OnDestroy clear all of them, and a call that fires removes its own id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElneRo.InvokeExtension;

namespace ElneRo {
	/// <summary>
	/// 遅延呼び出しクラス。
	/// </summary>
	/// <remarks>
	/// MonoBehaviourSingletonにしているのは、
	/// 終了直前にDelayCall呼ばれるとエラーになるので、戻り値を返さないようにしているため。
	/// </remarks>
	public class DelayCaller : MonoBehaviourExtendSingleton<DelayCaller> {
		/// <summary>
		/// Ids of pending calls; a coroutine checks this set after its wait, so removing an id
		/// before then suppresses that action.
		/// </summary>
		private readonly HashSet<int> _callIds = new HashSet<int>();
		/// <summary>
		/// Starts at int.MinValue and is incremented before use, so the first id is int.MinValue +
		/// 1.
		/// </summary>
		private int _callCount = int.MinValue;
		
		public static int? DelayCall(float delay, Action action) {
			return DelayCall(MonoBehaviourExtendSingleton<DelayCaller>.Instance, delay, action);
		}
		public static int? DelayCall(MonoBehaviour executor, float delay, Action action) {
			return MonoBehaviourExtendSingleton<DelayCaller>.Instance._DelayCall(executor, false, delay, action);
		}
		public static int? DelayCallRealtime(float delay, Action action) {
			return DelayCallRealtime(MonoBehaviourExtendSingleton<DelayCaller>.Instance, delay, action);
		}
		public static int? DelayCallRealtime(MonoBehaviour executor, float delay, Action action) {
			return MonoBehaviourExtendSingleton<DelayCaller>.Instance._DelayCall(executor, true, delay, action);
		}
		public static void CancelCall(int? callId) {
			MonoBehaviourExtendSingleton<DelayCaller>.Instance._CancelCall(callId);
		}
		public static void Reset() {
			MonoBehaviourExtendSingleton<DelayCaller>.Instance._Reset();
		}

		private int? _DelayCall(MonoBehaviour executor, bool isRealtime, float delay, Action action) {
			// A null executor or a null action logs an error and returns null without starting
			// anything.
			if(executor == null) { Debug.LogError("DelayCaller._DelayCall : executor == null"); return null; }
			if(action == null) { Debug.LogError("DelayCaller._DelayCall : action == null"); return null; }
			++_callCount;
			// WaitForSecondsRealtime ignores Time.timeScale, while WaitForSeconds follows it, so a
			// scaled call makes no progress while timeScale is 0.
			if(isRealtime) executor.StartCoroutine(_DelayCallCoroutine(new WaitForSecondsRealtime(delay), action, _callCount));
			else executor.StartCoroutine(_DelayCallCoroutine(new WaitForSeconds(delay), action, _callCount));
			// MonoBehavioirにリンクが貼られて、SetActive falseでコルーチンが中断されていても重複待機するように_callIdは啓開店せずreturn。
			if(!executor.gameObject.activeInHierarchy) return null;
			// このスクリプトの中断処理用
			_callIds.Add(_callCount);
			// The caller passes this id to CancelCall; an inactive executor instead returns null
			// and leaves the id unregistered, so that call never runs its action.
			return _callCount;
		}
		private void _CancelCall(int? callId) {
			if(callId == null) return;
			_callIds.Remove((int)callId);
		}
		private IEnumerator _DelayCallCoroutine<T>(T waiting, Action action, int callId) {
			yield return waiting;
			// Removing the id before invoking makes a later CancelCall with the same id do
			// nothing.
			if(!_callIds.Contains(callId)) yield break;
			_callIds.Remove(callId);
			action.InvokeSafe();
		}
		private void _Reset() {
			_callIds.Clear();
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			_Reset();
		}
	}
}
