/*
 * Loads assets by lower-cased name, either from the Resources folder or from asset bundles
 * downloaded over HTTP and kept in memory. A text map file links each asset to its bundle. Load
 * returns the asset when its bundle is cached; otherwise it queues a request and starts the
 * AssetLoader coroutine on a shared scene object. AssetLoader downloads one bundle at a time,
 * caches it, fires that asset's callbacks, and fires the all-done callbacks when the queue is
 * empty. Unload methods drop cached bundles unless they are pending, pinned, used in the current
 * level or excluded by tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System;
using System.Net;

public class ResourcesEx : MonoBehaviour
{
    /// <summary>
    /// One queued bundle download: the asset that asked for it, its bundle name, and a container
    /// that already holds the caller's unload flag and tag and becomes the cache entry on success.
    /// </summary>
    private class LoadRequest
    {
        public string assetName;
        public string assetBundle;
        public AssetBundleContainer abc;
    }
    /// <summary>
    /// 加载模式：Resources文件夹下读取；AssetBundle加载
    /// </summary>
    public enum Mode
    {
        RESOURCE_FOLDER,
        ASSET_BUNDLE
    }

    /// <summary>
    /// 资源过滤方式：
    /// ALL为缓存和使用的所有Assetbundle;
    /// ALL_IGNORE_TAG为缓存和使用的Assetbundle中，除了特定tag的Assetbundle;
    /// ONLY_TAG为缓存和使用的Assetbundle中，只有特定tag的Assetbundle
    /// </summary>
    public enum UnloadFilter
    {
        ALL,
        ALL_IGNORE_TAG,
        ONLY_TAG
    }
    #region global public variabes and functions
    /// <summary>
    /// Global, and rewritten on every Load call by loadResourceFolderMode, so other methods follow
    /// the mode picked by the most recent Load.
    /// </summary>
    public static Mode loadMode = Mode.ASSET_BUNDLE;

    public static string bundlesFilePath = Application.persistentDataPath + "/Resources/";
    public static string baseBundlesPath = "file://" + bundlesFilePath;
    /// <summary>
    /// A bundle URL is this prefix plus the bundle name plus ".assetbundle"; Update strips this
    /// prefix from the loader URL to report progress.
    /// </summary>
    public static string httpAddress = "http://res.example/Car2_assetbundle/";

    /// <summary>
    /// Text file read by LoadAssetBundleNameMapping, with one assetName:bundleName entry per line.
    /// </summary>
    public static string assetBundleNameMapFilePath = Application.persistentDataPath + "/assetList.txt";

    /// <summary>
    /// Begin and end receive the full bundle URL. Progress receives the URL without httpAddress
    /// plus the WWW progress from 0 to 1, once per frame while a bundle download runs.
    /// </summary>
    public static Action<string> onDownloadBegin;
    public static Action<string, float> onDownloadProgressing;
    public static Action<string> onDownloadEnd;
    #endregion

    #region avar defines
    private static ResourcesEx instance;
    /// <summary>
    /// Set while AssetLoader runs and reset to null when it finishes, so WaitForAssetLoader returns
    /// null when nothing is loading.
    /// </summary>
    static Coroutine assetLoaderCoroutine;

    /// <summary>
    /// Maps a bundle name to its loaded container. A bundle counts as loaded for IsAssetLoaded,
    /// GetAsset and AssetLoader's skip check only when it is present here.
    /// </summary>
    private static Dictionary<string, AssetBundleContainer> cachedBundles = new Dictionary<string, AssetBundleContainer>();

    /// <summary>
    /// Maps a lower-cased asset name to its bundle name. The map below goes the other way, from a
    /// bundle to its asset names in the file's original case. Only LoadAssetBundleNameMapping fills
    /// either map.
    /// </summary>
    private static Dictionary<string, string> assetNameBundleNameMap = new Dictionary<string, string>();
    private static Dictionary<string, List<string>> assetbundleAssetsMap = new Dictionary<string, List<string>>();
    /// <summary>
    /// Bundle names with a TryLoadAssetBundle call in flight, so a second call for the same bundle
    /// fails fast instead of queueing again.
    /// </summary>
    private static List<string> tryDownloadingBundleName = new List<string>();

    /// <summary>
    /// Requests stay here until their bundle download finishes, so RequestIsPending can protect
    /// in-progress bundles from unloading; the same asset may appear more than once.
    /// </summary>
    private static Queue<LoadRequest> pendingRequests = new Queue<LoadRequest>();
    private static Queue<string> pendingABRequests = new Queue<string>();
    /// <summary>
    /// Keyed by lower-cased asset name; each list is invoked and removed once the asset's bundle is
    /// cached or its download fails.
    /// </summary>
    private static Dictionary<string, List<Action<UnityEngine.Object>>> assetDownloadedCallback =
        new Dictionary<string, List<Action<UnityEngine.Object>>>();
    private static List<Action> downloadedAllCallback = new List<Action>();

    /// <summary>
    /// Scratch list of keys removed after iterating cachedBundles, since a Dictionary cannot be
    /// changed while it is being enumerated.
    /// </summary>
    private static List<string> listToRemove = new List<string>();

    /// <summary>
    /// Load and RegisterDownloadedAllEvent treat either of these flags as loading in progress; the
    /// second marks a start deferred until the component is enabled.
    /// </summary>
    public static bool assetLoaderRunning = false;
    public static bool pendingAssetLoaderStart = false;
    #endregion
    /// <summary>
    /// Shared by StartDownloadOneAssetbundle and Update; only one bundle download runs at a time
    /// because AssetLoader waits for each one.
    /// </summary>
    private static bool isDownloading = false;
    private static WWW loader = null;
    #region get and set
    /// <summary>
    /// Finds or creates a GameObject named ResourcesEx and reuses or adds this component on it, so
    /// coroutines have a host; Awake then keeps that object across level loads.
    /// </summary>
    public static ResourcesEx Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject rootObj = GameObject.Find("ResourcesEx");
                if (rootObj == null)
                {
                    rootObj = new GameObject("ResourcesEx");
                }

                ResourcesEx r = rootObj.GetComponent<ResourcesEx>();
                if (r == null)
                {
                    instance = rootObj.AddComponent<ResourcesEx>();
                }
                else
                {
                    instance = r;
                }
            }
            return instance;
        }
    }
    #endregion

    public static UnityEngine.Object Load(string name)
    {
        return Load(name, typeof(UnityEngine.Object));
    }
    /// <summary>
    /// The callback is registered only when the bundle must be downloaded; a cache hit returns the
    /// asset directly and never calls it.
    /// </summary>
    public static UnityEngine.Object Load(string name, Action<UnityEngine.Object> loadedCallback)
    {
        return Load(name, typeof(UnityEngine.Object), true, null, loadedCallback);
    }
    public static UnityEngine.Object Load(string name, Type type)
    {
        return Load(name, type, true, null, null);
    }
    public static UnityEngine.Object Load(string name, bool canDestroyOnUnloadAll)
    {
        return Load(name, typeof(UnityEngine.Object), canDestroyOnUnloadAll, null, null);
    }

    public static UnityEngine.Object Load(string name, string tagName)
    {
        return Load(name, typeof(UnityEngine.Object), true, tagName, null);
    }
    public static UnityEngine.Object Load(string name, bool canDestroyOnUnloadAll, string tagName)
    {
        return Load(name, typeof(UnityEngine.Object), canDestroyOnUnloadAll, tagName, null);
    }

    /// <summary>
    /// Sets the global mode per name: the six listed logo assets come from the Resources folder and
    /// every other name from asset bundles.
    /// </summary>
    static void loadResourceFolderMode(string name)
    {
        if (name == "story/scene1_1/scene1_1_logo_grand_hd" ||
            name == "story/scene1_1/scene1_1_logo_grand_sd" ||
            name == "story/scene1_1/scene1_1_logo_prix_hd" ||
            name == "story/scene1_1/scene1_1_logo_prix_sd" ||
            name == "story/scene1_1/scene1_1_logo_world_hd" ||
            name == "story/scene1_1/scene1_1_logo_world_sd")
        {
            loadMode = Mode.RESOURCE_FOLDER;
        }
        else
        {
            loadMode = Mode.ASSET_BUNDLE;
        }
    }

    /// <summary>
    /// 根据名字加载资源，名字不区分大小写。资源不存在或尚未下载完成时返回null。
    /// </summary>
    /// <param name="name">资源名</param>
    /// <param name="type">资源类型</param>
    /// <returns></returns>
    public static UnityEngine.Object Load(string name, Type type, bool canDestroyOnUnloadAll, string tagName,
        System.Action<UnityEngine.Object> loadedCallback)
    {
        // Matches the lower-cased keys written by LoadAssetBundleNameMapping, e.g. " Cake.AMesh "
        // becomes "cake.amesh".
        name = name.Trim().ToLower();
        loadResourceFolderMode(name);

        if (loadMode == Mode.ASSET_BUNDLE)
        {
            AssetBundleContainer abc = null;
            string assetbundleName = null;

            // A name absent from the map returns null with no request or callback registered.
            if (!assetNameBundleNameMap.TryGetValue(name, out assetbundleName))
            {
                return null;
            }

            // On a cache miss, each call enqueues its own request even when the bundle is already
            // queued; AssetLoader later finds the bundle cached and only fires callbacks for the
            // repeat.
            if (!cachedBundles.TryGetValue(assetbundleName, out abc))
            {
                var r = new LoadRequest();
                r.assetName = name;
                r.assetBundle = assetbundleName;
                r.abc = new AssetBundleContainer(null, canDestroyOnUnloadAll, tagName);
                pendingRequests.Enqueue(r);

                // The bundle is not cached at this point, so IsAssetLoaded is false and the
                // callback waits for AssetLoader rather than firing now.
                RegisterAssetDownloadedEvent(name, loadedCallback);

                // Checking both flags ensures at most one AssetLoader is started; requests added
                // while it runs are picked up by its loop.
                if (!assetLoaderRunning && !pendingAssetLoaderStart)
                {
                    if (Instance.gameObject.activeInHierarchy == false)
                    {
                        pendingAssetLoaderStart = true; //MonoBehaviour is not enabled -> cannot use coroutine
                    }
                    else
                    {
                        pendingAssetLoaderStart = false;
                        Instance.StartAssetLoader(); //MonoBehaviour is enabled -> start async assetloader
                    }
                }

                // The asset is never returned on a miss; callers get it through the callback or
                // through GetAsset later.
                return null;
            }
            else
            {
                // Recording the current level marks the bundle as in use there, which protects it
                // from non-forced unloads during this level.
                abc.UpdateLevelUsage();
                // type is not passed to the bundle lookup; it only matters in Resources folder
                // mode.
                return abc.bundle.Load(name);
            }
        }
        else if (loadMode == Mode.RESOURCE_FOLDER)
        {
            return Resources.Load(name, type);
        }
        return null;
    }

    /// <summary>
    /// 卸载加载过的无用资源，通常是在进入下一个关卡时调用，用于释放内存(如果这里调用不及时，也可以在OnDestroy里面调用)
    /// </summary>
    static public AsyncOperation UnloadUnusedAssets(bool forceUnload)
    {
        return UnloadUnusedAssets(forceUnload, UnloadFilter.ALL, null);
    }
    static public AsyncOperation UnloadUnusedAssets(UnloadFilter filter, params string[] tagNames)
    {
        return UnloadUnusedAssets(false, filter, tagNames);
    }
    /// <summary>
    /// Checks every cached bundle, unloads those that pass all checks, then asks Unity to release
    /// unreferenced assets. Example: with ONLY_TAG and tags {"ui"}, a bundle tagged "ui" that was
    /// loaded only in an earlier level is unloaded, while an untagged one is kept.
    /// </summary>
    static public AsyncOperation UnloadUnusedAssets(bool forceUnload, UnloadFilter filter, params string[] tagNames)
    {
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            foreach (var kvp in cachedBundles)
            {
                // Bundles still in the request queue, and those created with canDestroyOnUnloadAll
                // false, are skipped even when forceUnload is true.
                if (RequestIsPending(kvp.Key)) continue;
                if (!kvp.Value.canDestroyOnUnloadAll) continue;

                bool bIsCurrUsed = false;
                if (!forceUnload)
                {
                    // A missing level entry leaves bIsCurrUsed false, so a bundle not touched in
                    // the current level can be unloaded.
                    kvp.Value.levelsUsage.TryGetValue(Application.loadedLevelName, out bIsCurrUsed);
                    if (bIsCurrUsed)
                        continue;
                }

                if (forceUnload || !bIsCurrUsed)
                {
                    bool bCanUnloadNow = true;
                    // ALL_IGNORE_TAG keeps bundles whose tag is listed, and unloads the bundle
                    // when no tags are given or it has no tag. ONLY_TAG unloads only listed tags,
                    // so an empty list unloads nothing. ALL leaves bCanUnloadNow true.
                    if (filter == UnloadFilter.ALL_IGNORE_TAG && tagNames.Length > 0 && kvp.Value.tag != null)
                    {
                        for (int i = 0; i < tagNames.Length; ++i)
                        {
                            if (kvp.Value.tag == tagNames[i])
                            {
                                bCanUnloadNow = false;
                                break;
                            }
                        }
                    }
                    else if (filter == UnloadFilter.ONLY_TAG)
                    {
                        bCanUnloadNow = false;
                        for (int i = 0; i < tagNames.Length; ++i)
                        {
                            if (kvp.Value.tag == tagNames[i])
                            {
                                bCanUnloadNow = true;
                                break;
                            }
                        }
                    }

                    if (bCanUnloadNow)
                    {
                        //remvoe all assetDownloaded callback
                        List<Action<UnityEngine.Object>> cbs = null;
                        assetDownloadedCallback.TryGetValue(kvp.Key, out cbs);
                        if (cbs != null)
                        {
                            //remove callback
                            cbs.Clear();
                            cbs.TrimExcess();
                            assetDownloadedCallback.Remove(kvp.Key);
                        }

                        // Unload(true) also destroys objects already loaded from the bundle, so
                        // existing references to them become invalid.
                        kvp.Value.bundle.Unload(true);
                        kvp.Value.levelsUsage.Clear();
                        listToRemove.Add(kvp.Key);
                    }
                }
            }

            for (int i = 0; i < listToRemove.Count; i++)
            {
                cachedBundles.Remove(listToRemove[i]);
            }
            listToRemove.Clear();

            // In both modes the result is Unity's asynchronous unused-asset sweep, which callers
            // can yield on.
            return Resources.UnloadUnusedAssets();
        }
        else
        {
            return Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Unloads the single bundle that contains resPath and returns true only when that bundle was
    /// actually removed from the cache.
    /// </summary>
    static public bool UnloadAsset(string resPath, bool forceUnload)
    {
        resPath = resPath.Trim().ToLower();
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            string assetbundleName;
            if (!assetNameBundleNameMap.TryGetValue(resPath, out assetbundleName))
            {
                return false;
            }
            AssetBundleContainer abc = null;
            cachedBundles.TryGetValue(assetbundleName, out abc);

            if (abc != null)
            {
                bool bIsCurrUsed = false;
                if (!forceUnload)
                {
                    // The current-level check comes before the pending check; either one returns
                    // false without touching the bundle.
                    abc.levelsUsage.TryGetValue(Application.loadedLevelName, out bIsCurrUsed);
                    if (bIsCurrUsed)
                        return false;	//don't unload
                }

                if (RequestIsPending(assetbundleName)) return false;	//don't unload this because request is pending

                if (forceUnload || !bIsCurrUsed)
                {
                    //remvoe all assetDownloaded callback
                    List<Action<UnityEngine.Object>> cbs = null;
                    assetDownloadedCallback.TryGetValue(resPath, out cbs);
                    if (cbs != null)
                    {
                        //remove callback
                        cbs.Clear();
                        cbs.TrimExcess();
                        assetDownloadedCallback.Remove(resPath);
                    }

                    // Unload(true) destroys every asset from the bundle, not only resPath, since
                    // other assets share it.
                    abc.bundle.Unload(true);
                    abc.levelsUsage.Clear();
                    abc = null;
                    cachedBundles.Remove(assetbundleName);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// any yield in a callback can convert a callback to a coroutine. We need to be able to wait for assetloader
    /// in the callback after Load call, so we provide upper method.
    /// </summary>
    static public Coroutine WaitForAssetLoader()
    {
        // Returns null when no loader is running; yielding null in a coroutine waits only one
        // frame, so callers continue either way.
        return assetLoaderCoroutine;
    }

    static public bool IsAssetLoaded(string name)
    {
        name = name.Trim().ToLower();
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            string abname;
            // An asset counts as loaded when its bundle is in cachedBundles; a name missing from
            // the map is reported as not loaded.
            return assetNameBundleNameMap.TryGetValue(name, out abname) && cachedBundles.ContainsKey(abname);
        }
        else
        {
            // Resources folder mode reports every name as loaded because Resources.Load is
            // synchronous.
            return true;
        }
    }

    static public bool AllAssetsLoaded()
    {
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            // Requests leave the queue only after their download ends, so this stays false while
            // the last bundle is still downloading.
            return pendingRequests.Count == 0;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Unlike Load, this never queues a download and does not record level usage; it returns null
    /// when the bundle is not cached.
    /// </summary>
    static public UnityEngine.Object GetAsset(string name)
    {
        name = name.Trim().ToLower();
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            string abname;
            AssetBundleContainer abc;
            if (!assetNameBundleNameMap.TryGetValue(name, out abname) || !cachedBundles.TryGetValue(abname, out abc))
            {
                return null;
            }

            return abc.bundle.Load(name);
        }
        else
        {
            return Resources.Load(name);
        }
    }

    /// <summary>
    /// In bundle mode overrideObj is ignored and this behaves like GetAsset(name).
    /// </summary>
    static public UnityEngine.Object GetAsset(string name, UnityEngine.Object overrideObj)
    {
        name = name.Trim().ToLower();
        if (loadMode == Mode.ASSET_BUNDLE)
        {
            string abname;
            AssetBundleContainer abc;
            if (!assetNameBundleNameMap.TryGetValue(name, out abname) || !cachedBundles.TryGetValue(abname, out abc))
            {
                return null;
            }

            return abc.bundle.Load(name);
        }
        else
        {
            //Assume user has already loaded the resources in resource folder mode.
            return overrideObj;
        }

    }

    /// <summary>
    /// callback will be called after the given asset is downloaded and loaded (with null if its download failed)
    /// so this function can be used to preload any assets and reduce blocking gamestart
    ///
    /// If callback provided and loadmode is ResourceFolder, means user has provided overrideobj. If loadmode is assetbundle, then we load asset and call back. 
    /// </summary>
    /// <param name="name">asset name from LoadAssetBundle Map file, e.g cake.amesh</param>
    /// <param name="callback">delegate to be called, the callback argument will be an Object</param>
    static public void RegisterAssetDownloadedEvent(string name, Action<UnityEngine.Object> callback)
    {
        // Lower-casing keys the list the same way Load and CallbackAssetDownloaded do. If the
        // bundle is already cached, every callback listed for that name runs at once, including
        // ones registered earlier.
        name = name.Trim().ToLower();
        List<Action<UnityEngine.Object>> callbacks = null;

        if (!assetDownloadedCallback.TryGetValue(name, out callbacks))
        {
            callbacks = new List<Action<UnityEngine.Object>>();
            assetDownloadedCallback.Add(name, callbacks);
        }

        callbacks.Add(callback);

        if (IsAssetLoaded(name))
        {	//all were loaded, callback now
            CallbackAssetDownloaded(name);
        }
    }

    static public void RegisterDownloadedAllEvent(Action callback)
    {
        downloadedAllCallback.Add(callback);
        // With neither loader flag set, this callback runs at once and the list is emptied;
        // otherwise AssetLoader runs it when the queue drains.
        if (loadMode != Mode.ASSET_BUNDLE || (!assetLoaderRunning && !pendingAssetLoaderStart))
        {	//all were loaded, callback now
            callback.Invoke();
            ClearDownloadedAllCallback();
        }
    }

    static public void ClearDownloadedAllCallback()
    {
        downloadedAllCallback.Clear();
    }

    /// <summary>
    /// Because we may call Application.LoadLevel immediately after LoadAssetbundle, ResourcesEx will unload all
    /// assetbundles automatically, but we can not unload any assetbundles from callbacks, so just clear callback.
    /// Please note this function can only be called at "end user's call" if we choose to implement callbacks involved
    /// level change action.
    /// </summary>
    static public void ClearCallbacksForAllAssets()
    {
        // Empties every per-asset callback list without invoking any, so pending downloads still
        // complete but notify no one.
        foreach (var kv in assetDownloadedCallback)
        {
            kv.Value.Clear();
            kv.Value.TrimExcess();
        }
        assetDownloadedCallback.Clear();
    }

    /// <summary>
    /// Rebuilds both name maps from assetBundleNameMapFilePath. Example: the line Cake.amesh:food
    /// maps cake.amesh to food and adds Cake.amesh to food's list. Both maps are cleared before
    /// reading, so an exception partway leaves them partly filled. A repeated asset name throws
    /// from Dictionary.Add, a line without a colon throws on index 1, and text after a second colon
    /// is ignored.
    /// </summary>
    public static void LoadAssetBundleNameMapping()
    {
        FileStream file = File.Open(assetBundleNameMapFilePath, FileMode.Open);
        StreamReader sr = new StreamReader(file);
        assetNameBundleNameMap.Clear();
        assetbundleAssetsMap.Clear();
        string str = null;
        try
        {
            while ((str = sr.ReadLine()) != null)
            {
                string[] nameMapArray = str.Split(new char[] { ':' });
                assetNameBundleNameMap.Add(nameMapArray[0].ToLower(), nameMapArray[1]);

                List<string> assetNameAry = null;
                if (assetbundleAssetsMap.TryGetValue(nameMapArray[1], out assetNameAry))
                {
                    assetNameAry.Add(nameMapArray[0]);
                }
                else
                {
                    assetNameAry = new List<string>();
                    assetNameAry.Add(nameMapArray[0]);
                    assetbundleAssetsMap.Add(nameMapArray[1], assetNameAry);
                }
            }
        }
        finally
        {
            // Closes the reader and the file even when a malformed line throws.
            sr.Close();
            file.Close();
        }
    }

    /// <summary>
    /// Linear scan of queued requests; a bundle counts as pending from Load until AssetLoader
    /// dequeues it after its download.
    /// </summary>
    private static bool RequestIsPending(string assetBundle)
    {
        foreach (var _item in pendingRequests)
        {
            if (_item.assetBundle == assetBundle)
            {
                return true;
            }
        }
        return false;
    }

    #region mono methods
    void Awake()
    {
        // Keeps the host object, and with it the running coroutines, alive across level loads.
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // Completes the start that Load deferred while the object was inactive.
        if (pendingAssetLoaderStart)
        {
            pendingAssetLoaderStart = false;
            StartAssetLoader();
        }
    }

    void Update()
    {
        if (isDownloading && onDownloadProgressing != null)
        {
            // Strips the server prefix, e.g. httpAddress + "car.assetbundle" gives
            // "car.assetbundle".
            string fileName = loader.url.Substring(httpAddress.Length);
            onDownloadProgressing(fileName, loader.progress);
        }
    }
    #endregion

    internal void StartAssetLoader()
    {
        // The handle is stored so WaitForAssetLoader can hand it to callers.
        assetLoaderCoroutine = StartCoroutine(AssetLoader());
    }

    /// <summary>
    /// Passes each callback the asset from GetAsset, which is null when the bundle failed to
    /// download, then drops that name's list. Null entries, added when Load had no callback, are
    /// skipped.
    /// </summary>
    private static void CallbackAssetDownloaded(string assetName)
    {
        UnityEngine.Object obj = GetAsset(assetName);

        List<Action<UnityEngine.Object>> cbs = null;
        assetDownloadedCallback.TryGetValue(assetName, out cbs);

        if (cbs != null)
        {	//do delegate called
            for (int i = 0; i < cbs.Count; ++i)
            {
                if (cbs[i] != null)
                {
                    cbs[i].Invoke(obj);
                }
            }

            if (loadMode != Mode.ASSET_BUNDLE)
            {
                //if resourceFolder mode: clear all callback
                ClearCallbacksForAllAssets();
            }
            else
            {
                //remove callback
                cbs.Clear();
                cbs.TrimExcess();

                cbs = null;
                assetDownloadedCallback.Remove(assetName);
            }
        }
    }

    /// <summary>
    /// Handles queued requests in order, one bundle download at a time.
    /// </summary>
    private IEnumerator AssetLoader()
    {
        assetLoaderRunning = true;
        while (pendingRequests.Count > 0)
        {
            //Peek here, don't dequeue
            LoadRequest lr = pendingRequests.Peek();
            // A later request for a bundle that an earlier request already fetched is answered
            // from the cache without downloading.
            if (cachedBundles.ContainsKey(lr.assetBundle))
            {
                CallbackAssetDownloaded(lr.assetName);

                pendingRequests.Dequeue();
                continue;
            }

            // Downloaded or failed, the asset's callbacks are called (with null on a failure).
            Action<string> onDone = (abName) =>
                {
                    CallbackAssetDownloaded(lr.assetName);
                };
            // One handler serves both success and failure, because GetAsset inside
            // CallbackAssetDownloaded already tells them apart. Waiting on the nested coroutine
            // keeps downloads sequential, which the shared loader field relies on.
            yield return StartCoroutine(StartDownloadOneAssetbundle(lr.assetBundle, lr.abc, onDone, onDone));

            //NOW dequeue
            pendingRequests.Dequeue();
        }
        // The flags are cleared before the all-done callbacks run, so a callback that calls Load
        // starts a new loader instead of being ignored.
        assetLoaderCoroutine = null;
        assetLoaderRunning = false;
        for (int i = 0; i < downloadedAllCallback.Count; ++i)
        {
            downloadedAllCallback[i].Invoke();
        }
        ClearDownloadedAllCallback();
    }

    private IEnumerator StartDownloadOneAssetbundle(string assetbundleName, AssetBundleContainer abc, Action<string> onSuccess, Action<string> onFail)
    {
        // Version 0 is passed to LoadFromCacheOrDownload.
        loader = WWW.LoadFromCacheOrDownload(httpAddress + assetbundleName + ".assetbundle", 0);
        loader.threadPriority = ThreadPriority.High;
        isDownloading = true;

        if (onDownloadBegin != null)
        {
            onDownloadBegin(loader.url);
        }

        yield return loader;

        // An empty error string means the download succeeded.
        if (string.IsNullOrEmpty(loader.error))
        {
            if (onDownloadEnd != null)
            {
                onDownloadEnd(loader.url);
            }
            isDownloading = false;

            // The request's container, with its unload flag and tag, becomes the cache entry and
            // is already marked as used in the current level.
            abc.bundle = loader.assetBundle;
            abc.UpdateLevelUsage();
            cachedBundles.Add(assetbundleName, abc);
            loader.Dispose();

            if (onSuccess != null)
            {
                onSuccess(assetbundleName);
            }
            yield break;
        }

        // On failure nothing is cached, so a later Load can request the bundle again.
        JNIProxy.Print("WWW errer:" + loader.error);
        isDownloading = false;
        loader.Dispose();
        if (onFail != null)
        {
            onFail(assetbundleName);
        }
    }

    /// <summary>
    /// Loads a bundle by loading the first asset listed for it and reports through onLoaded or
    /// onFault. If the bundle is cached, it returns that asset and calls onLoaded synchronously.
    /// Otherwise it returns null and reports when the download ends. A repeat call while one is in
    /// flight gets onFault at once.
    /// </summary>
    public static UnityEngine.Object TryLoadAssetBundle(string assetbundleName, Action onLoaded, Action onFault = null)
    {
        if (tryDownloadingBundleName.Contains(assetbundleName) == true)
        {
            //already loading -> callback onFault due to process go on next time
            if (onFault != null)
            {
                onFault();
            }

            return null;
        }

        // Uses the first asset from the reverse map, which Load lower-cases again; a bundle name
        // not in the map throws KeyNotFoundException.
        string assetName = assetbundleAssetsMap[assetbundleName][0];
        if (assetName == null)
        {
            if (onFault != null)
            {
                onFault();
            }
            tryDownloadingBundleName.Remove(assetbundleName);
            return null;
        }

        tryDownloadingBundleName.Add(assetbundleName);
        // This callback runs only on the download path, where it clears the in-flight mark before
        // reporting.
        UnityEngine.Object firstAsset = ResourcesEx.Load(assetName, (asset) =>
        {
            tryDownloadingBundleName.Remove(assetbundleName);

            if (asset != null)
            {
                onLoaded();
            }
            else if (onFault != null)
            {
                onFault();
            }
        });

        if (firstAsset == null)
        {
            return null;
        }

        // On a cache hit the callback was never registered, so the in-flight mark is cleared and
        // onLoaded is called here.
        tryDownloadingBundleName.Remove(assetbundleName);
        onLoaded();
        return firstAsset;
    }

    /// <summary>
    /// Downloads url synchronously into destPath and blocks the calling thread until the whole body
    /// is written. WebException and SecurityException from the request go to onFail, as does a
    /// failure opening the file. Other request exceptions, and read or write errors, propagate
    /// instead; read or write errors do so after the streams are closed, and onSuccess is skipped.
    /// </summary>
    public static void DownloadFile(string url, string destPath, Action onSuccess, Action<string> onFail)
    {
        FileStream file = null;
        HttpWebResponse response = null;
        BufferedStream inb = null;

        long totalCount = 0;

        try
        {
            JNIProxy.Print("open http");
            JNIProxy.Print(new Uri(url).AbsoluteUri);

            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            response = (HttpWebResponse)request.GetResponse();

            //get file length
            totalCount = response.ContentLength;
        }
        catch (WebException e)
        {
            onFail(e.Message);
            return;
        }
        catch (SecurityException e)
        {
            JNIProxy.Print("WebException");
            onFail(e.Message);
            return;
        }

        // The destination folder is created first because File.Open cannot create it;
        // FileMode.Create overwrites an existing file.
        inb = new System.IO.BufferedStream(response.GetResponseStream());

        //write to file
        if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(destPath)))
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destPath));
        }

        try
        {
            JNIProxy.Print("open file");
            file = System.IO.File.Open(destPath, System.IO.FileMode.Create);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.Message);
            inb.Close();
            response.Close();
            onFail(e.Message);
            return;
        }

        // Copies in 20 KB chunks (20 × 1024 = 20480 bytes) until Read returns 0 at the end of the
        // stream.
        byte[] buffer = new byte[20 * 1024];
        //block to buffer, add to file
        int c = 0;
        try
        {
            while ((c = inb.Read(buffer, 0, buffer.Length)) > 0)
            {
                file.Write(buffer, 0, c);
            }
        }
        finally
        {
            //disposed all
            inb.Close();
            response.Close();
            file.Close();
        }
        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    /// <summary>
    /// Runs DownloadWithWWW on the shared instance, which must be active for the coroutine to
    /// start; results arrive only through the callbacks.
    /// </summary>
    public static void DownloadFileAsync(string url, string destPath, Action onSuccess, Action<string> onFail)
    {
        Instance.StartCoroutine(Instance.DownloadWithWWW(url, destPath, onSuccess, onFail));
    }

    private IEnumerator DownloadWithWWW(string url, string destPath, Action onSuccess, Action<string> onFail)
    {
        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            FileStream fs = null;
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(destPath)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destPath));
            }

            try
            {
                JNIProxy.Print("open file");
                fs = System.IO.File.Open(destPath, System.IO.FileMode.Create);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log(e.Message);
                onFail(e.Message);
                yield break;
            }

            try
            {
                // Writes bytesDownloaded bytes starting at the beginning of the response buffer.
                fs.Write(www.bytes, 0, www.bytesDownloaded);
            }
            finally
            {
                fs.Close();
            }
            if (onSuccess != null)
            {
                onSuccess();
            }
        }
        else
        {
            Debug.Log(www.error);
            onFail(www.error);
        }
    }
}
