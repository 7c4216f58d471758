/*
 * Runs this scene in two stages. Awake copies the reading settings from PlayerPrefs into
 * eBookSystem and sets the localized narration clip. Start sets the background music by the
 * MusicOn preference, fades in from black and plays the narration after timeFadeIN. After
 * timeWaiting it captures the screen into eBookSystem.renderLastPage, records the scene name and
 * loads loadScene with app_menu added to it.
 */
using UnityEngine;
using System.Collections;

public class Cover : MonoBehaviour {
	public AudioSource locutor;
	
	public GameObject backgroundMusic;

	public float timeFadeIN = 0.2f;
	
	public float timeWaiting = 3.0f;
	
	public string loadScene = "Scene1_1";
	
	void Awake () {
		GameManager.SetupResourceSize(false);
		// A stored 1 means on; auto-turn and young reader default to off, read-to-me to on.
		eBookSystem.autoTurnPages = (PlayerPrefs.GetInt("AutoTurnPages", 0) == 1) ? true : false;
		eBookSystem.youngReader = (PlayerPrefs.GetInt("YoungReader", 0) == 1) ? true : false;
		eBookSystem.readToMe = (PlayerPrefs.GetInt("ReadToMe", 1) == 1) ? true : false;
		locutor.clip = LocalizationManager.GetLocution("Cover");

		if(DeviceInfo.isDeviceOfType("motorola milestone")) {
			Debug.Log("Device motorola milestone detected! Reducing all textures to half size!");
			// A limit of 1 skips the top mip level, so textures are used at half size.
			QualitySettings.masterTextureLimit = 1;
		}
	}
	
	public IEnumerator Start () {
		backgroundMusic = GameObject.Find("BackgroundMusic");
		if(backgroundMusic) {
			if(PlayerPrefs.GetInt("MusicOn", 1) == 0) backgroundMusic.audio.Stop();
			else backgroundMusic.audio.Play();
		}

		iTween.CameraFadeAdd ();
		iTween.CameraFadeFrom(iTween.Hash("amount", 1, "time", timeFadeIN));

		yield return Resources.UnloadUnusedAssets();
		loadLevel ();

		StartCoroutine(locutorTalk(timeFadeIN));
	}
	
	public void loadLevel () {
		StartCoroutine(navigateToScene (loadScene));
	}
	
	public IEnumerator navigateToScene (string sceneName) {
		yield return new WaitForSeconds (timeWaiting);
		
		if(sceneName != string.Empty) {
			// The capture is taken before loading, while this scene is still on screen.
			yield return StartCoroutine(renderTexture(true));
			Globals.lastSceneName = sceneName;
			eBookSystem.fromPrevious = true;
			Application.LoadLevel(sceneName);
			
			Application.LoadLevelAdditive("app_menu");		
			
		}
	}
	
	public  IEnumerator renderTexture(bool renderToLast) {
		// The stored pages are freed first so only the new capture stays in memory.
		if(eBookSystem.renderLastPage!=null) Object.DestroyImmediate(eBookSystem.renderLastPage,false);
		if(eBookSystem.renderCurrentPage!=null) Object.DestroyImmediate(eBookSystem.renderCurrentPage, false);
		yield return Resources.UnloadUnusedAssets();
		// Half-size RGB565 keeps the capture small: a 1024x768 screen gives 512x384.
		RenderTexture texture = RenderTexture.GetTemporary(Globals.ScreenWidth/2, Globals.ScreenHeight/2,0,RenderTextureFormat.RGB565);
		texture.Create();	
		ScreenShotController scrShotController = ScreenShotController.GetScreenShotController();
		GameObject textCamera = GameObject.Find("Text Camera");
		if(textCamera!=null) {
			Camera[] cameras = new Camera[2]{Camera.main, textCamera.camera};
			yield return StartCoroutine(scrShotController.WaitForScreenShot(texture, cameras,true,false));
		}
		else {
			Camera[] cameras = new Camera[1] {Camera.main};
			yield return StartCoroutine(scrShotController.WaitForScreenShot(texture,cameras,true,false));
		}
		if(renderToLast == true) {
			eBookSystem.renderLastPage = ScreenShotController.textureRenderTo2D(texture, TextureFormat.RGB24);
		}
		else {
			eBookSystem.renderCurrentPage = ScreenShotController.textureRenderTo2D(texture, TextureFormat.RGB24);
		}
		// The temporary target is released only after its pixels are copied into a Texture2D.
		RenderTexture.ReleaseTemporary (texture);
		scrShotController.DestroyMe();
		yield return Resources.UnloadUnusedAssets();
	}

	private IEnumerator locutorTalk(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		locutor.Play();
	}
}
