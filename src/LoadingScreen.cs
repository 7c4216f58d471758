/*
 * Shows a loading screen that survives the scene change. Awake keeps the object and its direct
 * children alive and starts unloading unused assets. Start waits for the unload, loads
 * loadScreenTargetScene, then waits until ResourcesEx reports no running or pending loader before
 * releasing the background and destroying itself. isVisible stays true throughout.
 */
using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour

{
    public DynamicAsset resBg;
    public static bool isVisible;
    public static string loadScreenTargetScene=string.Empty;
    void Awake()
    {
        isVisible=true;
        Transform t = transform;
        
        DontDestroyOnLoad(gameObject);
        
        foreach (Transform child in t)     
        {
           DontDestroyOnLoad(child.gameObject);
        }
        unloadOp = ResourcesEx.UnloadUnusedAssets(true);
    }
    
    private AsyncOperation unloadOp;
    
    // Use this for initialization
    IEnumerator Start()
    {
        yield return unloadOp;
        Application.LoadLevel(loadScreenTargetScene);
        yield return new WaitForSeconds(2.5f);
        
        while (ResourcesEx.assetLoaderRunning||ResourcesEx.pendingAssetLoaderStart)
        {
            yield return new WaitForSeconds(.25f);
        }
        ResourcesEx.UnloadAsset(resBg.loadPath,true);
        Destroy(gameObject);
        isVisible=false;
    }
}
