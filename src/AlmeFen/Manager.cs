/*
 * Keeps a static registry of asset entries and works out where their files live, checks whether
 * they are present and intact, and loads, unloads and saves them. Entries are looked up first in
 * packData and then in each Pack in packDictionary, but the directory, category and tag lookups
 * and the string forms of LoadLevel and LoadBinary use packData alone. An entry whose pack is set
 * is handled through that pack entry for state checks, loading and reference counting. CheckState
 * moves Unknown entries to Exists, NotExists or Loaded, and the unload methods move Loaded entries
 * back to Exists or NotExists from what is on disk.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// エントリ管理
	/// </summary>
	//-----------------------------------------------------------------------
	public class Manager
	{
		//--------------------------------------------------------
		// アクセサ
		//--------------------------------------------------------
		/// <summary>
		/// サーバーパス取得
		/// </summary>
		public static string hostUrl = string.Empty;

		/// <summary>
		/// データバージョン
		/// </summary>
		public static string dataVersion = string.Empty;

		/// <summary>
		/// エラー処理デリゲート取得
		/// </summary>
		public static Action<string, Exception> onError = null;

		/// <summary>
		/// 格納用データパック
		/// </summary>
    public static Pack packData = new Pack();
    
		/// <summary>
		/// 格納用データパック辞書
		/// </summary>
    public static Dictionary<string, Pack> packDictionary = new Dictionary<string, Pack>();

		/// <summary>
		/// assetBundleBuild時に格納された環境変数
		/// </summary>
		public static Dictionary<string, string> assetBundleBuildEnv = new Dictionary<string, string>();

		/// <summary>
		/// 言語
		/// </summary>
		public static Define.Language language = Define.Language.jp;

		/// <summary>
		/// ダウンロード元URL取得.
		/// </summary>
		public static string DownloadUrl
		{
			get
			{
				// Each of the four parts gets exactly one trailing slash. For example, hostUrl
				// "cdn", dataVersion "v1" and language jp give "cdn/Android/v1/jp/", and an empty
				// hostUrl or dataVersion becomes a bare "/" segment.
				return string.Format("{0}{1}{2}{3}", hostUrl.EndsWith("/") ? hostUrl : hostUrl + "/",
										 PlatformString.EndsWith("/") ? PlatformString : PlatformString + "/",
										 dataVersion.EndsWith("/") ? dataVersion : dataVersion + "/",
										 LanguageString.EndsWith("/") ? LanguageString : LanguageString + "/");
			}
		}

		/// <summary>
		/// 登録データ数取得.
		/// </summary>
		public static int DataMax
		{
			get { return packData.dataList.Count; }
		}

		/// <summary>
		/// プラットフォーム文字列取得.
		/// </summary>
		public static string PlatformString
		{
			get
			{
				// The value does not depend on the running platform: it is always "Android".
				return Define.Platform.Android.ToString();
			}
		}

		/// <summary>
		/// 言語文字列取得.
		/// </summary>
		public static string LanguageString
		{
			get
			{
				return language.ToString();
			}
		}

		/// <summary>
		/// アセットの相対パス取得.
		/// </summary>
		public static string AssetRelPath
		{
			get
			{
				// The relative part is chosen by the running platform. AssetPath adds the root in
				// front of it.
				switch( Application.platform ) {
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.WindowsEditor:
						// In the editor this is joined to Application.dataPath, so it points to an
						// AssetBundle folder next to the project's Assets folder.
						return "/../AssetBundle/";	// AssetBundle専用パス
					case RuntimePlatform.OSXPlayer:
					case RuntimePlatform.WindowsPlayer:
						return "/StreamingAssets/";
					case RuntimePlatform.IPhonePlayer:
					case RuntimePlatform.Android:
						return "/Library/Caches/AssetBundle/";
					default:
						// On any other platform the asset path is the persistent data path itself.
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// アセットフォルダのパス取得
		/// </summary>
		public static string AssetPath
		{
			get {
				// Only the editor uses the project's data path, so bundles built there can be read
				// in place. Players use the writable persistent data path, which is where Save
				// writes.
				if( Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ) {
					return Application.dataPath + AssetRelPath;
				} else {
					return Application.persistentDataPath + AssetRelPath;
				}
			}
		}

		/// <summary>
		/// アセットロード時のパス文字列取得
		/// </summary>
		public static string LoadPathAtWWW
		{
			get
			{
				string path = AssetPath;
				if( Application.platform == RuntimePlatform.WindowsPlayer ) {
					return "file:///" + path;
				} else {
					return "file://" + path;
				}
			}
		}

		//--------------------------------------------------------
		// 実行
		//--------------------------------------------------------
		/// <summary>
		/// データのstate値を更新.
		/// </summary>
		public static void CheckState( Data data )
		{
			// Pack
			if( data.pack != null ) {
				// Pack members have no state of their own to probe. The pack entry's state is
				// updated instead.
				CheckState( data.pack );
				return;
			}

			// Unknown以外はなにもしない
			if( !data.IsUnknown ) {
				// Entries already known to be Exists, NotExists, Loading or Loaded are left as
				// they are, so the disk is only probed once per entry until an unload resets the
				// state.
				return;
			}

			// すでに読み込んでいる場合の特殊処理
			if( data.asset != null || data.bytes != null ) {
				// Bytes or an asset already held in memory count as Loaded, whether or not the
				// file is still on disk.
				data.state = Data.State.Loaded;
				return;
			}

			// ファイルパスを取得
			string file_path = AssetPath + data.fullPath;
			// Asset entries are stored with a ".unity3d" suffix, and raw entries are stored under
			// their plain path.
			if( data.IsAsset ) {
				file_path = file_path + ".unity3d";
			}

			// ファイルが存在していることを確認
			if( File.Exists( file_path ) ) {
				// When a hash is registered, a file that is present but has different contents
				// counts as missing, so it will be fetched again.
				if( !string.IsNullOrEmpty( data.md5 ) ) {
					string md5 = Utility.GetMD5Hash( file_path );
					// The comparison ignores case, so a stored lowercase hash matches the
					// uppercase hex that GetMD5Hash returns.
					if( Utility.isSameHash( md5, data.md5 ) ) {
						data.state = Data.State.Exists;
					} else {
						Verbose.LogWarning( "AlmeFen.CheckState MD5 " + data.fullPath + " hash[" + md5 + "] md5[" + data.md5 + "]" );
						data.state = Data.State.NotExists;
					}
				} else {
					// With no registered hash, the file being present is enough.
					data.state = Data.State.Exists;
				}
			} else {
				data.state = Data.State.NotExists;
			}
		}

		/// <summary>
		/// データをクリア.
		/// </summary>
		public static void Clear()
		{
			// Only the registries are emptied. hostUrl, dataVersion, language and onError keep
			// their values, and assets that are already loaded are not unloaded here.
			packData.Clear();
			packDictionary.Clear();
			assetBundleBuildEnv.Clear();
		}

		/// <summary>
		///	登録済みデータ取得.
		/// </summary>
		public static Data GetData( string path )
		{
			// packData takes priority over packDictionary. The packs are then searched in the
			// dictionary's enumeration order, and the first match is returned.
			if( packData.dataDic.ContainsKey( path ) ) {
				return packData.dataDic[path];
			}

			foreach( Pack pack in packDictionary.Values ) {
				if( pack.dataDic.ContainsKey( path ) ) {
					return pack.dataDic[path];
				}
			}

			return null;
		}

		/// <summary>
		///	登録済みデータ取得.
		/// </summary>
		public static List<Data> GetData( string[] paths )
		{
			if( paths == null ) {
				return null;
			}
			List<Data> data_list = new List<Data>();
			for( int i = 0; i < paths.Length; ++i ) {
				// An unknown path adds null at its own index, so the result stays aligned with the
				// input array.
				data_list.Add( GetData( paths[i] ) );
			}
			return data_list;
		}

		/// <summary>
		///	指定ディレクトリパスの登録済みデータ取得.
		/// </summary>
		public static List<Data> GetDirectoryData( string path )
		{
			if( packData.directoryDic.ContainsKey( path ) ) {
				return packData.directoryDic[path];
			}
			return null;
		}

		/// <summary>
		///	指定ディレクトリパスの登録済みデータ配列取得.
		/// </summary>
		public static List<Data> GetDirectoryData( string[] paths )
		{
			if( paths == null ) {
				return null;
			}
			List<Data> data_list = new List<Data>();
			for( int i = 0; i < paths.Length; ++i ) {
				// Unknown directories add nothing. The results are joined in input order, so a
				// repeated path adds its entries twice.
				data_list.AddRange( GetDirectoryData( paths[i] ) ?? new List<Data>() );
			}
			return data_list;
		}

		/// <summary>
		///	カテゴリ指定の登録済みデータ取得.
		/// </summary>
		public static List<Data> GetCategoryData( string category )
		{
			if( packData.categoryDic.ContainsKey( category ) ) {
				return packData.categoryDic[category];
			}
			return null;
		}

		/// <summary>
		///	カテゴリ指定の登録済みデータ取得.
		/// </summary>
		public static List<Data> GetCategoryData( string[] categories )
		{
			if( categories == null ) {
				return null;
			}
			List<Data> data_list = new List<Data>();
			for( int i = 0; i < categories.Length; ++i ) {
				data_list.AddRange( GetCategoryData( categories[i] ) ?? new List<Data>() );
			}
			return data_list;
		}

		/// <summary>
		///	タグ指定の登録済みデータ取得.
		/// </summary>
		public static List<Data> GetTagData( string tag )
		{
			if( packData.tagDic.ContainsKey( tag ) ) {
				return packData.tagDic[tag];
			}
			return null;
		}

		/// <summary>
		///	タグ指定の登録済みデータ取得.
		/// </summary>
		public static List<Data> GetTagData( string[] tags )
		{
			if( tags == null ) {
				return null;
			}
			List<Data> data_list = new List<Data>();
			for( int i = 0; i < tags.Length; ++i ) {
				data_list.AddRange( GetTagData( tags[i] ) ?? new List<Data>() );
			}
			return data_list;
		}

		/// <summary>
		///	カテゴリ、タグ指定の登録済みデータ取得.
		/// </summary>
		public static List<Data> GetCategoryTagData( string category, string tag )
		{
			var data_list = Manager.GetTagData( tag );
			if( data_list == null ) {
				return null;
			}
			// FindAll builds a new list, so the list stored in tagDic is left unchanged.
			data_list = data_list.FindAll( t => {
				return t.category.Equals( category );
			} );
			return data_list;
		}

		/// <summary>
		///	アセットの取得.
		/// </summary>
		public static UnityEngine.Object Load( string file )
		{
			if( file == null || file == string.Empty ) {
				return null;
			}
			if( packData.dataDic.ContainsKey( file ) ) {
				return Load( packData.dataDic[file] );
			}
			// Same lookup order as GetData: packData first, then each pack in packDictionary.
			foreach( Pack pack in packDictionary.Values ) {
				if( pack.dataDic.ContainsKey( file ) ) {
					return Load( pack.dataDic[file] );
				}
			}
			return null;
		}

		/// <summary>
		///	アセットの取得.
		/// </summary>
		public static UnityEngine.Object Load( Data data )
		{
			if( data == null ) {
				return null;
			}
			// A pack member is taken from its pack's asset by the member's fullPath. If the pack
			// is not loaded yet, null is returned.
			if( data.pack != null ) {
				if( data.pack.asset != null ) {
					return data.pack.asset.LoadAsset( data.fullPath );
				}
			} else if( data.asset != null ) {
				// A stand-alone entry returns its own asset's mainAsset.
				return data.asset.mainAsset;
			}
			return null;
		}

		/// <summary>
		///	シーンの遷移
		/// </summary>
		public static void LoadLevel( string file )
		{
			if( !packData.dataDic.ContainsKey( file ) ) {
				return;
			}
			LoadLevel( packData.dataDic[file] );
		}

		/// <summary>
		///	シーンの遷移
		/// </summary>
		public static void LoadLevel( Data data )
		{
			if( data == null ) {
				return;
			}
			// A scene entry must have been loaded first: its asset must be in memory before
			// SceneManager can open the scene by data.file.
			if( data.asset == null ) {
				return;
			}
			if( data.type != Define.EntryType.Scene ) {
				return;
			}
			SceneManager.LoadScene( data.file );
		}

		/// <summary>
		///	単純バイナリの取得.
		/// </summary>
		public static byte[] LoadBinary( string file )
		{
			if( !packData.dataDic.ContainsKey( file ) ) {
				return null;
			}
			return LoadBinary( packData.dataDic[file] );
		}

		/// <summary>
		///	単純バイナリの取得.
		/// </summary>
		public static byte[] LoadBinary( Data data )
		{
			if( data == null ) {
				return null;
			}
			// This only returns bytes already held in memory. It does not read the file from disk.
			return data.bytes;
		}

		/// <summary>
		///	データの有無チェック.
		/// </summary>
		public static bool Exists( Data data )
		{
			// This can change the entry's state. An entry that is still Unknown gets its file and
			// hash checked here.
			CheckState( data );
			if( data.IsExists ) {
				return true;
			}
			if( data.IsLoading ) {
				return true;
			}
			if( data.IsLoaded ) {
				return true;
			}
			return false;
		}

		/// <summary>
		///	データの有無チェック.
		/// </summary>
		public static bool Exists( string file )
		{
			Data data = GetData( file );
			// A path that is not registered reports false without any disk access.
			return data != null && Exists( data );
		}

		/// <summary>
		///	ファイルの有無チェック.
		/// </summary>
		public static bool ExistsFile( Data data )
		{
			// Unlike CheckState, this looks only at the file's presence. It ignores the state, the
			// hash and any pack.
			string file_path = AssetPath + data.fullPath;
			if( data.IsAsset ) {
				file_path = file_path + ".unity3d";
			}
			return System.IO.File.Exists( file_path );
		}

		/// <summary>
		///	キャッシュフォルダの削除.
		/// </summary>
		public static void RemoveCaches()
		{
			try {
				string asset_path = AssetPath;
				if( System.IO.Directory.Exists( asset_path ) ) {
					// The delete is recursive and removes every cached file under AssetPath. In
					// the editor this is the AssetBundle folder beside the project.
					System.IO.Directory.Delete( asset_path, true );
				}
			} catch( System.Exception exception ) {
				// Failures are not rethrown. They go to onError along with the folder path, or are
				// dropped if no handler is set.
				if( onError != null ) {
					onError( AssetPath, exception );
				}
			}
		}

		/// <summary>
		///	アセット全てをアンロード.
		/// </summary>
		public static void UnloadAll( bool unloadAllLoadedObjects = true )
		{
			// Only entries in packData are visited. Entries in packDictionary keep their assets
			// and reference counts.
			int max = packData.dataList.Count;
			for( int i = 0; i < max; ++i ) {
				Data data = packData.dataList[i];
				if( data == null ) {
					continue;
				}
				// The reference count is forced to zero rather than decremented, so any later
				// Unload call starts from zero.
				data.refcount = 0;
				Data target = data;
				// A member releases its pack. The pack's asset can therefore be unloaded more than
				// once in a pass, but after the first time the asset is null and the call is
				// skipped.
				if( data.pack != null ) {
					target = data.pack;
				}
				if( target.asset != null ) {
					target.asset.Unload( unloadAllLoadedObjects );
				}
				target.asset = null;
				target.bytes = null;
				// Only Loaded entries are moved back to a disk state. Unknown and NotExists
				// entries keep theirs.
				if( target.state == Data.State.Loaded ) {
					// ファイルパスを取得
					string file_path = AssetPath + target.fullPath;
					if( target.IsAsset ) {
						file_path = file_path + ".unity3d";
					}

					// ファイルが存在していることを確認
					if( System.IO.File.Exists( file_path ) ) {
						target.state = Data.State.Exists;
					} else {
						target.state = Data.State.NotExists;
					}
				}
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void Unload( Data data, bool unloadAllLoadedObjects = false )
		{
			if( data == null ) {
				return;
			}
			if( data.pack != null ) {
				// Unloading a member counts against the pack's reference count, not the member's
				// own.
				Unload( data.pack, unloadAllLoadedObjects );
				return;
			}
			// The count is decremented first. For example, a count of 2 becomes 1 and the method
			// returns early, and the next call takes it to 0 and releases the asset and bytes. A
			// count already at 0 goes negative and still releases.
			if( --data.refcount > 0 ) {
				return;
			}
			if( data.asset != null ) {
				Verbose.Log( "AlmeFen Unload start" + data.fileName );
				data.asset.Unload( unloadAllLoadedObjects );
				Verbose.Log( "AlmeFen Unload end" + data.fileName );
				data.asset = null;

			}
			if( data.bytes != null ) {
				data.bytes = null;
			}
			// The state is reset from the file's presence alone, without the hash check used by
			// CheckState.
			if( data.state == Data.State.Loaded ) {
				// ファイルパスを取得
				string file_path = AssetPath + data.fullPath;
				if( data.IsAsset ) {
					file_path = file_path + ".unity3d";
				}

				// ファイルが存在していることを確認
				if( System.IO.File.Exists( file_path ) ) {
					data.state = Data.State.Exists;
				} else {
					data.state = Data.State.NotExists;
				}
			}
		}

		/// <summary>
		///	アセットをアンロード
		/// </summary>
		public static void Unload( string file, bool unloadAllLoadedObjects = false )
		{
			// An unregistered path gives null, which the Data overload ignores.
			Unload( GetData( file ), unloadAllLoadedObjects );
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void Unload( string[] files, bool unloadAllLoadedObjects = false )
		{
			if( files == null ) {
				return;
			}
			for( int i = 0; i < files.Length; ++i ) {
				Unload( files[i], unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadDirectory( string path, bool unloadAllLoadedObjects = false )
		{
			if( !packData.directoryDic.ContainsKey( path ) ) {
				return;
			}
			var data_list = packData.directoryDic[path];
			// Each entry in the directory is unloaded once, so each loses one reference.
			foreach( Data data in data_list ) {
				Unload( data, unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadDirectory( string[] paths, bool unloadAllLoadedObjects = false )
		{
			if( paths == null ) {
				return;
			}
			for( int i = 0; i < paths.Length; ++i ) {
				UnloadDirectory( paths[i], unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadCategory( string category, bool unloadAllLoadedObjects = false )
		{
			if( !packData.categoryDic.ContainsKey( category ) ) {
				return;
			}
			var data_list = packData.categoryDic[category];
			foreach( Data data in data_list ) {
				Unload( data, unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadCategory( string[] categories, bool unloadAllLoadedObjects = false )
		{
			if( categories == null ) {
				return;
			}
			for( int i = 0; i < categories.Length; ++i ) {
				UnloadCategory( categories[i], unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadTag( string tag, bool unloadAllLoadedObjects = false )
		{
			if( !packData.tagDic.ContainsKey( tag ) ) {
				return;
			}
			var data_list = packData.tagDic[tag];
			foreach( Data data in data_list ) {
				Unload( data, unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	アセットをアンロード.
		/// </summary>
		public static void UnloadCategoryTag( string category, string tag, bool unloadAllLoadedObjects = false )
		{
			if( !packData.tagDic.ContainsKey( tag ) ) {
				return;
			}
			var data_list = packData.tagDic[tag];
			foreach( Data data in data_list ) {
				// Only entries in the tag whose category matches exactly are unloaded.
				if( string.Compare( data.category, category ) != 0 ) {
					continue;
				}
				Unload( data, unloadAllLoadedObjects );
			}
		}

		/// <summary>
		///	ローカルへのセーブ.
		/// </summary>
		public static Exception Save( Data data, byte[] bytes )
		{
			string directory = AssetPath + data.path;
			string file_path = AssetPath + data.fullPath;
			// The ".unity3d" suffix here depends on the entry type not being Raw, whereas
			// CheckState and ExistsFile add it based on IsAsset.
			if( data.type != Define.EntryType.Raw ) {
				file_path = file_path + ".unity3d";
			}

			// The directory comes from data.path and is created if needed. FileMode.Create
			// truncates an existing file, so a new download replaces the old one.
			try { 
				if( !Directory.Exists( directory ) ) {
					Directory.CreateDirectory( directory );
				}

				// ファイルの書き出し
				using( FileStream fs = new FileStream( file_path, FileMode.Create, FileAccess.Write ) ) {
					fs.Write( bytes, 0, bytes.Length );
				}
			} catch( Exception exception ) {
				// Errors are returned rather than thrown, and null means the write succeeded.
				return exception;
			}

			return null;
		}

		//--------------------------------------------------------
		// 委譲
		//--------------------------------------------------------
		/// <summary>
		///	データパック.
		/// </summary>
		public class Pack
		{
			/// <summary>
			/// 登録データ配列
			/// </summary>
			public List<Data> dataList = new List<Data>();

			/// <summary>
			/// 登録データ辞書配列
			/// </summary>
			public Dictionary<string, Data>	dataDic = new Dictionary<string, Data>();

			/// <summary>
			/// ディレクトリ別登録データ辞書配列
			/// </summary>
			public Dictionary<string, List<Data>>	directoryDic = new Dictionary<string, List<Data>>();

			/// <summary>
			/// カテゴリ別登録データ辞書配列
			/// </summary>
			public Dictionary<string, List<Data>>	categoryDic = new Dictionary<string, List<Data>>();

			/// <summary>
			/// タグ別登録データ辞書配列
			/// </summary>
			public Dictionary<string, List<Data>>	tagDic = new Dictionary<string, List<Data>>();

			/// <summary>
			/// データをクリア.
			/// </summary>
			public void Clear()
			{
				// Every index holds references into the same entries, so all of them are cleared
				// together to keep the lookups consistent.
				dataList.Clear();
				dataDic.Clear();
				directoryDic.Clear();
				categoryDic.Clear();
				tagDic.Clear();
			}
		}
	}

}	// AlmeFen
