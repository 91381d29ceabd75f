using UnityEngine;
using System;

namespace AlmeFen
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// One entry of the asset list: where it lives, its hash, and its load state.
	/// </summary>
	//-----------------------------------------------------------------------
	public class Data
	{
		public enum State
		{
			Unknown,
			NotExists,
			Exists,
			Loading,
			Loaded,
		}

		/// <summary>
		/// Path in the list, e.g. "Assets/AssetBundles/BGM/login_bgm_Loop.mp3".
		/// </summary>
		public string fullPath = string.Empty;

		/// <summary>
		/// Folder part of fullPath, with a trailing slash.
		/// </summary>
		public string path = string.Empty;

		/// <summary>
		/// File name without its extension (the scene name for a scene entry).
		/// </summary>
		public string file = string.Empty;

		/// <summary>
		/// File name with its extension.
		/// </summary>
		public string fileName = string.Empty;

		/// <summary>
		/// MD5 of the downloaded file; empty means the file is not checked.
		/// </summary>
		public string md5 = string.Empty;

		public string category = string.Empty;

		public Define.EntryType type = Define.EntryType.Asset;

		/// <summary>
		/// The bundle that holds this entry, or null when the entry is its own file.
		/// </summary>
		public Data pack = null;

		public State state = State.Unknown;

		public AssetBundle asset = null;

		public byte[] bytes = null;

		public int refcount = 0;

		public bool isDownloadOnly = false;

		public Action<Data> onCompleted = null;

		public bool IsUnknown { get { return state == State.Unknown; } }
		public bool IsExists { get { return state == State.Exists; } }
		public bool IsLoading { get { return state == State.Loading; } }
		public bool IsLoaded { get { return state == State.Loaded; } }

		/// <summary>
		/// True for bundles (assets and scenes), which are stored with a ".unity3d" suffix.
		/// </summary>
		public bool IsAsset { get { return type != Define.EntryType.Raw; } }

		public Data( string _fullPath, string _md5, Define.EntryType _type )
		{
			fullPath = _fullPath;
			md5 = _md5 ?? string.Empty;
			type = _type;
			int slash = fullPath.LastIndexOf( '/' );
			path = slash >= 0 ? fullPath.Substring( 0, slash + 1 ) : string.Empty;
			fileName = fullPath.Substring( slash + 1 );
			int dot = fileName.LastIndexOf( '.' );
			file = dot > 0 ? fileName.Substring( 0, dot ) : fileName;
		}

		/// <summary>
		/// Local file of this entry under the cache folder.
		/// </summary>
		public string LocalPath
		{
			get { return Manager.AssetPath + fullPath + ( IsAsset ? ".unity3d" : string.Empty ); }
		}

		/// <summary>
		/// Download URL of this entry.
		/// </summary>
		public string Url
		{
			get { return Manager.DownloadUrl + fullPath + ( IsAsset ? ".unity3d" : string.Empty ); }
		}
	}

}	// AlmeFen
