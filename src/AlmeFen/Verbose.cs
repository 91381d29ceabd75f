/*
 * Wraps Unity's Debug logging behind a single static switch. Every method returns without logging
 * while IsEnabled is false, and a static bool defaults to false, so all output is suppressed until
 * IsEnabled is set to true.
 */
using UnityEngine;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// コンソールログ制御
	/// </summary>
	//-----------------------------------------------------------------------
	public class Verbose
	{
		/// <summary>
		///	ログ出力の有効フラグ
		/// </summary>
		public static bool IsEnabled
		{
			set;
			get;
		}

		/// <summary>
		///	log
		/// </summary>
		public static void Log( object message, UnityEngine.Object context = null )
		{
			if( !IsEnabled ) {
				return;
			}
			// The optional context object is passed through, so clicking the console entry selects
			// that object.
			Debug.Log( message, context );
		}

		/// <summary>
		///	ログエラー
		/// </summary>
		public static void LogError( object message, UnityEngine.Object context = null )
		{
			if( !IsEnabled ) {
				return;
			}
			Debug.LogError( message, context );
		}

		/// <summary>
		///	ログ例外
		/// </summary>
		public static void LogException( System.Exception exception, UnityEngine.Object context = null )
		{
			if( !IsEnabled ) {
				return;
			}
			Debug.LogException( exception, context );
		}

		/// <summary>
		///	ログ警告
		/// </summary>
		public static void LogWarning( object message, UnityEngine.Object context = null )
		{
			if( !IsEnabled ) {
				return;
			}
			Debug.LogWarning( message, context );
		}
	}

}	// AlmeFen
