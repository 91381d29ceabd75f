/*
 * A MonoBehaviour that queues entry load requests on a LoadRoutine added to the same GameObject,
 * runs them as a coroutine, and reports the results through callbacks. Add requests are accepted
 * only while the loader is idle. Run wires the routine's callbacks and sets isBusy, and OnFinished
 * clears the routine and resets isBusy, so the loader can be filled and run again. Successful
 * downloads that the routine flags for writing are saved through Manager.Save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// シンプルなアセットバンドルローダー
	/// </summary>
	//-----------------------------------------------------------------------
	public class SimplexLoader : MonoBehaviour 
	{
		//--------------------------------------------------------
		// 変数
		//--------------------------------------------------------
		/// <summary>
		/// ロードルーチン
		/// </summary>
        protected LoadRoutine routine;

        /// <summary>
        /// 処理中フラグ
        /// </summary>
        protected bool isBusy = false;

        /// <summary>
        /// 終了処理デリゲート
        /// </summary>
        protected Action<SimplexLoader> onFinished = null;

        /// <summary>
        /// エラー処理デリゲート
        /// </summary>
        protected Action<string, Exception> onError = null;

        /// <summary>
        /// 警告処理デリゲート
        /// </summary>
        protected Action<string, Exception> onWarning = null;

        //--------------------------------------------------------
		// 外部実行
		//--------------------------------------------------------
        /// <summary>
        /// ロード要求の登録.
        /// </summary>
        public void Add( Data data, Action<Data> dlgt = null, bool download_only = false )
        {
            // Requests made during a run are dropped without notice.
            if( isBusy ) {
                return;
            }
			// A pack member is queued as its pack entry, so the pack is loaded once and its
			// reference count rises for each member request.
			if( data.pack != null ) {
				Add( data.pack, dlgt, download_only );
				return;
			}
			// A download-only request takes no reference, because nothing will be held in memory
			// that needs unloading.
			if( download_only ) {
				data.onCompleted += dlgt;
				data.isDownloadOnly = download_only;
				routine.Add( data );
			} else {
				// An entry already queued is not added again. It gains a reference and another
				// completion callback, so each caller still gets notified.
				if( routine.Contains( data ) ) {
					data.refcount += 1;
					data.onCompleted += dlgt;
					// isDownloadOnly ends up with whatever the latest request for the entry asked
					// for.
					data.isDownloadOnly = download_only;
				} else {
					data.refcount += 1;
					data.onCompleted += dlgt;
					data.isDownloadOnly = download_only;
					routine.Add( data );
				}
			}
        }

        /// <summary>
        /// ロード要求の登録.
        /// </summary>
        public void Add( Data[] data, Action<Data> dlgt = null, bool download_only = false )
        {
            if( data == null ) {
                return;
            }
            for( int i=0;i<data.Length;++i ) {
                Add( data[i], dlgt, download_only );
            }
        }

        /// <summary>
        /// ロード要求の登録.
        /// </summary>
        public void Add( List<Data> data, Action<Data> dlgt = null, bool download_only = false )
        {
            if( data == null ) {
                return;
            }
            for( int i=0;i<data.Count;++i ) {
                Add( data[i], dlgt, download_only );
            }
        }

		/// <summary>
		/// ロード要求の実行.
		/// </summary>
		public void Run( Action<SimplexLoader> finished = null, Action<string, Exception> error = null, Action<string, Exception> warning = null, bool retry = true )
		{
			if( isBusy ) {
				return;
			}

            // Callbacks are reassigned on every run, so handlers from an earlier run are replaced.
            routine.onFinished = OnFinished;
            routine.onSuccess = OnSuccess;
            routine.onFailed = OnFailed;

            onFinished = finished;
            onError = error;
            onWarning = warning;

            StartCoroutine( routine.Run( true ) );

			// The busy flag blocks further Add and Run calls until OnFinished resets it.
			isBusy = true;
		}

        /// <summary>
        /// ロード要求の中断.
        /// </summary>
        public void Abort()
        {
            routine.Abort();
        }

        /// <summary>
        /// ロード成功時のイベント.
        /// </summary>
        private void OnSuccess( Data data, byte[] bytes, bool write )
        {
            if( bytes == null ) {
                return;
            }
            // Only results that the routine flags for writing are saved. A failed save is reported
            // as a warning and does not stop the run.
            if( write ) {
				Exception exception = Manager.Save( data, bytes );
                if( exception != null ) {
                    string file_path = Manager.AssetPath + data.fullPath;
                    if( onWarning != null ) {
						onWarning( file_path, exception );
                    }
                }
            }
        }
		
        /// <summary>
        /// ロード失敗時のイベント.
        /// </summary>
        private void OnFailed( string path, Exception exception )
        {
			// One failed entry aborts the rest of the run before the error is reported.
			Abort();
			if( onError != null ) {
				onError( path, exception );
			}
        }

		/// <summary>
		/// ロード要求の終了.
		/// </summary>
		private void OnFinished( LoadRoutine _routine )
		{
			// The routine is cleared before the callback, so a finished handler can queue and run
			// a new batch.
			routine.Clear();
			isBusy = false;
			if( onFinished != null ) {
				onFinished( this );
			}
		}

        /// <summary>
        /// 生成イベント.
        /// </summary>
        private void Awake()
        {
            // The routine lives on the same GameObject and is destroyed together with this
            // component in OnDestroy.
            routine = gameObject.AddComponent<LoadRoutine>();
        }

        /// <summary>
        /// 終了イベント.
        /// </summary>
        private void OnDestroy()
        {
            if( routine != null ) {
                Destroy( routine );
                routine = null;
            }
        }
    }
	
}	// AlmeFen
