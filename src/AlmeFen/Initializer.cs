/*
 * Reads the asset list from the local cache, or downloads it when there is no cached copy or
 * forceDownload is set, and writes a fresh download back to the cache. The text is then parsed
 * into Manager.packData, whose entries get indexed by full path, folder, category and tag, and the
 * env values are copied into Manager.assetBundleBuildEnv. A failed download calls onError and
 * stops before parsing, so only a parsed list calls onCompleted.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// Downloads the asset list LIST_FILE from Manager.DownloadUrl and fills Manager.packData and
	/// Manager.assetBundleBuildEnv. The list is JSON:
	///   { "env": { name: value }, "entries": [ { "fullPath": "Assets/AssetBundles/BGM/x.mp3", "md5": "...",
	///     "type": "Asset" | "Scene" | "Raw", "category": "BGM", "tags": [ ... ] } ] }
	/// fullPath is the key the loaders ask for; md5 is the hex MD5 of the served file (empty: not checked).
	/// A bundle is served at DownloadUrl + fullPath + ".unity3d", a Raw file at DownloadUrl + fullPath.
	/// </summary>
	//-----------------------------------------------------------------------
	public class Initializer
	{
		public const string LIST_FILE = "assetlist.json";

		public Action onCompleted = null;

		public Action<string, Exception> onError = null;

		public void Load( bool forceDownload = false )
		{
			// Load returns at once; the list is read in a coroutine on Loader, so callers learn
			// the outcome only through onCompleted or onError.
			Loader.Run( LoadList( forceDownload ) );
		}

		private IEnumerator LoadList( bool forceDownload )
		{
			string url = Manager.DownloadUrl + LIST_FILE;
			string cache_path = Manager.AssetPath + LIST_FILE;
			string text = null;

			// A cached list is used as it is, with no check against the server.
			if( !forceDownload && File.Exists( cache_path ) ) {
				text = File.ReadAllText( cache_path );
			} else {
				UnityWebRequest request = UnityWebRequest.Get( url );
				request.downloadHandler = new DownloadHandlerBuffer();
				AsyncOperation op = request.Send();
				while( !op.isDone ) {
					yield return null;
				}
				// A transport error and an HTTP status of 400 or more both count as failure;
				// packData is then left as it was.
				if( !string.IsNullOrEmpty( request.error ) || request.responseCode >= 400 ) {
					Exception exception = new Exception( "asset list download failed (" + request.responseCode + ") " + request.error );
					Debug.LogError( "AlmeFen.Initializer " + url + " " + exception.Message );
					if( onError != null ) {
						onError( url, exception );
					}
					yield break;
				}
				text = request.downloadHandler.text;
				// Failing to write the cache only logs a warning; the downloaded text is still
				// parsed.
				try {
					Directory.CreateDirectory( Manager.AssetPath );
					File.WriteAllText( cache_path, text );
				} catch( Exception exception ) {
					Verbose.LogWarning( "AlmeFen.Initializer list not cached " + exception.Message );
				}
			}

			Parse( text, Manager.packData );
			Verbose.Log( "AlmeFen.Initializer " + Manager.packData.dataList.Count + " entries from " + url );
			if( onCompleted != null ) {
				onCompleted();
			}
		}

		private static void Parse( string text, Manager.Pack pack )
		{
			// The pack is cleared so a reload replaces its entries, but Parse itself does not
			// clear Manager.assetBundleBuildEnv, so env names missing from a new list keep their
			// old values.
			pack.Clear();
			JObject root = JObject.Parse( text );
			JObject env = root["env"] as JObject;
			if( env != null ) {
				foreach( JProperty property in env.Properties() ) {
					Manager.assetBundleBuildEnv[property.Name] = (string)property.Value;
				}
			}
			JArray entries = root["entries"] as JArray;
			// With no entries array the pack stays empty after the Clear above.
			if( entries == null ) {
				return;
			}
			foreach( JToken entry in entries ) {
				string full_path = (string)entry["fullPath"];
				// Entries without a fullPath are skipped, and for a repeated fullPath only the
				// first entry is kept.
				if( string.IsNullOrEmpty( full_path ) || pack.dataDic.ContainsKey( full_path ) ) {
					continue;
				}
				Define.EntryType type = Define.EntryType.Asset;
				string type_name = (string)entry["type"];
				// A missing type means Asset; the name is matched ignoring case, so "scene" gives
				// Scene.
				if( !string.IsNullOrEmpty( type_name ) ) {
					type = (Define.EntryType)Enum.Parse( typeof( Define.EntryType ), type_name, true );
				}
				Data data = new Data( full_path, (string)entry["md5"], type );
				// A missing category becomes the empty string, so such entries share the "" key in
				// categoryDic.
				data.category = (string)entry["category"] ?? string.Empty;
				pack.dataList.Add( data );
				pack.dataDic.Add( full_path, data );
				// data.path keeps its trailing slash, e.g. "Assets/AssetBundles/BGM/"; a path
				// without a slash is filed under "".
				AddTo( pack.directoryDic, data.path, data );
				AddTo( pack.categoryDic, data.category, data );
				JArray tags = entry["tags"] as JArray;
				if( tags != null ) {
					foreach( JToken tag in tags ) {
						AddTo( pack.tagDic, (string)tag, data );
					}
				}
			}
		}

		/// <summary>
		/// The list for a key is made on first use; the same Data can sit in several lists across
		/// the dictionaries.
		/// </summary>
		private static void AddTo( Dictionary<string, List<Data>> dictionary, string key, Data data )
		{
			List<Data> list;
			if( !dictionary.TryGetValue( key, out list ) ) {
				list = new List<Data>();
				dictionary.Add( key, list );
			}
			list.Add( data );
		}
	}

}	// AlmeFen
