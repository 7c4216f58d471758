/*
 * Runs the intro: Awake settles the language, and Start zooms cameraZoom to z -80 over 7 seconds
 * and plays roar after 1 second. It also fades launchObject out and fades the camera to black, and
 * that fade's completion calls loadLevel.
 */
using UnityEngine;
using System.Collections;

public class Launch : MonoBehaviour {

	public GameObject cameraZoom;

	public GameObject launchObject;
	
	public AudioSource roar;
	
	public GameObject backgroundMusic;

	public float timeFadeIN = 2.0f;
	
	public float timeFadeOUT = 0.2f;
	
	public float timeWaiting = 2.0f;
	
	public string loadScene = "Cover"; 
		
	void Awake () {
        AndroidAppEvents.SetupInstance();
		iPhoneSettings.screenCanDarken = false;
		GameManager.SetupResourceSize(false);
		
		SystemLanguage osLang = PluginOSControl.GetOSLanguage();
		if(osLang!=SystemLanguage.English &&
		   osLang!=SystemLanguage.Spanish &&
		   osLang!=SystemLanguage.French &&
		   osLang!=SystemLanguage.Italian &&
		   osLang!=SystemLanguage.Swedish &&
		   osLang!=SystemLanguage.German &&
		   osLang!=SystemLanguage.Japanese &&
		   osLang!=SystemLanguage.Chinese &&
		   osLang!=SystemLanguage.Korean) {
			osLang=SystemLanguage.English;
		}
		// A saved Language wins; otherwise the OS language is used, or English when it is not one
		// of the nine handled, and the result is saved.
		int lang = PlayerPrefs.GetInt("Language", (int)osLang);
		LocalizationManager.LoadLanguage((SystemLanguage)lang);
		PlayerPrefs.SetInt("Language", lang);
	}
	
	// Use this for initialization
	public void Start () {
		DontDestroyOnLoad(backgroundMusic);
		iTween.CameraFadeAdd ();
		iTween.MoveTo(cameraZoom,iTween.Hash("x",0f,"y",0f,"z",-80f,"time",7f,"easetype",iTween.EaseType.easeInOutSine));
		StartCoroutine(roarEngine(1f));
		// With the defaults, launchObject starts fading at 3 seconds and the camera at 4, for 0.2
		// seconds.
		iTween.FadeTo(launchObject,iTween.Hash("alpha",0,"delay",timeFadeIN+timeWaiting-1.0f,"time",2.5f));
		iTween.CameraFadeTo(iTween.Hash("amount",1,"delay",timeFadeIN+timeWaiting,"time",timeFadeOUT,"oncomplete","loadLevel","oncompletetarget",gameObject));
	}
	
	public void loadLevel () {
		if(loadScene != string.Empty) {
			// Resources are loaded from asset bundles from here on.
			ResourcesEx.loadMode = ResourcesEx.Mode.ASSET_BUNDLE;
			Application.LoadLevel (loadScene);
		}
	}

	private IEnumerator roarEngine(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		roar.audio.Play();
	}
}
