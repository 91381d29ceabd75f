/*
 * Loads asset bundle entries on request and hands each loaded object to the callbacks waiting for
 * it, all on one persistent GameObject. Each Load call prefixes the path and waits for the static
 * bundle list fetched by getList. It then either joins a request for the same key that is in
 * flight or just finished, or starts a new SimplexLoader component. OnLoaded only moves a request
 * into mLoadedList; Update then drains that queue, loads the asset, runs the callbacks and
 * destroys the loader. The static CDN, version and language settings take effect only when getList
 * copies them into Manager, so they must be set before the first getInstance or before a list
 * refresh.
 */
using AlmeFen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

public class AssetbundleLoader : MonoBehaviour
{
	public DestroyDelegate onDestroy;
	public delegate void CallBack(UnityEngine.Object obj);
	public delegate void DestroyDelegate();
	/// <summary>
	/// One in-flight request: the SimplexLoader component doing the work and every callback that
	/// asked for the same key.
	/// </summary>
	private class LoadingList
	{
		public SimplexLoader Loader;
		public string Key;
		public List<CallBack> Callbacks;
	}
	/// <summary>
	/// A finished request waiting for Update; it keeps the LoadingList so its callbacks and loader
	/// stay reachable.
	/// </summary>
	private class LoadedList
	{
		public string Key;
		public LoadingList Loading;
		public Data Data;
	}
	/// <summary>
	/// Entries are keyed by the path the loader reports, and OnError keeps them unique.
	/// </summary>
	private class ErrorList
	{
		public string Key;
		public bool Download;
	}
	private static Define.Language mAssetbundleLanguage;
	private Dictionary<string, LoadingList> mLoadingList;
	private List<LoadedList> mLoadedList;
	private List<ErrorList> mErrorList;
	private bool mDispErrorDialog = false;
	/// <summary>
	/// Set when a request needs a file Manager does not hold locally; cleared once no request is in
	/// flight.
	/// </summary>
	private bool mDownloading = false;
	public bool IsListDownloaded {
		get {
			return downloadAssetbundleListSuccess;
		}
	}

	/// <summary>
	/// Set by clearCache or by a failed list download; the next Load fetches the list again before
	/// starting its request.
	/// </summary>
	private static bool mNeedDownloadList = false;

	// Asset bundle path
	private readonly string assetBundleDefaultPath = "Assets/AssetBundles/";
	private static string mCDNURL = "127.0.0.1";
	private static string mAssetbundleVersion = "0";

	private static bool downloadAssetbundleListSuccess = false;
	private static bool downloadAssetbundleListFailed = false;

	private static AssetbundleLoader instance = null;
	/// <summary>
	/// Adding the AssetbundleLoader component runs Awake at once, which assigns instance, so this
	/// call and later ones return that component. DontDestroyOnLoad keeps it across scene changes.
	/// </summary>
	public static AssetbundleLoader getInstance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("AssetbundleLoader");
				obj.AddComponent<AlmeFen.Loader>();
				obj.AddComponent<AssetbundleLoader>();

				DontDestroyOnLoad(obj);
			}
			return instance;
		}
	}
	/// <summary>
	/// The list download starts here, so the static settings must already be set; the request
	/// tables that load and Update use are created right after.
	/// </summary>
	private void Awake()
	{
		instance = this;
		FroceDownloadAssetbundleList();
		InitailListVariable();
		ExcludedFromIcloudBackup();
	}
	
	/// <summary>
	/// Callbacks run here, on the frame loop, rather than inside the loader's handlers.
	/// </summary>
	void Update()
	{
		HandleLoadCompleteCallBack();
	}
	//--------------------------------------------------------------------------------
	// Common Loader
	//--------------------------------------------------------------------------------
	public void Load(string file, CallBack callback=null)
	{
		// Done before the coroutine starts so that the request waits on the refreshed list.
		CheckNeedDownloadAssetBundleListOrNot();
		Debug.Log(string.Format("AssetbundleLoader.Load [{0}]", file));
		// The prefixed path is the key used everywhere else, e.g. Load("ui/icon") is tracked as
		// "Assets/AssetBundles/ui/icon".
		StartCoroutine (load (GetDownloadFileFullPath(file), callback));
	}
	private IEnumerator load(string file, CallBack callback)
	{
		// Polls once per frame until getList's completion handler sets the success flag.
		while(!downloadAssetbundleListSuccess)
		{
			// A failed list ends the wait with null, as a failed file does.
			if(downloadAssetbundleListFailed)
			{
				if(callback != null) callback(null);
				yield break;
			}
			yield return 0;
		}

		// A second request for a file that is still loading only adds its callback; a null
		// callback is not stored.
		if(mLoadingList.ContainsKey(file))
		{
			if(callback != null)
			{
				LoadingList list = mLoadingList [file];
				List<CallBack> cbs = list.Callbacks;
				cbs.Add (callback);
				Debug.Log ("AssetbundleLoader.load already loading " + file);
			}
			yield break;
		}

		// Requests that arrive after OnLoaded but before Update drains the queue join the finished
		// entry here, matched by substring of its key, and are called in that same drain.
		foreach(LoadedList l in mLoadedList)
		{
			if(l.Key.Contains(file))
			{
				if(callback != null)
				{
					List<CallBack> cbs = l.Loading.Callbacks;
					cbs.Add (callback);
					Debug.Log ("AssetbundleLoader.load already loading " + file);
				}
				yield break;
			}
		}

		LoadingList ll = new LoadingList();
		ll.Key = file;
		ll.Loader = this.gameObject.AddComponent<SimplexLoader>();
		ll.Callbacks = new List<CallBack>();
		// Registered before the loader runs, so concurrent requests for this key find it and join.
		mLoadingList.Add(file, ll);
		if(callback != null)
		{
			ll.Callbacks.Add(callback);
		}
		Debug.Log(string.Format("AssetbundleLoader.Load Start [{0}]", file));
		Data data = Manager.GetData(file);
		if(data == null)
		{
			Debug.LogError("AssetbundleLoader.Load Error! " + file + " is not exist!");
			// An unknown path is dropped from the table so a later Load can try it again.
			mLoadingList.Remove(file);
			yield break;
		}
		if(Manager.ExistsFile(data)==false)
		{
			mDownloading = true;
		}


		ll.Loader.Add(data, OnLoaded, false);
		// The error handler captures the key so OnError can find the table entry; the path passed
		// to the handler goes to the error list.
		ll.Loader.Run(null, delegate(string url, Exception e) { OnError(file, url, e); }, null, true);
	}

	/// <summary>
	/// Handler given to SimplexLoader.Add. It depends on data.fullPath matching the key used in
	/// load; callbacks are not run here but by HandleLoadCompleteCallBack on the next Update.
	/// </summary>
	private void OnLoaded(Data data)
	{
		Debug.Log(string.Format("AssetbundleLoader.Load Finished [{0}]", data.fullPath));
		LoadedList ll = new LoadedList();
		ll.Key = data.fullPath;
		ll.Loading = mLoadingList[data.fullPath];
		ll.Data = data;
		mLoadedList.Add(ll);
		mLoadingList.Remove(data.fullPath);
	}
	/// <summary>
	/// Each waiting callback is given null, and one callback that throws does not stop the rest;
	/// the path is then recorded once in mErrorList, even when several requests fail on it.
	/// </summary>
	private void OnError(string file, string path, Exception e)
	{
		Debug.LogError("AssetbundleLoader.OnError " + path + " " + e);

		LoadingList loading;
		if(mLoadingList.TryGetValue(file, out loading))
		{
			mLoadingList.Remove(file);
			Destroy(loading.Loader);
			foreach(CallBack cb in loading.Callbacks)
			{
				try
				{
					cb(null);
				}
				catch(Exception ex)
				{
					Debug.LogError("AssetbundleLoader.OnError callback ERROR! " + path + " " + ex.Message);
				}
			}
		}

		foreach(ErrorList el in mErrorList)
		{
			if(el.Key == path)
			{
				return;
			}
		}
		ErrorList ell = new ErrorList();
		ell.Key = path;
		ell.Download = false;
		mErrorList.Add(ell);
	}

	/// <summary>
	/// Drains mLoadedList in arrival order, always taking the entry at index 0.
	/// </summary>
	private void HandleLoadCompleteCallBack()
	{
		while(mLoadedList.Count>0)
		{
			LoadedList ll = mLoadedList[0];
			UnityEngine.Object obj=null;
			if (ll.Data.asset == null) 
			{
				Debug.LogError("AssetbundleLoader.Loaded Asset ERROR! " + ll.Key);
			}
			else
			{
				obj = ll.Data.asset.LoadAsset(ll.Data.fullPath);
			}
			// The callbacks are copied first because a callback that calls Load for the same file
			// reaches the loaded-list branch without yielding and appends to Callbacks, which
			// would break an enumeration of the live list.
			List<CallBack> cbl = new List<CallBack>();
			foreach(CallBack cb in ll.Loading.Callbacks)
			{
				cbl.Add (cb);
			}
			
			foreach(CallBack cb in cbl)
			{
				if(cb != null)
				{
					Debug.Log (string.Format ("AssetbundleLoader.Loaded Callback => " + cb.Target + cb.Method.Name + "[{0}]", ll.Key));
					try
					{
						cb(obj);
					}
					catch(Exception e)
					{
						Debug.LogError("AssetbundleLoader.Loaded ERROR! " + ll.Key + " " + e.Message);
					}
				}
			}
			// Scene bundles stay loaded; all others go through Manager.Unload once their callbacks
			// have run.
			if(ll.Data.type != Define.EntryType.Scene)
			{
				// Unload asset bundle
				Manager.Unload(ll.Data, false);
			}

			Destroy(ll.Loading.Loader);
			mLoadedList.RemoveAt(0);
		}
		
		// mDownloading stays true until every in-flight request has finished or failed.
		if(mLoadingList.Count==0)
		{
			mDownloading = false;
		}
		// While mDispErrorDialog is false, the first recorded error is passed to showError on
		// every frame.
		if(mErrorList.Count>0)
		{
			if(mDispErrorDialog==false)
			{
				ErrorList el = mErrorList[0];
				showError(el);
			}
		}
	}

	//--------------------------------------------------------------------------------
	// Set CDN
	//--------------------------------------------------------------------------------
	public static void setDownloadAssetbundleVersion(string version)
	{
		mAssetbundleVersion = version;
	}
	public static void setDownloadAssetbundleLanguage(Define.Language language)
	{
		mAssetbundleLanguage = language;
	}

	/// <summary>
	/// Like the other setters, this only stores the value; getList copies it into Manager.
	/// </summary>
	public static void setCDNUrl(string cdnUrl)
	{
		mCDNURL = cdnUrl;
	}
	private string convertUrl(string url)
	{
		url = url.Trim();
		//-------------------------------------------------
		if(!url.EndsWith("/AssetBundle/"))
		{
			while(url.EndsWith("/"))
			{
				url = url.Remove(url.Length-1);
			}
			url += "/AssetBundle/";
		}
		//-------------------------------------------------
		if(!url.StartsWith("http://") && !url.StartsWith("https://"))
		{
			while(url.StartsWith("/"))
			{
				url = url.Remove(0, 1);
			}
			url = "http://" + url;
		}
		//-------------------------------------------------
		return url;
	}

	private void InitailListVariable() 
	{
		mLoadingList = new Dictionary<string, LoadingList>();
		mLoadedList = new List<LoadedList>();
		mErrorList = new List<ErrorList>();
	}

	private void ExcludedFromIcloudBackup() 
	{
	}

	#region Download

	/// <summary>
	/// The flag is cleared before getList, so the refresh runs once for each time clearCache or a
	/// list error sets it; all bundles are unloaded first.
	/// </summary>
	private void CheckNeedDownloadAssetBundleListOrNot()
	{
		if (mNeedDownloadList) 
		{
			Manager.UnloadAll (false);
			mNeedDownloadList = false;
			FroceDownloadAssetbundleList();
		}
	}

	private void FroceDownloadAssetbundleList()
	{
		getList (true);
	}

	/// <summary>
	/// Turns a caller path into the request-table key by prefixing assetBundleDefaultPath.
	/// </summary>
	private string GetDownloadFileFullPath(string originFilePath)
	{
		string download = string.Empty;
		download = assetBundleDefaultPath;
		download += OverrideDownloadFilePath(originFilePath);
		return download;
	}

	private string OverrideDownloadFilePath(string originFilePath)
	{
		string download = string.Empty;
		download = originFilePath;
		return download;
	}

	private void showError(ErrorList el)
	{

	}
	#endregion

	#region Utility

	/// <summary>
	/// A null entry counts as downloaded.
	/// </summary>
	public bool isDownloaded(Data data)
	{
		if(data != null)
		{
			return Manager.Exists(data);
		}
		return true;
	}

	/// <summary>
	/// An unknown path logs an error and reports false.
	/// </summary>
	public bool isCached(string fullpath)
	{
		Data data = Manager.GetData(fullpath);
		if(data == null)
		{
			Debug.LogError("AssetbundleLoader.isCached " + fullpath + " is not exist!");
			return false;
		}
		return isDownloaded(data);
	}

	public List<Data> getAllData()
	{
		return Manager.packData.dataList;
	}

	public bool isDownloading()
	{
		return mDownloading;
	}

	/// <summary>
	/// Nothing is fetched here; mNeedDownloadList makes the next Load unload all bundles and
	/// download the list again.
	/// </summary>
	public void clearCache()
	{
		Manager.RemoveCaches ();
		Manager.Clear ();
		mNeedDownloadList = true;
		Debug.LogError ("AssetbundleLoader Cache Clear!");
	}
	#endregion
	private void OnDestroy()
	{
		Debug.Log ("AssetbundleLoader Destroy");
	}

	#region Test

	private void OnTestFinished(UnityEngine.Object obj)
	{
		Debug.LogWarning("OnTestFinished " + obj.name);
	}
	private void showDebugError(string file)
	{
	}
	#endregion

	#region Base

	static System.Action aoo;
	static System.Action<string, Exception> aop;

	/// <summary>
	/// Awake calls this with forceDownload true. It pushes the CDN address, version and language
	/// into Manager, clears Manager, and starts the list download through an Initializer whose
	/// handlers only set static flags.
	/// </summary>
	public void getList(bool forceDownload = false)
	{
		Manager.hostUrl = convertUrl (mCDNURL);

		Manager.dataVersion = mAssetbundleVersion;
		Manager.language = mAssetbundleLanguage;

		Debug.Log("<color=AQUA>============== Assetbundle Settings ==============</color>");
		Debug.Log("CDN url : " + Manager.hostUrl);
		Debug.Log("Assetbundle data version : " + Manager.dataVersion);
		Debug.Log("Assetbundle data language : " + Manager.language);
		Debug.Log("<color=AQUA>============== Assetbundle Settings ==============</color>");

		Initializer init = new Initializer();
		// Reset before loading so waiting loads block until the new list is ready. An error leaves
		// it false, ends the waiting loads and has the next Load ask for the list again.
		downloadAssetbundleListSuccess = false;
		downloadAssetbundleListFailed = false;
		init.onCompleted = () => {
			downloadAssetbundleListSuccess = true;
		};
		init.onError = (string path, Exception e) => {
			downloadAssetbundleListFailed = true;
			mNeedDownloadList = true;
		};

		Manager.Clear();
		init.Load(forceDownload);
	}
	#endregion
}
