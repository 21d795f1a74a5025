/*
 * Downloads and caches asset bundles listed in a remote JSON file and looks up assets in them by
 * name. Start reads XML settings and fetches a version number, or falls back to the last saved one
 * when offline, then loads the bundle list cached under that version. checkDownloadBundle counts
 * uncached bundles and may hand control to onRequestDownload before startDownloadBundle. After
 * that, Update drives checkBundles each frame until every bundle is loaded. When the
 * name-to-bundle map must be rebuilt, each bundle is opened, scanned and reloaded, and the map is
 * saved at the end. Errors go to handleError, which retries or reports through onFail.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using System.Xml.Serialization;

using System.Security.Cryptography;

public class DownloadAsset : MonoBehaviour{
	public class DLCSettings {
		public string bundleInfoVersionURL;
		public string bundleInfoURL;
	}
	
	public delegate bool OnTryAgain(string errorMessage);
	public delegate void OnFail(int errorCode);
	public delegate void OnRequestDownload(int dlCount, float sizeCount);
	
	public static OnTryAgain onTryAgain;
	public static OnFail onFail;
	public static OnRequestDownload onRequestDownload;
	
	public static bool isEnabled = true;
	
	public const int FAIL_NO_INIT = 0;
	public const int FAIL_NO_NETWORK = 1;
	public const int FAIL_NO_RETRY = 2;
	
	/// <summary>
	/// Each access gets the component from StaticScript and calls Start. The isStarted guard makes
	/// every call after the first return at once, so reading this property is enough to begin
	/// loading.
	/// </summary>
	public static DownloadAsset sharedInstance {
		get{
			DownloadAsset sharedInstance = StaticScript.addStaticScript<DownloadAsset>();
			sharedInstance.Start();
			return sharedInstance;
		}
	}
	
	/// <summary>
	/// Returns the persistent data path with a trailing slash on iOS and Android, and an empty
	/// string on every other platform.
	/// </summary>
	public static string DocumentDirectory()
	{
		string path = string.Empty;
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		    path = Application.persistentDataPath + "/";
		return path;
	}
	
	protected DLCSettings settings;
	protected WWW[] download;
	protected Dictionary<string, int> assetNameToBundleIndex = new Dictionary<string, int>();
	
	private bool _isFinishedLoad = false;
	
	public bool isFinished{
		get{return _isFinishedLoad;}
	}
	
	private int doneLoading = 0;
	/// <summary>
	/// Counts the bundles that have been checked. Together with loadingIndexMax it gives progress,
	/// for example 3 of 8.
	/// </summary>
	public float loadingIndex {
		get {
			return doneLoading;
		}
	}
	public float loadingIndexMax {
		get {
			return download==null?0:download.Length;
		}
	}
	
	protected bool isStarted = false;
	/// <summary>
	/// When downloads are disabled, the loader reports finished without reading settings. The
	/// settings text is turned into ASCII bytes because XmlSerializer reads from a stream.
	/// </summary>
	void Start()
	{
		if(isStarted)
			return;
		isStarted = true;
		
		if(!isEnabled)
		{
			_isFinishedLoad = true;
			return;
		}
		
		string downloadAssetSettingsXMLString = EncryptedData.LoadText("DLCSettings");
		XmlSerializer settingSerializer = new XmlSerializer(typeof(DLCSettings));
		ASCIIEncoding encoding = new ASCIIEncoding ();
		byte[] data = encoding.GetBytes (downloadAssetSettingsXMLString);
		MemoryStream settingsStream = new MemoryStream (data);
		
		settings = (DLCSettings)settingSerializer.Deserialize(settingsStream);
		
		Debug.Log("Before Load Download Object "+SystemInfo.systemMemorySize);
		
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("no connection");
			loadBundleInfoWithoutNetwork();
		} else
			loadBundleInfo();
	}
	
	void Update()
	{
		if(!_isFinishedLoad){
			checkBundles();
		}
	}
	
	void onFinish()
	{
		isDownloadStarted = false;
		
		_isFinishedLoad = true;
		Debug.Log("Finish Load Download Object "+SystemInfo.systemMemorySize);
		bundleInfo = null;
	}
	
	#region partial download
	
	/// <summary>
	/// True when the version came from saved data. In that case handleError reports FAIL_NO_NETWORK
	/// instead of asking whether to retry.
	/// </summary>
	private bool isLoadingBundleInfoWithoutNetwork = false;
	private void loadBundleInfo()
	{
		isLoadingBundleInfoWithoutNetwork = false;
		StartCoroutine(_loadBundleInfo());
	}
	
	/// <summary>
	/// The version URL must return a non-negative integer. A network error, empty text, non-integer
	/// text or a negative number falls back to the saved version, and a valid number is saved
	/// before use. For example, a body of "7" saves 7 and then loads the bundle list for version 7.
	/// </summary>
	private IEnumerator _loadBundleInfo()
	{
		Debug.Log("settings.bundleInfoVersionURL: " + settings.bundleInfoVersionURL);
		WWW www = new WWW(settings.bundleInfoVersionURL);
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(string.Format("Load URL {0} fail!\n{1}", www.url, www.error));
			loadBundleInfoWithoutNetwork();
			yield break;
		}
		
		string data = www.text;
		int infoVersion;
		if(!int.TryParse(data, out infoVersion))
			infoVersion = -1;
		
		if(string.IsNullOrEmpty(data) || infoVersion < 0) {
			Debug.LogWarning(string.Format("DLC is disabled from server side\n{0}", www.error));
			loadBundleInfoWithoutNetwork();
			yield break;
		}
		
		SaveController.SetInt("DownloadAsset_infoVerion", infoVersion);
		
		loadBundleInfoWithVersion(infoVersion);
	}
	
	/// <summary>
	/// With no saved version there is nothing to load, so onFail receives FAIL_NO_INIT.
	/// </summary>
	private void loadBundleInfoWithoutNetwork()
	{
		isLoadingBundleInfoWithoutNetwork = true;
		if(!SaveController.HasKey("DownloadAsset_infoVerion")) {
			Debug.LogError("No network and no initial DLC");
			onFail(FAIL_NO_INIT);
			return;
		}
		
		int infoVersion = SaveController.GetInt("DownloadAsset_infoVerion");
		loadBundleInfoWithVersion(infoVersion);
	}
	
	/// <summary>
	/// A retry goes through loadBundleInfo and starts again from the version request. If onTryAgain
	/// is unset or returns false, the process ends with FAIL_NO_RETRY.
	/// </summary>
	private void handleError(string errorMessage)
	{
		Debug.LogWarning(errorMessage);
		
		if(isLoadingBundleInfoWithoutNetwork) {
			Debug.LogError("Didn't retry as no network available");
			onFail(FAIL_NO_NETWORK);
		} else {
			bool retryable = onTryAgain != null && onTryAgain(errorMessage);
			if(retryable)
				loadBundleInfo();
			else
				onFail(FAIL_NO_RETRY);
		}
	}
	
	private void loadBundleInfoWithVersion(int infoVersion)
	{
		Debug.Log("loadBundleInfoWithVersion:" + infoVersion);
		StartCoroutine(_loadBundleInfoWithVersion(infoVersion));
	}
	
	/// <summary>
	/// The bundle list is requested through WWWCache with infoVersion. The JSON must hold a
	/// bundleInfo array whose entries give path and version as strings.
	/// </summary>
	private IEnumerator _loadBundleInfoWithVersion(int infoVersion)
	{
		if(infoVersion == -1) {
			handleError("Fail to restore bundle info version");
		}
		
		Debug.Log("settings.bundleInfoURL: " + settings.bundleInfoURL);
		Debug.Log("Load with cache");
		WWWCache cache = WWWCache.LoadStringFromCacheOrDownload(settings.bundleInfoURL, infoVersion);
		yield return cache.www;
		if(!string.IsNullOrEmpty(cache.error)) {
			string errorMessage = string.Format("Load URL {0} fail!\n{1}", cache.url, cache.error);
			handleError(errorMessage);
			yield break;
		}
		
		string jsonData = cache.text;
		bool error = false;
		// A parse or cast failure is caught and sent to handleError, and checkDownloadBundle is
		// then skipped.
		try {
			IDictionary data = (IDictionary) Json.Deserialize(jsonData);
			
			bundleInfo = (IList) data["bundleInfo"];
		}catch (Exception) {
			error = true;
			handleError("JSON parsing error:\n" + jsonData);
		}
		
		if(!error)
			checkDownloadBundle();
	}
	
	private IList bundleInfo = null;
	
	/// <summary>
	/// True when the name-to-bundle map must be rebuilt by opening every downloaded bundle. While
	/// true, it also caps how many downloads run at once.
	/// </summary>
	private bool shouldUpdateBundleIndexMapping = false;
	
	/// <summary>
	/// Every bundle that Unity's cache lacks at its listed version counts toward dlCount. If none
	/// are missing, the saved map is loaded and downloads start at once. Otherwise the map is
	/// marked for rebuild, and when onRequestDownload is set, starting the download is left to that
	/// handler.
	/// </summary>
	private void checkDownloadBundle()
	{
		int dlCount = 0;
		float dlSize = 0;
		
		foreach(IDictionary info in bundleInfo) {
			if(!Caching.IsVersionCached((string) info["path"], int.Parse((string) info["version"]))) {
				dlCount++;
				dlSize += 0;
			}
		}
		
		if(dlCount == 0) {
			shouldUpdateBundleIndexMapping = false;
			loadBundleIndexMapping();
			
			startDownloadBundle();
		} else {
			shouldUpdateBundleIndexMapping = true;
			if(onRequestDownload != null)
				onRequestDownload(dlCount, dlSize);
			else
				startDownloadBundle();
		}
	}
	
	/// <summary>
	/// Keys and indexes are stored as two parallel lists. If either list is missing, the map is
	/// marked for rebuild; if reading throws, the map is also cleared.
	/// </summary>
	private void loadBundleIndexMapping()
	{
		try {
			List<string> names = EncryptedData.LoadObject<List<string>>("DownloadAsset_BundleIndexMappingKeys");
			List<int> ids = EncryptedData.LoadObject<List<int>>("DownloadAsset_BundleIndexMappingIndexes");
			
			if(names == null || ids == null)
				shouldUpdateBundleIndexMapping = true;
			else {
				for(int i=0; i<names.Count; i++)
					assetNameToBundleIndex[names[i]] = ids[i];
			}
		} catch (Exception e) {
			Debug.LogError(e);
			
			assetNameToBundleIndex.Clear();
			shouldUpdateBundleIndexMapping = true;
		}
	}
	
	/// <summary>
	/// A Dictionary's Keys and Values enumerate in matching order, so the two saved lists stay
	/// paired by position.
	/// </summary>
	private void saveBundleIndexMapping()
	{
		List<string> names = new List<string>(assetNameToBundleIndex.Keys);
		List<int> ids = new List<int>(assetNameToBundleIndex.Values);
		EncryptedData.SaveObject<List<string>>("DownloadAsset_BundleIndexMappingKeys", names);
		EncryptedData.SaveObject<List<int>>("DownloadAsset_BundleIndexMappingIndexes", ids);
	}
	
	/// <summary>
	/// Resets the per-bundle slots and counters; the actual requests start from checkBundles on
	/// later Update calls. An empty bundle list finishes at once.
	/// </summary>
	public void startDownloadBundle()
	{
		if(bundleInfo.Count > 0) {
			download = new WWW[bundleInfo.Count];
			isChecked = new bool[bundleInfo.Count];
			
			for(int i=0; i<bundleInfo.Count; i++) {
				download[i] = null;
				isChecked[i] = false;
			}
			
			startedDownloadCount = 0;
			doneLoading = 0;
			isDownloadStarted = true;
		} else {
			onFinish();
		}
	}
	
	private void downloadBundle(int bundleIndex)
	{
		IDictionary bundle = (IDictionary) bundleInfo[bundleIndex];
		string bundlePath = (string) bundle["path"];
		int bundleVersion = int.Parse((string) bundle["version"]);
		
		download[bundleIndex] = WWW.LoadFromCacheOrDownload(bundlePath, bundleVersion);
	}
	
	/// <summary>
	/// startedDownloadCount is the next bundle index to request, so requests go out in list order.
	/// </summary>
	private bool isDownloadStarted = false;
	private int startedDownloadCount = 0;
	private static int concurrentDownloadCount = 5;
	private bool[] isChecked = null;
	
	/// <summary>
	/// Each frame, finished requests are checked first, then more are started while fewer than the
	/// limit are in flight. For example, during a rebuild with 12 bundles and 2 done, requests can
	/// reach index 6, since 7 started minus 2 done reaches the limit of 5. Without a rebuild, all
	/// bundles start together. Finishing needs every bundle counted and every request done,
	/// including the reloads made during a rebuild.
	/// </summary>
	private void checkBundles()
	{
		if(!isDownloadStarted || download == null)
			return;
		
		for(int i=0; i<download.Length; i++)
			checkBundle(i);
		
		int actualConcurrentDownloadCount = shouldUpdateBundleIndexMapping?concurrentDownloadCount:download.Length;
		
		while(startedDownloadCount < download.Length && (startedDownloadCount-doneLoading) < actualConcurrentDownloadCount) {
			downloadBundle(startedDownloadCount);
			startedDownloadCount ++;
		}
		
		if(doneLoading == download.Length && Array.TrueForAll(download, d => d.isDone)) {
			if(shouldUpdateBundleIndexMapping) {
				saveBundleIndexMapping();
			}
			onFinish();
		}
	}
	
	/// <summary>
	/// Each bundle is counted only once. On a request error, handleError runs and the bundle is not
	/// counted. During a rebuild, each asset name maps to this index unless an earlier bundle
	/// already claimed it. The bundle is then unloaded, requested again from the cache, and garbage
	/// collection frees the loaded assets.
	/// </summary>
	private void checkBundle(int index)
	{
		if(download[index] == null || !download[index].isDone || isChecked[index])
			return;
		
		isChecked[index] = true;
		
		IDictionary bundle = (IDictionary) bundleInfo[index];
		string bundlePath = (string) bundle["path"];
		int bundleVersion = int.Parse((string) bundle["version"]);
		
		if(!string.IsNullOrEmpty(download[index].error)) {
			string errMessage = string.Format("Load URL {0} fail!\n{1}", download[index].url, download[index].error);
			handleError(errMessage);
			return;
		}
		
		if(shouldUpdateBundleIndexMapping) {
			UnityEngine.Object[] objects = download[index].assetBundle.LoadAll();
			foreach(UnityEngine.Object obj in objects) {
				if(!assetNameToBundleIndex.ContainsKey(obj.name))
					assetNameToBundleIndex.Add(obj.name, index);
			}
			
			download[index].assetBundle.Unload(true);
			download[index] = WWW.LoadFromCacheOrDownload(bundlePath, bundleVersion);
			System.GC.Collect();
		}
		
		doneLoading++;
	}
	
	/// <summary>
	/// Returns null when the name is unknown. Otherwise it reads the bundle from the download
	/// array, so loading must already have created that array.
	/// </summary>
	public UnityEngine.Object loadAsset(string name)
	{
		if(!assetNameToBundleIndex.ContainsKey(name)) {
			Debug.Log("asset name not found:" + name);
			return null;
		}
		
		int bundleIndex = assetNameToBundleIndex[name];
		return loadAsset(bundleIndex, name);
	}
	
	/// <summary>
	/// Loads by name from the bundle held in download[bundleIndex], and returns null when that
	/// bundle lacks the asset.
	/// </summary>
	public UnityEngine.Object loadAsset(int bundleIndex, string name)
	{
		AssetBundle bundle = download[bundleIndex].assetBundle;
		if(bundle.Contains(name))
			return bundle.Load(name);
		
		Debug.Log("asset not found:" + name + " in bundle:" + bundleIndex);
		return null;
	}
	
	#endregion
	
}
