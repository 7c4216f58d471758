/*
 * Puts a screen-size dependent texture on this object's renderer: SD when both screen sides are
 * under minWidthHD, HD otherwise, with the localization suffix added when localizable. The texture
 * goes on the shared material or the renderer's own copy, both from ResourcesEx.Load's return
 * value and from its callback, and AutoScale then matches the x scale to the texture's aspect.
 * With useRenderedTexture it shows eBookSystem.renderLastPage instead. With
 * continuosResolutionCheck, a coroutine reruns Awake whenever the SD/HD choice no longer fits the
 * screen.
 */
using UnityEngine;
using System.Collections;

public class SupportHD : MonoBehaviour {
	public string pathResourceSD;
	
	public string pathResourceHD;

	public bool useRenderedTexture;
	 
	public bool localizable;

	public bool useSharedMaterial;

	public bool autoScale;

	public bool onlyForAndroid;

	public bool continuosResolutionCheck;

	private bool loadedSD = false;

	[System.NonSerialized]
	public int minWidthHD = 800;

	private void Awake() {
		if(useRenderedTexture==false) {
			// Both sides must be under the limit for SD: with the default 800, a 480x854 screen
			// still loads HD.
			if(Globals.ScreenWidth < minWidthHD && Globals.ScreenHeight < minWidthHD) {
				loadedSD = true;
				if(localizable) {
					if(useSharedMaterial){
						renderer.sharedMaterial.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceSD+LocalizationManager.resourceExtension,SharedMaterialCallback);
					} else {						
						renderer.material.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceSD+LocalizationManager.resourceExtension,MaterialCallback);
					}
				} else {
					if(useSharedMaterial){
						renderer.sharedMaterial.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceSD,SharedMaterialCallback);
					} else {	
						renderer.material.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceSD,MaterialCallback);
					}	
				}	
			} else {
				loadedSD = false;
				if(localizable) {
					if(useSharedMaterial){
						renderer.sharedMaterial.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceHD+LocalizationManager.resourceExtension,SharedMaterialCallback);
					} else {		
						renderer.material.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceHD+LocalizationManager.resourceExtension,MaterialCallback);
					}
				} else {
					if(useSharedMaterial){
						renderer.sharedMaterial.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceHD,SharedMaterialCallback);
					} else {	
						renderer.material.mainTexture = (Texture2D)ResourcesEx.Load(pathResourceHD,MaterialCallback);
					}
				}
			}
			// The watcher is started afresh on every reload, so the Awake calls made from
			// resolutionCheck or OnEnable leave one running.
			if(continuosResolutionCheck) {
				StopCoroutine("resolutionCheck");
				StartCoroutine("resolutionCheck");
			}
		} else {
			renderer.material.mainTexture = eBookSystem.renderLastPage;
		}

		// Checked on sharedMaterial, so a load that returned null leaves scaling to the callback.
		if(renderer.sharedMaterial.mainTexture!=null) AutoScale();
	}

	private void AutoScale(){
		if(autoScale) {
			Vector3 scaleFix = this.transform.localScale;
			// Keeps the texture aspect. A 1024x512 texture with a y scale of 3 gives an x scale of
			// 6. sharedMaterial is the one this renderer draws with (its own copy once material has
			// made one), and reading it makes no copy.
			scaleFix.x = (float) renderer.sharedMaterial.mainTexture.width / (float) renderer.sharedMaterial.mainTexture.height * Mathf.Max(scaleFix.y,scaleFix.z);
			this.transform.localScale=scaleFix;
		}
	}

	/// <summary>
	/// Any exception from the cast or assignment is swallowed, so the log line below runs either
	/// way.
	/// </summary>
	private void SharedMaterialCallback(Object obj){
		try {
			renderer.sharedMaterial.mainTexture = (Texture2D)obj;
			AutoScale();
		} catch ( System.Exception ) {
			
		}
		JNIProxy.Print ("OnLoadSharedMaterial");
	}


	private void MaterialCallback(Object obj){
		try {
			renderer.material.mainTexture = (Texture2D)obj;
			AutoScale();
		} catch ( System.Exception ) {
			
		}
		JNIProxy.Print ("OnLoadMaterial");
	}

	private IEnumerator resolutionCheck(){
		while(gameObject != null) {
			// Same test as Awake; reloading only on a change keeps this from reloading every
			// frame.
			bool correctLoadSD = (Globals.ScreenWidth < minWidthHD && Globals.ScreenHeight < minWidthHD);
			if(correctLoadSD != loadedSD) {
				Awake ();
			}
			yield return null;
		}
	}

	void OnEnable() {
		// Objects on a shared material reload on each enable, since OnDestroy clears that
		// material's texture for every renderer sharing it.
		if(useSharedMaterial) {
			Awake ();
		}
	}

	void OnDestroy(){
		if(useSharedMaterial) {
			renderer.sharedMaterial.mainTexture = null;
		}
	}
}
