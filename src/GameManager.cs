/*
 * Runs a single race scene from a singleton MonoBehaviour. It sets up quality settings, the touch
 * GUI and the meters, then drives the race loop: touches go to the GUI buttons, meter shaders are
 * eased each frame, and coroutines check nitro fill, sort cars into race order and blink warnings.
 * Pausing is shared by PauseRace, the device back key and the app losing focus, and each reads and
 * writes racePaused. When the race finishes, a finish banner slides across, a blinking tap prompt
 * waits for a touch, and then the end-race menu shows the cup for the player's place.
 */
using System;
using UnityEngine;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{

	public static GameManager Instance 
	{
		get
		{
            // Lazily finds the scene object named "GameManager", or creates it. If that object has
            // no GameManager component, one is added.
            if (instance == null)
            {
                GameObject go = GameObject.Find("GameManager");
                if (go == null)
                    go = new GameObject("GameManager");

                GameManager gm = go.GetComponent<GameManager>();
                if (gm == null)
                    instance = go.AddComponent<GameManager>();
                else
                    instance = gm;
            }
			return instance;
		}
	}

	private void Awake()
	{
		// raceFinished is static, so its value would carry over from a previous race unless it is
		// reset here.
		raceFinished = false;

		audioSrc = gameObject.AddComponent<AudioSource>();

		SetupResourceSize(true);

		if (!LocalizationManager.hasLanguageLoaded())
		{
			LocalizationManager.LoadLanguage(SystemLanguage.English);
		}
		carsRacePositions.Clear();
		renderTextureOutput.active = false;

        //-- Load button sound
        sndButton = ResourcesEx.Load("Menu/button") as AudioClip;

		// -- main menu music game object
		GameObject backgroundMusic = GameObject.Find("BackgroundMusic");
		if (backgroundMusic) {
			AudioSource music = backgroundMusic.audio;
			if (Menu3D.musicOn) {
				music.Stop();
				music.Play();
			}
		}

		CustomRaceMenu raceMenu = CustomRaceMenu.Instance;

		// tutorialDisplayed is static, so the tutorial prefab is created only once per application
		// run, not once per race.
		if (!GameManager.tutorialDisplayed)
		{
            string tutPath = Globals.ScreenWidth >= 1024 ? "Race/Prefabs/Gui/GuiTutorialIpad" : "Race/Prefabs/Gui/GuiTutorial";
            tutorialGO = Instantiate(Resources.Load(tutPath)) as GameObject;
            GameManager.tutorialDisplayed = true;
		}

	}

	public static void SetupResourceSize(bool overrideAASettingToOn)
	{
		// Screens narrower than 800 pixels use the "SD" resource type. Wider ones use "HD", and
		// the Simple quality level is then forced only outside the editor.
		if (Globals.ScreenWidth < 800f)
		{
			Globals.resType = "SD";
			QualitySettings.currentLevel = QualityLevel.Simple;
		}
		else
		{
			Globals.resType = "HD";
			if (!Application.isEditor)
				QualitySettings.currentLevel = QualityLevel.Simple;
		}
		Globals.screenAspectRatio = (float)Globals.ScreenWidth/(float)Globals.ScreenHeight;
	}

	private IEnumerator Start()
	{   
        // SetupInGameGui must run before the _Cutoff reads below, because it is what assigns
        // speedMeterMat and nitroMeterMat.
        GenericCarController.SetupRoadTypeFlags();

        SetupInGameGui();

		//-- Adjust meter values from GUI
		speedMeterValue = speedMeterMat.GetFloat("_Cutoff");
		nitroMeterValue = nitroMeterMat.GetFloat("_Cutoff");

		EndRaceMenuController.ShowEndRaceMenu(true);

		// -- Switch to simple water material.
		if (DeviceInfo.isGPUOfGlobalType("nvidia")
		    || DeviceInfo.isGPUOfGlobalType("mali")
		    )
		{
			if (Application.loadedLevelName == "race_ita")
			{
				Material waterMat = ResourcesEx.Load("Race/Materials/track_ita-water_android_tegra") as Material;
				GameObject waterMesh = GameObject.Find("track_ita/sea_surface_01");
				if (waterMesh)
				{
					// Reading renderer.material gives an instance of the material, so the old
					// instance is destroyed after the swap.
					Material oldMat = waterMesh.renderer.material;
					waterMesh.renderer.material = waterMat;
					Destroy(oldMat);
				}
			}
		}

		// The cars' rigidbodies are woken only after the first frame has ended.
		yield return new WaitForEndOfFrame();

		for (int i=0; i<carsRacePositions.Count; ++i)
		{
			carsRacePositions[i].rBody.WakeUp();
		}

        // -- Load race lights
		Transform startLights = (Instantiate(Resources.Load("Race/Prefabs/Gui/StartLights")) as GameObject).transform;
		// The prefab's local pose is saved first so that, after reparenting under the main camera,
		// the lights sit at that same offset from the camera.
		Vector3 initPos = startLights.localPosition;
		Quaternion initRot = startLights.localRotation;

		startLights.parent = Camera.main.transform;
		startLights.localPosition = initPos;
		startLights.localRotation = initRot;
		startLights.localScale = Vector3.one;

		// -- Track nitro bar state
		StartCoroutine(CheckNitroFillState());

		Shader.WarmupAllShaders();

	}

	public void SetupInGameGui()
	{
		//-- Reposition the GUI elements so they line up within the viewport for the current aspect ratio.

		foreach (Transform child in guiParent)
		{
			Vector3 pos = child.position;
			// Pulls each element toward the GUI camera's x by (1 - screen ratio / base ratio). For
			// example, a 4:3 screen against a 3:2 base gives a factor of 0.111, so an element 9
			// units right of the camera moves 1 unit inward.
			pos.x = pos.x - (pos.x - guiCamera.transform.position.x)*(1f-Globals.screenAspectRatio/Globals.baseAspectRatio);
			child.position = pos;
		}

		btnNitro.EventTouchBegan = OnGuiButtonTouchBegan;
		btnPause.EventTouchEnded = OnGuiButtonTouchEnded;

		//-- Perform a few updates to the buttons in this level, followed by some cleanup/organization
		gameGuiButtons = new GuiButton[2];

		gameGuiButtons[0] = btnPause;
		gameGuiButtons[1] = btnNitro;

		nitroAnim = btnNitro.transform.parent.animation;

		// -- Setup touch bounds
		for (int i = 0; i < gameGuiButtons.Length; i++)
		{
 			// Touch bounds are computed after the repositioning above, so they match the moved
 			// buttons.
 			gameGuiButtons[i].UpdateBounds();   		
		}

		if (racePaused)
		{
			EnableGameGuiButtons(false);
		}

		// Uses renderer.material, so each meter gets its own instance and its _Cutoff can be set
		// independently. Both meters then take their texture from the nitro icon's shared
		// material.
		speedMeterMat = gameGuiButtons[0].xForm.root.Find("gui_speed/gui_speed_bar").renderer.material;
		nitroMeterMat = gameGuiButtons[0].xForm.root.Find("gui_nitro/gui_nitro_bar").renderer.material;

		speedMeterMat.mainTexture = guiParent.Find("gui_nitro/gui_nitro").renderer.sharedMaterial.mainTexture;
		nitroMeterMat.mainTexture = speedMeterMat.mainTexture;

		textRacePos = gameGuiButtons[0].xForm.root.Find("gui_racePos").GetComponent<TextMesh>();
	}


	public void EnableGameGuiButtons(bool active)
	{
		if (gameGuiButtons == null)
			return;

		for (var i = 0; i < gameGuiButtons.Length; i++)
		{
			gameGuiButtons[i].isEnabled = active;
		}
	}

	public IEnumerator CheckNitroFillState()
	{ 
		WaitForSeconds waitTime = new WaitForSeconds(0.5f);
        float lastNitroAnimTime = 0f;

        while(true)
        {
	       yield return waitTime;
		   // Checked every 0.5 s. While the nitro is full, the sound and warning animation replay
		   // at most once every nitroAnimDelay (6 s) seconds. Because lastNitroAnimTime starts at
		   // 0, the first warning waits until Time.time reaches 6.
		   if (playerCar.NitroPercentageFill >= 1 && Time.time - lastNitroAnimTime >= nitroAnimDelay)
		   {
			  playerCar.PlayNitroReloadedSnd();
			  nitroAnim.Play("gui_nitro_warn");
              lastNitroAnimTime = Time.time;
		   }
		}
	}

	public void SetCarsActive(bool active)
	{
		for (int i=0; i<carsRacePositions.Count; ++i)
		{
			carsRacePositions[i].carEnabled = active;
		} 
	}

	public void PauseCarsEngineSounds(bool pause)
	{
		for (int i=0; i<carsRacePositions.Count; ++i)
		{
			if (pause)
			{
				// && binds tighter than ||, so a car qualifies either when its engine emitter
				// exists and is enabled, or when it is the player car.
				if (carsRacePositions[i].engineSndEmitter != null && carsRacePositions[i].engineSndEmitter.engineEnabled
				    || carsRacePositions[i] == playerCar)
					carsRacePositions[i].audioSrc.Pause();
			}
			else
			{
				if (carsRacePositions[i].engineSndEmitter != null && carsRacePositions[i].engineSndEmitter.engineEnabled
				    || carsRacePositions[i] == playerCar)
					carsRacePositions[i].audioSrc.Play();
			}
		} 
	}

	private IEnumerator UpdateCarsRacePositions() 
	{
		SortCarsOnWaypointIdx waypointIdxSorter = SortCarsOnWaypointIdx.Instance;
		WaitForSeconds waitTime = new WaitForSeconds(delayUpdatePositions);

		while (true)
		{
			// After sorting, index 0 holds the leader, so the player's place is its index plus
			// one.
			carsRacePositions.Sort(waypointIdxSorter);
			textRacePos.text = GetPlayerRacePosition().ToString() + "7";
			yield return waitTime;
		}
	}

	public int GetPlayerRacePosition()
	{
		for (int i=0; i<carsRacePositions.Count; ++i)
		{
			if (carsRacePositions[i].isPlayerCar)
				return i+1;
		}
		// Returns -1 when no car in the list is flagged isPlayerCar.
		return -1;
	}

	private void OnGuiButtonTouchBegan(GuiButton sender)
	{
		if (sender == btnNitro)
		{
			// Nitro can only be fired when the player car's fill has reached 1 (full).
			if (playerCar.NitroPercentageFill >= 1)
			{
				playerCar.StartCoroutine(playerCar.ApplyNitro());
			}
		}
	}

	private void OnGuiButtonTouchEnded(GuiButton sender)
	{
		if (sender == btnPause)
		{
			PauseRace();
		}
	}

	public void PauseRace()
	{
		// Repeated calls do nothing while the race is already paused. Time.timeScale is set to a
		// tiny value rather than zero.
		if (!racePaused)
		{
			if (sndButton)
				audioSrc.PlayOneShot(sndButton);

			if (wrongWayMsg)
				wrongWayMsg.SetActiveRecursively(false);

			racePaused = true;
			EnableGameGuiButtons(false);
			Time.timeScale = 0.00001f;

			PauseMenuController.ShowPauseMenu();
		}
	}

	public void OnPlayerCarWrongWay(bool isWrongWay)
	{
		// OnRaceFinished clears isPlayerCar, so once the race is over wrong-way reports are
		// ignored.
		if (!playerCar.isPlayerCar)
			return;

		if (isWrongWay == true)
		{
			if (wrongWayMsg == null)
			{
				wrongWayMsg = Instantiate(Resources.Load("Race/Prefabs/Gui/WrongWayMsg")) as GameObject;
			}
            if (!racePaused) wrongWayMsg.SetActiveRecursively(true);
			// Started by name so that StopCoroutine("BlinkWrongWay") can stop it. Each call with
			// true starts another blink, and stopping by name stops all of them.
			StartCoroutine("BlinkWrongWay", wrongWayMsg.GetComponentInChildren<TextMesh>().gameObject);
            playerGoingWrongWay = true;
		}
		else
		{
			playerGoingWrongWay = false;
			StopCoroutine("BlinkWrongWay");
			wrongWayMsg.SetActiveRecursively(false);
		}
	}

	public void OnRaceFinished(StartDetector sender)
	{
		raceFinished = true;
		StopCoroutine("BlinkWrongWay");

		if (wrongWayMsg)
			wrongWayMsg.SetActiveRecursively(false);

		StopCoroutine("UpdateCarsRacePositions");

		// Clearing isPlayerCar stops wrong-way handling, and GetPlayerRacePosition no longer finds
		// the player.
		playerCar.GetCurrentPathWaypoint();
		playerCar.isPlayerCar = false;

		finishMessage = (GameObject)Instantiate(Resources.Load("Race/Prefabs/Gui/FinishMessage"));
		Vector3 finishMsgPos = finishMessage.transform.position;
		finishMsgPos.x = -300;
		finishMessage.transform.position = finishMsgPos;

        // The banner slides from x = -300 to 61.6 over 1 s. The second tween waits 3 s, moves it
        // to x = 600, and then calls completeFinishAnim on this object with sender.
        iTween.MoveTo(finishMessage, iTween.Hash("x", 61.6f, "time", 1f));
        iTween.MoveTo(finishMessage, iTween.Hash("x", 600f, "delay", 3f, "time", 1f, "oncomplete", "completeFinishAnim", "oncompletetarget", gameObject, "oncompleteparams", sender));

        CameraFollow camFollow = Camera.main.GetComponent<CameraFollow>();
		Transform target = camFollow.targetPosition.transform;
		Vector3 localTgtPosition = target.localPosition;
        // Moves the camera target 21 units forward and 4 down, snaps the camera onto it, and pulls
        // the look target back 3.5 units.
        localTgtPosition.z += 21;
        localTgtPosition.y -= 4;
        target.localPosition = localTgtPosition;

		camFollow.transform.position = camFollow.targetPosition.transform.position;

		Transform targetLook = camFollow.targetLook.transform;
		localTgtPosition = targetLook.localPosition;
		localTgtPosition.z -= 3.5f;
		targetLook.localPosition = localTgtPosition;

		EnableGameGuiButtons(false);
		gameGuiButtons[0].xForm.root.gameObject.SetActiveRecursively(false);

	}


    void completeFinishAnim(StartDetector sender)
    {
		// Setting raceFinishedDisplayed makes Update turn the next touch into jumpToEndRaceMenu,
		// which ends the loop in showTapToContinue.
		raceFinishedDisplayed = true;
		jumpToEndRaceMenu = false;

		Destroy(finishMessage);
		StartCoroutine(showTapToContinue(sender));
    }


	public IEnumerator BlinkWrongWay(GameObject wrongWayObj) 
	{
		WaitForSeconds waitTime = new WaitForSeconds(0.3f);
		while(true)
		{
			yield return waitTime;
			// While the race is paused, the text is kept hidden rather than toggled.
			if (racePaused)
				wrongWayObj.active = false;
			else
				wrongWayObj.active = !wrongWayObj.active;
		}
		
	}

	IEnumerator showTapToContinue(StartDetector sender)
	{
		GameObject tapMessage = (GameObject)Instantiate(Resources.Load("Race/Prefabs/Gui/TapToContinue"));

		while (!jumpToEndRaceMenu)
		{
			yield return new WaitForSeconds(0.3f);
			tapMessage.active = !tapMessage.active;
		}

		Destroy(tapMessage);

		showEndRaceMenu(sender);
	}

	void showEndRaceMenu(StartDetector sender)
	{
		EndRaceMenuController.ShowEndRaceMenu(false);
		
		int racePos = 0;
		
		// Searches finishCars for the player car. If the player car is missing, racePos ends at
		// finishCars.Count, so it becomes Count + 1 after the increment below.
		for (racePos=0; racePos < sender.finishCars.Count; racePos++)
		{
			if (sender.finishCars[racePos] == playerCar)
				break;
			else
				continue;
		}
		
		racePos++;
		
		// Places 1, 2 and 3 map to gold, silver and bronze. Any other place shows no cup.
		switch (racePos)
		{
		case 1:
			EndRaceMenuController.endRaceMenu.ActivateCup(EndRaceMenuController.EnumEndRaceCups.GOLD_CUP);
			break;
		case 2:
			EndRaceMenuController.endRaceMenu.ActivateCup(EndRaceMenuController.EnumEndRaceCups.SILVER_CUP);
			break;
		case 3:
			EndRaceMenuController.endRaceMenu.ActivateCup(EndRaceMenuController.EnumEndRaceCups.BRONZE_CUP);
			break;
		default:
			EndRaceMenuController.endRaceMenu.ActivateCup(EndRaceMenuController.EnumEndRaceCups.NONE);
			break;
		}
		
		EndRaceMenuController.racePosition = racePos;
		EndRaceMenuController.endRaceMenu.racePosText.text = racePos.ToString() + "7";
	}

	void Update()
	{
		// backKeyDown flips on each Escape press, so only alternate presses are handled. Press one
		// acts, press two just clears the flag, and press three acts again.
		if (Input.GetKeyDown(KeyCode.Escape) && !backKeyDown)
		{
			backKeyDown = true;
			OnDeviceBackButtonPressed();
			return;
		}
		else
		if (Input.GetKeyDown(KeyCode.Escape) && backKeyDown)
		{
			backKeyDown = false;
		}

		// Only the first touch is passed to the GUI buttons. After the finish banner has gone, any
		// touch moves on to the end-race menu.
		if (CustomInput.touchCount > 0)
		{
			if (raceFinishedDisplayed)
			{
				jumpToEndRaceMenu = true;
			}
			else
			{
				touch = CustomInput.GetTouch(0);
				for (int i = 0; i < gameGuiButtons.Length; i++)
				{
					gameGuiButtons[i].CheckTouch(touch);
				}
			}
		}
		// -- Effects on the UI meters.  Remember, this isn't related to performance, only visual.
		speedMeterValue = Mathf.Clamp(Mathf.Lerp(speedMeterValue, 0.75f - (0.5f * playerCar.SpeedPercentage), 4f * Time.deltaTime), 0.25f, 0.75f);
		// The meter targets fall as the values rise. At speed 0 the speed cutoff target is 0.75
		// and at full speed 0.25. Nitro goes from 0.72 when empty to 0.10 when full. Lerp eases
		// toward the target at 4 or 2 times deltaTime, and Clamp keeps it in range.
		nitroMeterValue = Mathf.Clamp(Mathf.Lerp(nitroMeterValue, 0.72f - (0.62f * playerCar.NitroPercentageFill), 2f * Time.deltaTime), 0.1f, 0.72f);

		speedMeterMat.SetFloat("_Cutoff", speedMeterValue);
		nitroMeterMat.SetFloat("_Cutoff", nitroMeterValue);
	}

	private void OnDeviceBackButtonPressed()
	{
		// While a level loads, a modal dialog is open, the pause button is hidden, or a custom
		// race submenu is open, the key is ignored unless the end-race menu is showing.
		if (Application.isLoadingLevel
		    || ModalDialogWindow.modalWindowStack.Count > 0
		    || !btnPause.gameObject.active
		    || (CustomRaceMenu.IsInstanceAvailable && CustomRaceMenu.InstanceTransform.gameObject.active
		    && CustomRaceMenu.Instance.activeSubmenu != CustomRaceMenu.Submenu.None))
		{
			if (!EndRaceMenuController.IsInstanceAvailable || !EndRaceMenuController.endRaceMenu.gameObject.active)
				return;
		}
		
		if (EndRaceMenuController.IsInstanceAvailable && EndRaceMenuController.endRaceMenu.gameObject.active)
		{
			EndRaceMenuController.PressExitButton();
			return;
		}
		else
		{
			if (!racePaused)
			{
				OnGuiButtonTouchEnded(btnPause);
			}
			else // -- RaceMenuController opened
			{
				// Resumes by clearing racePaused and closing the pause menu. Time.timeScale is not
				// changed here.
				audioSrc.PlayOneShot(sndButton);

				racePaused = false; 
				PauseMenuController.ClosePauseMenu();
			}
		}
	}
	
	private void OnDestroy()
	{
		if (offscreenRT)
		{
			offscreenRT.Release();
			offscreenRT = null;
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause && !raceFinished)
		{
			// If time is still slowed but racePaused is already false, the leftover pause menu and
			// background are destroyed immediately before PauseRace shows them again.
			if (!racePaused && Time.timeScale < 0.01f)
			{
				DestroyImmediate(PauseMenuController.pauseMenu.gameObject, false);
				DestroyImmediate(PauseMenuController.guiBg.gameObject, false);
				PauseMenuController.guiBg = null;
				PauseMenuController.pauseMenu = null;
			}
			PauseRace();
		}
		else if (racePaused)
		{
			// When the app comes back while the race is paused, engine sounds are paused again.
			Instance.PauseCarsEngineSounds(true);
		}
	}

	public GuiButton btnPause;
	public GuiButton btnNitro;

	//--sounds
	[NonSerialized]
	public AudioClip sndButton;

	//-- public objects
	public PlayerCarController playerCar;
	
	public Camera guiCamera;

	[NonSerialized]
	public AudioSource audioSrc;

	private Material speedMeterMat;
	private Material nitroMeterMat;
	private float speedMeterValue;
	private float nitroMeterValue;
	private TextMesh textRacePos;

	public Transform guiParent;
	
	/// <summary>
	/// Holds every car in the race. It is sorted in place into race order, and its index order
	/// gives each car's place.
	/// </summary>
	public List<AICarController> carsRacePositions = new List<AICarController>(10);
	public float delayUpdatePositions = 0.15f;
    private GuiButton[] gameGuiButtons;
    private CustomInput.TouchInfo touch;
	
	private Animation nitroAnim;
	/// <summary>
	/// Minimum number of seconds between two nitro-full warnings.
	/// </summary>
	private float nitroAnimDelay = 6f;
	
	/// <summary>
	/// Shared pause flag, set by PauseRace and cleared by the back-key handler. It is also read by
	/// the GUI, the blink coroutine and OnApplicationPause.
	/// </summary>
	public bool racePaused;
	public static bool tutorialDisplayed = false;
	
	private static GameManager instance = null;
	
	private GameObject finishMessage;
	[NonSerialized]
	public bool raceFinishedDisplayed = false;
	private bool jumpToEndRaceMenu = false;
	
	[NonSerialized]
	public static bool raceFinished = false;
	
	[NonSerialized]
	public GameObject wrongWayMsg;
	
	[NonSerialized]
	public bool playerGoingWrongWay = false;

	[NonSerialized]
	public GameObject tutorialGO;
	
	public GameObject renderTextureOutput;
	private RenderTexture offscreenRT;

	private bool backKeyDown;
	
	public class SortCarsOnWaypointIdx : IComparer<AICarController> 
	{
		int IComparer<AICarController>.Compare(AICarController x, AICarController y) 
		{
			// Orders cars by descending waypointPassCount, then ascending
			// relativeWaypointDistance. For example, a car with 12 passes sorts before one with
			// 10. When both have 12, the one with 3.0 sorts before the one with 5.0.
			if (x.waypointPassCount < y.waypointPassCount)
				return 1;

			if (x.waypointPassCount > y.waypointPassCount)
				return -1;
			
			if (x.relativeWaypointDistance < y.relativeWaypointDistance)
				return -1;
			
			if (x.relativeWaypointDistance > y.relativeWaypointDistance)
					return 1;
			
			return 0;
		}
		
		public static SortCarsOnWaypointIdx Instance
		{
			get
			{
				// Each read creates a new comparer instance.
				return new SortCarsOnWaypointIdx();
			}
		}
	}
}
