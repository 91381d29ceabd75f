using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// Loads the queued entries one after another: from the cache when the cached file is there
	/// and its MD5 matches, otherwise from the CDN (checked against the list's MD5, then handed to
	/// onSuccess to be written to the cache). Bundles become an AssetBundle, Raw files stay bytes.
	/// </summary>
	//-----------------------------------------------------------------------
	public class LoadRoutine : MonoBehaviour
	{
		public Action<LoadRoutine> onFinished = null;

		public Action<Data, byte[], bool> onSuccess = null;

		public Action<string, Exception> onFailed = null;

		private List<Data> list = new List<Data>();

		private bool isAborted = false;

		public void Add( Data data )
		{
			list.Add( data );
		}

		public bool Contains( Data data )
		{
			return list.Contains( data );
		}

		public void Clear()
		{
			list.Clear();
		}

		public void Abort()
		{
			isAborted = true;
		}

		/// <summary>
		/// write: a downloaded file is handed to onSuccess for the cache.
		/// </summary>
		public IEnumerator Run( bool write )
		{
			isAborted = false;
			// The first step returns at once, so the caller finishes its own set-up first.
			yield return null;

			for( int i = 0; i < list.Count; ++i ) {
				Data data = list[i];
				Manager.CheckState( data );
				if( data.IsLoaded ) {
					Complete( data );
					continue;
				}

				byte[] bytes = null;
				bool downloaded = false;
				if( data.IsExists ) {
					bytes = File.ReadAllBytes( data.LocalPath );
				} else {
					data.state = Data.State.Loading;
					string url = data.Url;
					UnityWebRequest request = UnityWebRequest.Get( url );
					request.downloadHandler = new DownloadHandlerBuffer();
					AsyncOperation op = request.Send();
					while( !op.isDone ) {
						if( isAborted ) {
							yield break;
						}
						yield return null;
					}
					Exception exception = null;
					if( !string.IsNullOrEmpty( request.error ) || request.responseCode >= 400 ) {
						exception = new Exception( "download failed (" + request.responseCode + ") " + request.error );
					} else {
						bytes = request.downloadHandler.data;
						if( !string.IsNullOrEmpty( data.md5 ) && !Utility.isSameHash( Utility.GetMD5Hash( bytes ), data.md5 ) ) {
							exception = new Exception( "MD5 mismatch, list " + data.md5 );
						}
					}
					if( exception != null ) {
						data.state = Data.State.NotExists;
						if( onFailed != null ) {
							onFailed( url, exception );
						}
						yield break;
					}
					downloaded = true;
				}

				if( onSuccess != null ) {
					onSuccess( data, bytes, write && downloaded );
				}
				if( data.isDownloadOnly ) {
					data.state = Data.State.Exists;
				} else {
					if( data.IsAsset ) {
						data.asset = AssetBundle.LoadFromMemory( bytes );
					} else {
						data.bytes = bytes;
					}
					data.state = Data.State.Loaded;
				}
				Complete( data );
				if( isAborted ) {
					yield break;
				}
			}

			if( onFinished != null ) {
				onFinished( this );
			}
		}

		private static void Complete( Data data )
		{
			Action<Data> callback = data.onCompleted;
			data.onCompleted = null;
			if( callback != null ) {
				callback( data );
			}
		}
	}

}	// AlmeFen
