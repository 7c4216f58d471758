/*
 * Spins this object and shows banners from AdsDownloader on its material. It polls every half
 * second until a first banner exists, then swaps in the next one each second, while a left click
 * toggles the downloader between paused and resumed.
 */
using UnityEngine;
using System.Collections;

public class AdsTimer : MonoBehaviour {
	
	private bool initialized = false;
	
	void OnEnable () {
		StartCoroutine(bannerRepeater());
	}
	
	private IEnumerator bannerRepeater() {
		Texture banner = null;
		while(banner ==null) {
			yield return new WaitForSeconds(0.5f);
			banner = AdsDownloader.Instance.getNextBanner().texBanner;
		}
		while(true) {
			Texture toDelete = gameObject.renderer.material.mainTexture;
			gameObject.renderer.material.mainTexture = banner;
			// Destroying each replaced texture keeps old banners from piling up in memory.
			Destroy(toDelete);
			Resources.UnloadUnusedAssets();
			yield return new WaitForSeconds(1.0f);
			banner = AdsDownloader.Instance.getNextBanner().texBanner;
		}
	}
	
	void Update () {
		
		gameObject.transform.Rotate(new Vector3(0.0f,0.5f,0.0f));
		
		if(Input.GetMouseButtonDown(0)) {
			if(AdsDownloader.Instance.isPaused == true) {
				AdsDownloader.Instance.Resume();
			} else {
				AdsDownloader.Instance.Pause();
			}
		}
	}
}
