/*
 * Drives the favourite-car screen: a framed photo of the selected favourite, horizontal swipes
 * that page through favourites, and four buttons. Two frame objects alternate: a swipe loads the
 * next or previous photo into the offscreen frame, slides both with iTween, then frees the old
 * texture. Button 0 encodes the photo as a JPG and opens a mail composer, button 1 loads the
 * my-car scene, button 2 opens the race menu over a darkened backdrop, and button 3 leaves the
 * screen, as Escape also does. loadingDialog, inputActive, GuiButtonPressed and swipeActive decide
 * which input is acted on.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System;

public class FavoriteCarsManager : MonoBehaviour
{
    public Transform guiParent = null;
    public GuiButton[] guiButtons = null;
    [NonSerialized]
    public bool raceMenuShown = false;
	AudioClip sndButton;
	private float[] photoRotAngles = new float[] {4, 2, 0, -2, -4};
	/// <summary>
	/// -1 means no tilt has been used yet.
	/// </summary>
	private int oldRotationIndex = -1;
	
	
	public GameObject darkQuad;
	public GameObject guiHandArrows;
	
	public GameObject framePrefab;
	
	private GameObject currentFrame;
	private GameObject otherFrame;
	
	// forthcoming animation locations
	private Vector3 leftPosition = new Vector3(-550.0f ,0.0f , 390.0f); 
	private Vector3 rightPosition = new Vector3(550.0f ,0.0f , 390.0f); 
	private Vector3 centerPosition = new Vector3(0.0f ,0.0f, 390.0f); 
	/// <summary>
	/// False while currentFrame is the one on screen, so otherFrame receives the next photo;
	/// flipped after each swipe.
	/// </summary>
	private bool otherFrameIsVisibile;
	
	/// <summary>
	/// Cleared when button 1 or 2 is pressed; Update then ignores touches until the race menu's
	/// cancel sets it again.
	/// </summary>
	private bool inputActive = true;

    void Awake()
    {
        FavoritesRaceMenu frm = FavoritesRaceMenu.Instance;
        // Cancelling the race menu restores this screen through EventFavoritesMenuCancelTouched.
        frm.eventOnMenuCanceTouched = EventFavoritesMenuCancelTouched;
		
		    // The callback also assigns the clip; a loaded object of the wrong type throws on the
		    // cast, which is caught and ignored.
		    sndButton = ResourcesEx.Load("Menu/button", delegate(UnityEngine.Object obj) {
                try { sndButton = (AudioClip)obj; }
                catch (Exception) { }
            }) as AudioClip;	
		
        GameManager.SetupResourceSize(true);
        // Kept in a static so the back button can pick the story scene from the car that was
        // selected when this screen opened.
        lastSelectedCarFromCustomCarMgr = CustomCarManager.selectedCar;
    }
	
	public static CarSlotInfo lastSelectedCarFromCustomCarMgr;
	
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < guiButtons.Length; ++i)
        {
            guiButtons[i].EventTouchEnded = this.EventButtonsGuiTouchEnded;
            guiButtons[i].EventTouchBegan = this.EventButtonsGuiTouchBegan;
            guiButtons[i].EventTouchCanceled = this.EventButtonsGuiTouchCanceled;
        }

        // Button 2 shows only when the stored UnlockIdx is 6 or more, and a missing key counts as
        // 0. Otherwise button 3 moves into button 2's slot and its touch area is refreshed.
        if (PlayerPrefs.GetInt("UnlockIdx", 0) < 6)
        {
            guiButtons[2].gameObject.active = false;
            guiButtons[3].transform.parent.position = guiButtons[2].transform.parent.position;
            guiButtons[3].UpdateBounds();
        }

        Resources.UnloadUnusedAssets();

        foreach (Transform child in guiParent)
        {
            Vector3 oldPos = child.position;
            // Scales each child's distance from the GUI camera's x by screenAspectRatio /
            // baseAspectRatio: x' = camX + (x − camX) × s/b. Example: camera at 0, x 100 and a
            // ratio of 1.2 give 120.
            oldPos.x = oldPos.x - (oldPos.x - guiButtons[0].guiCamera.transform.position.x) * (1 - Globals.screenAspectRatio / Globals.baseAspectRatio);
            child.position = oldPos;
        }

        // Bounds are recomputed after the move so touches match the new positions.
        for (int i = 0; i < guiButtons.Length; ++i)
        {
            guiButtons[i].UpdateBounds();
        }

        // Starts fully transparent; StartRace fades it to half alpha.
        this.darkQuad.renderer.material.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		
		InitializePrefabs();
		
		
		// With one favourite or none there is nothing to swipe, so the hint arrows hide at once;
		// otherwise they hide after five seconds.
		if (Menu3D.myCarsSlotInfo.getNumberOfFavorites() <= 1){
			// hide guiHand arrows if there are no favorite
			guiHandArrows.SetActiveRecursively(false);
		}else{
			StartCoroutine(makeHandGoAway());
		}


    }
	
	private IEnumerator makeHandGoAway(){
		yield return new WaitForSeconds(5);
		guiHandArrows.SetActiveRecursively(false);
	}
	
	private void InitializePrefabs(){
		// currentFrame shows the selected car at the prefab's position, while otherFrame waits
		// offscreen on the left.
		this.currentFrame = (GameObject)Instantiate(framePrefab);
		this.otherFrame = (GameObject)Instantiate(framePrefab);
		
		this.LoadPhotoForFrame(this.currentFrame, CustomCarManager.selectedCar.carSlotIndex);
		this.RotateFrame(this.currentFrame);
		this.otherFrame.transform.position = this.leftPosition;
	}
	
	private void LoadPhotoForFrame(GameObject frame, int index){
		// Path: persistentDataPath/customcars/favorites_highres_<carConfigName><slot>.png;
		// SaveToJpg writes a .jpg with the same stem.
		string photoPath = Application.persistentDataPath + "/" + "customcars/favorites_highres_" + CustomCarUtils.carConfigName + index + ".png";
		Texture2D carPhoto = Globals.LoadTextureFromFile(photoPath);
		frame.transform.Find("photo").renderer.material.mainTexture = carPhoto;
		// Tracks the most recently loaded texture so OnDestroy can free it.
		curCarPhoto = carPhoto;
	}
	
	private void RotateFrame(GameObject frame){
		int randomIndex = UnityEngine.Random.Range(0, photoRotAngles.Length);
		// Avoids the same tilt twice in a row. After index 2, a draw of 2 becomes 3, giving -2
		// degrees; after index 4, a draw of 4 wraps to 0.
		if(randomIndex == oldRotationIndex) {
			// increment by one to get a different value in a circular range
			randomIndex = (randomIndex + 1) % photoRotAngles.Length;
		}
		
		// Reset first so the tilt is absolute rather than added to the previous one.
		frame.transform.rotation = Quaternion.Euler(0, 0,0);
		frame.transform.Rotate(new Vector3(0,0,photoRotAngles[randomIndex]),Space.World);
		oldRotationIndex = randomIndex;
	}	
	
    private void EventFavoritesMenuCancelTouched()
    {
        // Undoes StartRace: hides the backdrop, re-enables input and shows the buttons.
        darkQuad.active = false;
        this.inputActive = true;
        for (int i = 0; i < guiButtons.Length; ++i)
        {
            guiButtons[i].gameObject.active = true;
        }
    }

    /// <summary>
    /// True between a button's touch begin and its end or cancel; Update skips swipe detection
    /// while it is set.
    /// </summary>
    private bool GuiButtonPressed = false;
    private void EventButtonsGuiTouchCanceled(GuiButton sender)
    {
        GuiButtonPressed = false;
    }

    private void EventButtonsGuiTouchBegan(GuiButton sender)
    {
        GuiButtonPressed = true;
    }

	
	private void OnMailButtonProcessed(String imgName){
		// Closes the dialog that SaveToJpg opened, which lets the buttons respond again.
		if(loadingDialog){
			Debug.Log("Closing loading dialog window");
			UnityEngine.Object.Destroy(loadingDialog.gameObject);
			loadingDialog = null;
		}
		
		// The incoming name is the JPG that SaveToJpg has just written; the mail takes it as a file URL.
		imgName = "file://" + imgName;
		
		if(PluginOSControl.CanSendMail())
		{
			var emailBody = LocalizationManager.GetText("EMAIL_DEFAULT_MESSAGE_BODY");
			
			// French uses a different key for the body text.
			if(LocalizationManager.getLanguageLoaded().ToLower() == "french") {
				emailBody = LocalizationManager.GetText("EMAIL_DEFAULT_MESSAGE_BODY_ANDROID");
			} 

			PluginOSControl.OpenEmailComposeView(imgName,
				LocalizationManager.GetText("EMAIL_DEFAULT_SUBJECT"),
				string.Empty,
				emailBody);
		} else {
			// Without mail support, a bare mailto link is opened, without the attachment.
			Application.OpenURL("mailto:");
		}
		
		this.GuiButtonPressed = false;
	}
	
    private void EventButtonsGuiTouchEnded(GuiButton sender)
    {
        // The sound plays even when the press is then ignored.
        this.audio.PlayOneShot(this.sndButton);

        // While a JPG is being encoded, every button is ignored.
        if (this.loadingDialog != null)
        {
            return;
        }
        if (sender == this.guiButtons[0])
        {
			string photoPath = "customcars/favorites_highres_" + CustomCarUtils.carConfigName + CustomCarManager.selectedCar.carSlotIndex + ".png";
            StartCoroutine(SaveToJpg(photoPath));
            // Returns before clearing GuiButtonPressed; OnMailButtonProcessed clears it once the
            // mail step runs.
            return;
        }
        else if (sender == this.guiButtons[1])
        {
			this.inputActive = false;
			this.goToMyCar();
        }
        else if (sender == this.guiButtons[2]) 
        {
			this.inputActive = false ;
			StartCoroutine(StartRace());
        }
        else if (sender == this.guiButtons[3])
        {
            // Shown and rendered at once so the loading dialog is drawn before the new level
            // replaces this scene.
            this.exitLoadDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
            this.exitLoadDialog.InitAllDynamicAssets();
            this.exitLoadDialog.dialogCamera.Render();

			if(CustomCarManager.showStory)
            {
                // Story mode goes to the scene for the car selected on arrival; customCarIndex 1
                // maps to storyGoToScenes[0].
                Globals.lastSceneName = CustomCarManager.storyGoToScenes[FavoriteCarsManager.lastSelectedCarFromCustomCarMgr.customCarIndex - 1];
                Application.LoadLevel(Globals.lastSceneName);
                Application.LoadLevelAdditive("app_menu");
				Resources.UnloadUnusedAssets();
			}
			else{
				Application.LoadLevel(Globals.lastSceneName);
				// app_menu is layered on top except after Launch or Cover.
				if (Globals.lastSceneName != "Launch" && Globals.lastSceneName != "Cover") {
					Application.LoadLevelAdditive("app_menu");	
				}			
				Resources.UnloadUnusedAssets();
			}
        }

        this.GuiButtonPressed = false;
    }
	
	public IEnumerator StartRace(){
		
		// Hides this screen's buttons while the race menu is open; EventFavoritesMenuCancelTouched
		// shows them again.
		for(var i = 0; i < this.guiButtons.Length; i++) {
			this.guiButtons[i].gameObject.active= false;
		}
		
		this.darkQuad.active = true;
		this.darkQuad.renderer.material.color = new Color(0, 0, 0, 0);
		// Fades the backdrop from alpha 0 to 0.5 over 0.3 s.
		iTween.FadeTo(this.darkQuad, iTween.Hash("alpha", 0.5f, "delay", 0.0f, "time", 0.3f));
				
		FavoritesRaceMenu.InstanceTransform.gameObject.active = true;
		FavoritesRaceMenu.Instance.cancelMenuButton.active = true;
		FavoritesRaceMenu.Instance.menuCamera.gameObject.SetActiveRecursively(true);
		FavoritesRaceMenu.Instance.raceTrackSubwindow.SetActiveRecursively(true);
		FavoritesRaceMenu.Instance.onTouchUpInsideRaceButton();
		FavoritesRaceMenu.Instance.buttonTouched = true;
		yield break;
	}
	
	public void goToMyCar(){
		CustomCarManager.showStory = false;
		// The loading dialog is drawn at once; the scene loads in the callback of
		// TryLoadAssetBundle for MyCar.
		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();
		ResourcesEx.TryLoadAssetBundle("MyCar", delegate { Application.LoadLevel("myCar"); } );
	}

	// Handling swipes
	bool touchBegan = false;

	bool swipeActive = false;
	private IEnumerator ShowPrevFrame() {
		// Paging needs at least two favourites.
		if (Menu3D.myCarsSlotInfo.getNumberOfFavorites() <= 1){
			yield break;
		}else{
			// Blocks new swipes until this one has finished.
			swipeActive = true;	
		}		
		
		CustomCarManager.getPreviousFavorite();
		// Whichever frame is offscreen receives the new photo.
		GameObject newFrame = otherFrameIsVisibile ? currentFrame : otherFrame;
		GameObject oldFrame = otherFrameIsVisibile ? otherFrame : currentFrame;
		
		LoadPhotoForFrame(newFrame, CustomCarManager.selectedCar.carSlotIndex);
		RotateFrame(newFrame);
		
		// Previous comes in from the left while the old frame leaves to the right.
		newFrame.transform.position = leftPosition;
		
		
		iTween.MoveTo(newFrame, centerPosition, .7f);
		iTween.MoveTo(oldFrame, rightPosition, .7f);
		// Waits slightly longer than the 0.7 s tweens so both frames have arrived.
		yield return new WaitForSeconds(.75f);
		
		Renderer oldFrameRenderer = oldFrame.transform.Find("photo").renderer;
		Texture oldTex = oldFrameRenderer.material.mainTexture;
		oldFrameRenderer.material.mainTexture = null;
		// The old photo's texture is detached and destroyed, leaving only the on-screen photo
		// loaded.
		Destroy(oldTex);
		swipeActive = false;
		otherFrameIsVisibile =! otherFrameIsVisibile;	
		Resources.UnloadUnusedAssets();
	}
	
	private IEnumerator ShowNextFrame() {
		if (Menu3D.myCarsSlotInfo.getNumberOfFavorites() <= 1){
			yield break;
		}else{
			swipeActive = true;	
		}	
		
        CustomCarManager.getNextFavorite();
		GameObject newFrame = otherFrameIsVisibile ? currentFrame : otherFrame;
		GameObject oldFrame = otherFrameIsVisibile ? otherFrame : currentFrame;
		
		LoadPhotoForFrame(newFrame, CustomCarManager.selectedCar.carSlotIndex);
		RotateFrame(newFrame);
		
		// Next comes in from the right and pushes the old frame out to the left.
		newFrame.transform.position = rightPosition;
		
		
		iTween.MoveTo(newFrame, centerPosition, .7f);
		iTween.MoveTo(oldFrame, leftPosition, .7f);
		yield return new WaitForSeconds(.75f);
		
		Renderer oldFrameRenderer = oldFrame.transform.Find("photo").renderer;
		Texture oldTex = oldFrameRenderer.material.mainTexture;
		oldFrameRenderer.material.mainTexture = null;
		Destroy(oldTex);
		swipeActive = false;
		otherFrameIsVisibile =! otherFrameIsVisibile;	
		Resources.UnloadUnusedAssets();
	}	

	Texture2D curCarPhoto = null;
	bool backKeyDown = false;
	// Update is called once per frame
	void Update()
    {
        // Escape presses alternate. The first calls OnDeviceBackButtonPressed and sets
        // backKeyDown, the next only clears the flag, and the third acts again.
        if (Input.GetKeyDown(KeyCode.Escape) && !backKeyDown)
        {
            backKeyDown = true;
            this.OnDeviceBackButtonPressed();
            return;
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape) && backKeyDown)
            {
                backKeyDown = false;
            }
        }

        if (!this.inputActive)
        {
            return;
        }

        if (CustomInput.touchCount > 0)
        {
             // Every button sees the first touch; the loop does not stop at the first hit.
             for(int i = 0; i < this.guiButtons.Length; ++i)
             {
                 this.guiButtons[i].CheckTouch(CustomInput.GetTouch(0));
             }

             // A touch that began on a button is not read as a swipe while that button holds it.
             if (this.GuiButtonPressed)
             {
                 return;
             }

             CustomInput.TouchInfo touch = CustomInput.GetTouch(0);

             if (touch.phase == TouchPhase.Began)
             {

                 touchBegan = true;
             }
            if (!swipeActive && touchBegan && touch.phase == TouchPhase.Ended)
            {  
                // The swipe threshold is 15 units of horizontal travel. Example: begin x 200 and
                // end x 150 give 50 > 15, and the finger moved left, so the next favourite is
                // shown.
                if (Mathf.Abs(touch.beginPosition.x - touch.position.x) > 15f && !this.GuiButtonPressed)
                {                    
                    if (touch.beginPosition.x > touch.position.x)
                    {
                        StartCoroutine(ShowNextFrame());
                    }
                    else
                    {
                        StartCoroutine(ShowPrevFrame());
                    }
                }
                // Reset at each Ended phase while no swipe runs, so a short tap does not carry
                // over to the next touch.
                touchBegan = false;
            }
        }//end touchcount>0
    }//end update
	
	IEnumerator SaveToJpg(string pngName){
				
		pngName = Application.persistentDataPath + "/" + pngName;
		
		Debug.Log("Starting jpg encoding of file " + pngName);	
		// Stored in loadingDialog, which blocks every button until OnMailButtonProcessed destroys
		// it.
		this.loadingDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
		Debug.Log("Dialog created");
		
		
		Texture2D thumbTex = null;
		thumbTex = Globals.LoadTextureFromFile(pngName);
		JPGEncoder jpegEncoder = new JPGEncoder(thumbTex, 100);
		string jpgName = Application.persistentDataPath  + "/" + "customcars/favorites_highres_" + CustomCarUtils.carConfigName + CustomCarManager.selectedCar.carSlotIndex+ ".jpg";
		Debug.Log("jpgName =  " + jpgName);
			// isDone is polled every 0.5 s, so the wait ends on the next half-second check after
			// encoding (quality 100) finishes.
			WaitForSeconds threadWait = new WaitForSeconds(0.5f);
		 
			//Encoding the texture. Thread is constantly running for a period of time until the encoding is complete. Do not close the level until this is done.
			//Usually lasts for few seconds(depending on size of the texture)
			while(!jpegEncoder.isDone)
			  yield return threadWait; //wait in this thread until done
		 
			byte[] imgData = jpegEncoder.GetBytes();
			// Written next to the PNG, with the same stem and .jpg.
			System.IO.File.WriteAllBytes(jpgName, imgData);
		// The temporary texture is freed before the mail step.
		UnityEngine.Object.Destroy(thumbTex);
		this.OnMailButtonProcessed(jpgName);
	}

    void OnDeviceBackButtonPressed()
    {
        // Ignored while a level loads or while any modal window is open.
        if (Application.isLoadingLevel || ModalDialogWindow.modalWindowStack.Count > 0)
        {
            return;
        }
        // Button 3 is hidden while the race menu is shown, so Back does nothing then.
        if (!this.guiButtons[3].gameObject.active)
        {
            return;
        }
        // Reuses the button 3 path so Back and the exit button behave the same.
        this.EventButtonsGuiTouchEnded(guiButtons[3]);
		
    }
	
    private ModalDialogWindow loadingDialog;
    private ModalDialogWindow exitLoadDialog;

    void OnDestroy()
    {
        // Only currentFrame's photo is detached here; curCarPhoto, the last loaded texture, is
        // destroyed below.
        if (currentFrame)
        {
            Transform photo = currentFrame.transform.Find("photo");

            if (photo && photo.gameObject && photo.gameObject.renderer && photo.gameObject.renderer.material)
            {
                photo.gameObject.renderer.material.mainTexture = null;
            }
        }

        Destroy(this.curCarPhoto);

        Resources.UnloadUnusedAssets();
    }
}
