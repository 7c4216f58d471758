/*
 * Runs page navigation for a story-book scene. Arrow taps, or horizontal swipes for non-young
 * readers, call goToPrevious or goToNext. These capture the screen into a static texture and load
 * the neighbouring scene. The captured textures and flags are static, so they survive the scene
 * load. The new scene's Start finds renderLastPage set and plays a page-flip animation through
 * introAnimation before starting the StoryScene animations. changingPage stays set for the whole
 * transition, so Update ignores touches until it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class eBookSystem : MonoBehaviour {
	//-------------------------------------------------------------------
	public enum FlipMode{
		Rotate, ZoomAlpha, SideScrool
	}
	//-------------------------------------------------------------------
	public static bool youngReader = true;
	public static bool readToMe = true;
	// record
	public static bool autoTurnPages = false;
	public static bool useRecording = false;
	public static bool recordingReady = true;
	/// <summary>
	/// Set to true by goToNext and to false by goToPrevious just before the scene change; the next
	/// scene's introAnimation reads it to pick the forward or backward flip.
	/// </summary>
	public static bool fromPrevious = true;
	public static bool record = false;

	public string previousScene = string.Empty;
	public string nextScene = string.Empty;
	
	public AudioClip pageFlipSound;
	
	public GameObject sceneContainer;
	public GameObject pagesContainer;
	public GameObject nextPage, currentPage;

	public GUITexture leftArrow;
	public GUITexture rightArrow;
	public bool leftArrowStartOn = true;
	public bool rightArrowStartOn = true;

	/// <summary>
	/// Screenshot of the page being left, kept across the scene load; its presence at Start is what
	/// triggers the page-turn animation.
	/// </summary>
	public static Texture2D renderLastPage;
	public static Texture2D renderCurrentPage;

	/// <summary>
	/// True from the moment a turn starts until its animation finishes, so Update cannot start a
	/// second turn mid-transition.
	/// </summary>
	public static bool changingPage = false;
	public static long st;

	void Start () {
		// Remembers the arrow states set up in the scene, so setYoungReader, navigateToScene and
		// introAnimation can restore them after hiding the arrows.
		leftArrowStartOn = leftArrow.gameObject.active;
		rightArrowStartOn = rightArrow.gameObject.active;
		// Render new page (previous Page --> New Page)
		if(renderLastPage)
		{
			changingPage = true;
			leftArrow.gameObject.active = false;
			rightArrow.gameObject.active = false;
			StartCoroutine(introAnimation());
		}
		else
		{
			changingPage = false;
			// Without a page turn, non-young readers lose the arrows at once, since they navigate
			// by swiping.
			if(!youngReader)
			{
				leftArrow.gameObject.active = false;
				rightArrow.gameObject.active = false;
			}
			sceneContainer.GetComponent<StoryScene>().StartAnimations();
		}
		// The reading timer's start is set only from the scene whose next scene is "Scene1_2", and
		// only while it is still zero, so later visits keep the first start time.
		if (nextScene == "Scene1_2") {
			if(TimerUtils.getInstance().StartTime == 0){
				TimerUtils.getInstance().StartTime = DateTime.UtcNow.Ticks;
				st = TimerUtils.getInstance().StartTime;
			}
		}

	}

	public IEnumerator introAnimation()
	{
		// The old page's screenshot goes on the flipping sheet while the real new scene sits
		// behind it.
		currentPage.renderer.materials[0].mainTexture = renderLastPage;
		pagesContainer.SetActiveRecursively(true);
		nextPage.SetActiveRecursively(false);
		if(record && Application.loadedLevelName == "Scene24_1")
		{
			GameObject container = GameObject.Find("SceneContainer");
			Scene24_1 scene = container.GetComponent<Scene24_1>();
			scene.completeActivityTouch();
		}
		if(fromPrevious)
		{
			pagesContainer.animation.Play("page_next");
			yield return new WaitForSeconds(pagesContainer.animation["page_next"].length);
		}
		else
		{
			// Going back, the newly loaded page is captured first; the scene is then moved to x
			// -10000 so only the two textured sheets show during "page_previous".
			yield return StartCoroutine( renderTexture(false) );
			
			sceneContainer.transform.position = new Vector3(-10000, 0, 0);
			nextPage.SetActiveRecursively(true);
			nextPage.renderer.material.mainTexture = renderLastPage;
			currentPage.renderer.materials[0].mainTexture = renderCurrentPage;
			
			pagesContainer.animation.Play("page_previous");
			yield return new WaitForSeconds(pagesContainer.animation["page_previous"].length);
		}
		
		sceneContainer.transform.position = Vector3.zero;
		pagesContainer.SetActiveRecursively(false);

		// DestroyImmediate frees both screenshots; a destroyed Unity object tests false, so a
		// later Start with no new capture skips the intro animation.
		if( renderLastPage != null ) DestroyImmediate(renderLastPage, false);
		if( renderCurrentPage != null ) DestroyImmediate(renderCurrentPage, false);

		changingPage = false;
		if(youngReader)
		{
			leftArrow.gameObject.active = leftArrowStartOn;
			rightArrow.gameObject.active = rightArrowStartOn;
		}
		// In record mode the recording menu appears only after the turn has fully finished.
		if(record){
			GameObject menuContainer = GameObject.Find("Menu Container");
			Menu3D menu = menuContainer.GetComponent<Menu3D>();
			menu.showRecordingMenu(true);
		}
		sceneContainer.GetComponent<StoryScene>().StartAnimations();
	}
	//-----------------------------------------------------	
	public static void setYoungReader(bool on)
	{
		// Static so any code can call it; it finds the live component through the "Navigation"
		// object. Arrows show only when young-reader mode is on and the arrow started active, and
		// the hand-swipe hint shows in the opposite case.
		youngReader = on;
		GameObject nav = GameObject.Find("Navigation");
		if(nav)
		{
			eBookSystem eBook = nav.GetComponent<eBookSystem>();
			if(eBook)
			{
				eBook.leftArrow.gameObject.active  = on && eBook.leftArrowStartOn;
				eBook.rightArrow.gameObject.active = on && eBook.rightArrowStartOn;
			}
		}
		
		GameObject sceneContainer = GameObject.Find("SceneContainer");
		if(sceneContainer != null){
			GameObject handSwipe = sceneContainer.GetComponent<StoryScene>().handSwipe;
			if( handSwipe != null) handSwipe.SetActiveRecursively(!on);
		}
		
	}
	
	//-----------------------------------------------------
	void Update () {
		if(CustomInput.touchCount > 0)
		{
			// Touches count only when no menu is open (or just the Scene submenu), no turn is
			// running, and no modal dialog is stacked.
			if((!Menu3D.isMenuOpened || Menu3D.activeSubmenu==Menu3D.Submenu.Scene) && !changingPage && ModalDialogWindow.modalWindowStack.Count==0)
			{
				CustomInput.TouchInfo tInfo = CustomInput.GetTouch(0);
				
				if(tInfo.phase == TouchPhase.Ended)
				{
					// Swipe test for non-young readers: with the same finger, ending more than 100
					// pixels right of the start goes back. For example, begin x 300 and end x 450
					// give +150, so the previous page opens; more than 100 left goes forward.
					if ((leftArrow.gameObject.active && leftArrow.HitTest(tInfo.position)) ||
						(!youngReader && tInfo.fingerId == tInfo.beginFingerId && tInfo.position.x - tInfo.beginPosition.x > 100))
					{ 
						goToPrevious();
					}
					
					if ((rightArrow.gameObject.active && rightArrow.HitTest(tInfo.position)) ||
						(!youngReader && tInfo.fingerId == tInfo.beginFingerId && tInfo.position.x - tInfo.beginPosition.x < -100))
					{ 
						goToNext();
					}
				}
			}
		}
	}
	//-------------------------------------------------------- goToPage
	public void goToPrevious()
	{
		// Navigation is blocked entirely while recording.
		if(record){
			return;
		}
		leftArrow.gameObject.active = false;
		rightArrow.gameObject.active = false;
		changingPage = true;
		HighlightText.goBaby = false;
		
		StartCoroutine(navigateToScene(previousScene));
		
		fromPrevious = false;

		Debug.Log("start time: "+TimerUtils.getInstance().ConvertTicks2Date(TimerUtils.getInstance().StartTime));
		// Each turn stores the elapsed reading time in AllTime and looks up the current chapter
		// from the previous/next scene pair; the logs only report these values.
		TimerUtils.getInstance().AllTime = TimerUtils.getInstance().pastTime();
		Debug.Log("now time:" + TimerUtils.getInstance().ConvertTicks2Date(DateTime.UtcNow.Ticks)+", has read: "+TimerUtils.getInstance().pastTime2String());
		TimerUtils.getInstance().searchCurrentCpt(Menu3D.Instance.StoryScenes, previousScene, nextScene);
		Debug.Log ("current cpt has read:" + TimerUtils.getInstance().pastTime2String(TimerUtils.getInstance().currentCpt));
	}
	//-------------------------------------------------------- goToPage
	public void goToNext()
	{
		if(record){
			return;
		}

		//点击下一页，锁定10就跳到购买页面
		if(nextScene == "Scene9_1"){
			// With a default of 1, a missing "LockBook" key counts as locked, so the purchase
			// prompt shows and no turn starts.
			if(PlayerPrefs.GetInt("LockBook",1)==1){
				Scene8_1.AlarmPurchase();
				return ;
			}
		}

		leftArrow.gameObject.active = false;
		rightArrow.gameObject.active = false;
		changingPage = true;
		HighlightText.goBaby = false;	

		StartCoroutine(navigateToScene(nextScene));

		fromPrevious = true;

		Debug.Log("start time: "+TimerUtils.getInstance().ConvertTicks2Date(TimerUtils.getInstance().StartTime));
		TimerUtils.getInstance().AllTime = TimerUtils.getInstance().pastTime();
		Debug.Log("now time:" + TimerUtils.getInstance().ConvertTicks2Date(DateTime.UtcNow.Ticks)+", has read: "+TimerUtils.getInstance().pastTime2String());
		TimerUtils.getInstance().searchCurrentCpt(Menu3D.Instance.StoryScenes, previousScene, nextScene);
		Debug.Log ("current cpt has read:" + TimerUtils.getInstance().pastTime2String(TimerUtils.getInstance().currentCpt));
	}
	//--------------------------------------------------------	
	public IEnumerator navigateToScene(string sceneName)
	{
		// An empty name means there is no page in that direction; nothing loads, and changingPage
		// and the arrows are reset at once.
		if(sceneName != string.Empty)
		{
			// The screenshot must come before LoadLevel, because loading replaces the scene being
			// captured.
			yield return StartCoroutine( renderTexture(true) );
			
			Globals.lastSceneName = sceneName;
			HighlightText.goBaby = false;
			// Scenes that need downloaded content are loaded from the callback of the "StoryScene"
			// asset bundle load rather than directly.
			if( Menu3D.CheckSceneNeedDownloaded(sceneName) ){
				UnityEngine.Object obj = ResourcesEx.TryLoadAssetBundle("StoryScene", delegate(){
					Application.LoadLevel(sceneName);
				});
				// When the asset bundle is not there, a download notice is shown instead of
				// loading the scene, and the page stays as if there were none in that direction.
				if( obj == null ) {
					Menu3D.AlarmAssetsUndownloaded(null);
					yield return StartCoroutine(navigateToScene(string.Empty));
				}
			}
			else{
				Application.LoadLevel(sceneName);
			}
		}
		else
		{
			changingPage = false;
			if(youngReader)
			{
				leftArrow.gameObject.active = leftArrowStartOn;
				rightArrow.gameObject.active = rightArrowStartOn;
			}
		}
	}

	//-----------------------------------------------------
	public IEnumerator renderTexture(bool renderToLast)
	{
		// The capture is half the Globals screen size in each dimension by integer division; for
		// example, 1024x768 gives 512x384.
		RenderTexture texture = RenderTexture.GetTemporary(Globals.ScreenWidth/2, Globals.ScreenHeight/2, 0, RenderTextureFormat.ARGB32);
		
		texture.Create();
		
		ScreenShotController scrShotController = ScreenShotController.GetScreenShotController();
		
		GameObject textCamera = GameObject.Find("Text Camera");
		GameObject textHighlightCamera = GameObject.Find("TextHighlightCamera");
		if(textCamera != null)
		{
			Camera[] cameras = null;
			int mainCullMask = 0;
			// On these two Adreno GPU types, only the main camera is captured, with both text
			// layers added to its culling mask. The margin render queues are set 10 above the text
			// background's, and the original mask is restored after the capture.
			if(DeviceInfo.isGPUOfType("adreno", "200") || DeviceInfo.isGPUOfType("adreno", "205")){
				mainCullMask = Camera.main.cullingMask;
				Camera.main.cullingMask = Camera.main.cullingMask | (1 << LayerMask.NameToLayer("StoryTextHighlight"));
				Camera.main.cullingMask = Camera.main.cullingMask | (1 << LayerMask.NameToLayer("StoryText"));
				cameras = new Camera[]{ Camera.main };
				GameObject leftBlackMargin = GameObject.Find("SceneContainer/Sheet Margin - Current -/Scene/Text Paragraph/LeftMargin");
				GameObject rightBlackMargin = GameObject.Find("SceneContainer/Sheet Margin - Current -/Scene/Text Paragraph/RightMargin");
				GameObject textBg = GameObject.Find("SceneContainer/TextBackground");
				if(leftBlackMargin && rightBlackMargin && textBg){
					int textBgRenderqueue = textBg.renderer.material.renderQueue;
					leftBlackMargin.renderer.material.renderQueue = textBgRenderqueue + 10;
					rightBlackMargin.renderer.material.renderQueue = textBgRenderqueue + 10;
				}
			}else{
				// On other GPUs, the main, text and highlight cameras are all passed to the
				// screenshot.
				cameras = new Camera[]{ Camera.main, textCamera.camera, textHighlightCamera.camera };
			}
			yield return StartCoroutine( scrShotController.WaitForScreenShot(texture, cameras, true) );
			if(DeviceInfo.isGPUOfType("adreno", "200") || DeviceInfo.isGPUOfType("adreno", "205")){
				Camera.main.cullingMask = mainCullMask;
			}
		}
		else
		{
			Camera[] cameras = new Camera[]{ Camera.main };
			yield return StartCoroutine( scrShotController.WaitForScreenShot(texture, cameras, true) );
		}
		
		// renderToLast picks which static texture receives the capture; any texture already there
		// is destroyed first, so replacing it does not leave the old one alive.
		if(renderToLast)
		{
			if( renderLastPage != null )
				DestroyImmediate(renderLastPage, false);
			// The capture is copied into an RGB565 Texture2D, so the temporary render texture can
			// be released right after.
			renderLastPage = ScreenShotController.textureRenderTo2D(texture, TextureFormat.RGB565);
		}
		else
		{
			if( renderCurrentPage != null )
				DestroyImmediate(renderCurrentPage, false);
			renderCurrentPage = ScreenShotController.textureRenderTo2D(texture, TextureFormat.RGB565);
		}
		RenderTexture.ReleaseTemporary(texture);

		// The screenshot controller is fetched anew on each capture and destroyed once the copy is
		// taken.
		scrShotController.DestroyMe();
	}
	
}
