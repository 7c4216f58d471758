/*
 * Runs the in-race pause panel, created on demand by the static ShowPauseMenu and held in the
 * static pauseMenu. Its background, guiBg, is detached from the panel so it can fade separately.
 * Resume tweens the panel out, and FinishedExitTransition then destroys both objects and restores
 * game buttons, time scale, the wrong-way message and engine sounds. Restart swaps to
 * CustomRaceMenu and destroys the panel at once. Exit reloads the last scene.
 */
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{
	public static Transform guiBg;

	public enum EnumPauseButtons
	{
		BUTTON_EXIT = 0,
		BUTTON_RESTART = 1,
		BUTTON_RESUME = 2
	};

	[HideInInspector]
	public GuiManager guiManager;
	[HideInInspector]
	public Transform xForm;
	
	/// <summary>
	/// Records the resting position on the first show, so every later slide-in starts from the same
	/// place.
	/// </summary>
	[System.NonSerialized]
	private Vector3 pauseWindowPos;
	public static PauseMenuController pauseMenu = null;

	void Awake()
	{	
		xForm = transform;
		guiManager = xForm.GetComponent<GuiManager>();
		guiManager.EventTouchEnded = OnButtonTouchEnded;

		// All buttons track their own bounds, because the panel moves during tweens.
		for (int i = 0; i < guiManager.guiButtons.Length; i++){
			guiManager.guiButtons[i].AutoUpdateBounds = true;
		}
	}

	/// <summary>
	/// Registered as the CustomRaceMenu cancel callback on restart; because the panel was
	/// destroyed, this builds a new one.
	/// </summary>
	public static void PauseMenuCancelHandler()
	{
		ShowPauseMenu();
	}

	public static void PressExitButton()
	{
		if (pauseMenu && pauseMenu.guiManager)
		{
			pauseMenu.OnButtonTouchEnded(pauseMenu.guiManager.guiButtons[(int)EnumPauseButtons.BUTTON_EXIT]); 
		}
	}	
	
	public void OnButtonTouchEnded(GuiButton sender)
	{
		if (sender == guiManager.guiButtons[(int)EnumPauseButtons.BUTTON_EXIT]){
			GameManager.Instance.audioSrc.PlayOneShot(GameManager.Instance.sndButton);

			// destroy background music
			if (Globals.lastSceneName == "Launch"){
				GameObject playerMusicGO = GameObject.Find("BackgroundMusic");
				if (playerMusicGO){
					Destroy(playerMusicGO);
				}
			}

			ModalDialogWindow.CreateLoadDialog( LocalizationManager.GetText( "DIALOG_LOADING" )).dialogCamera.Render();			
			Application.LoadLevel(Globals.lastSceneName);

			// Make sure main menus are properly loaded when exiting into "Main Menus" part of the app
			if (Globals.lastSceneName != "Launch" && Globals.lastSceneName != "Cover"){
				Application.LoadLevelAdditive("app_menu");
			}
			Time.timeScale	= 1f;

		}else if (sender == guiManager.guiButtons[(int)EnumPauseButtons.BUTTON_RESTART]){
			CustomRaceMenu.Instance.eventOnMenuCancelTouched = PauseMenuCancelHandler;
			GameManager.Instance.audioSrc.PlayOneShot(GameManager.Instance.sndButton);
			CustomRaceMenu.inMyCar = false;
			CustomRaceMenu.InstanceTransform.gameObject.SetActiveRecursively(true);
			CustomRaceMenu.InstanceTransform.FindChild("RaceCar").gameObject.SetActiveRecursively(false);
			CustomRaceMenu.InstanceTransform.FindChild("RaceDifficulty").gameObject.SetActiveRecursively(false);
			CustomRaceMenu.InstanceTransform.FindChild("Menu Camera").GetComponent<CustomRaceMenu>().onTouchUpInsideRaceButton();
			// Disables input and destroys the panel and background at once, without the exit
			// tween, and clears the statics so a later show instantiates anew.
			pauseMenu.guiManager.enabled = false;
			Destroy(this.gameObject);
			Destroy(guiBg.gameObject);
			pauseMenu = null;
			guiBg = null;
		}else if (sender == guiManager.guiButtons[(int)EnumPauseButtons.BUTTON_RESUME]){
			GameManager.Instance.audioSrc.PlayOneShot(GameManager.Instance.sndButton);
			// The panel stays interactive until ClosePauseMenu disables it and its slide finishes.
			GameManager.Instance.racePaused = false;
			ClosePauseMenu();
		}
	}

	/// <summary>
	/// Named as the oncomplete callback of the slide-out in ClosePauseMenu.
	/// </summary>
	public void FinishedExitTransition()
	{
		Destroy(gameObject);
		Destroy(guiBg.gameObject);
		pauseMenu = null;
		guiBg = null;

		GameManager.Instance.EnableGameGuiButtons(true);
		Time.timeScale = 1.0f;
		
		if ( GameManager.Instance.playerGoingWrongWay && GameManager.Instance.wrongWayMsg ){
			GameManager.Instance.wrongWayMsg.SetActiveRecursively(true);
		}
		
		GameManager.Instance.PauseCarsEngineSounds(false);
	}
	
	public static void ShowPauseMenu()
	{	
		// instantiate and put on top
		if (pauseMenu == null){
			GameObject menuGO = Instantiate(Resources.Load("Race/Prefabs/Gui/GuiPauseMenu")) as GameObject;
			pauseMenu = menuGO.GetComponent<PauseMenuController>();
			pauseMenu.guiManager.guiCamera = GameManager.Instance.guiCamera;
			guiBg = pauseMenu.xForm.Find("gui_bg");
			// Unparented so it does not follow the panel's slide; it must therefore be destroyed
			// on its own.
			guiBg.parent = null;
		}
		
		// Fix the possible bug when GUI is closed in wrong place
		if (pauseMenu.pauseWindowPos == Vector3.zero) {
			pauseMenu.pauseWindowPos = pauseMenu.transform.position;
		}
		
		pauseMenu.guiManager.enabled = true;
		// Resets the panel to its resting spot before MoveFrom, so a panel left at x 500 by an
		// earlier close slides in correctly.
		pauseMenu.transform.position = pauseMenu.pauseWindowPos;
		iTween.MoveFrom(pauseMenu.gameObject, iTween.Hash("x", 500f, "time", 0.5f * Time.timeScale));
		// Fades the background in from transparent black over the same duration as the slide.
		iTween.ColorFrom(guiBg.gameObject, new Color(0, 0, 0, 0), 0.5f * Time.timeScale);
		
		GameManager.Instance.PauseCarsEngineSounds(true);
	}

	public static void ClosePauseMenu()
	{
		if (pauseMenu != null){
			pauseMenu.guiManager.enabled = false;
			// Slides the panel out to x 500 and fades the background out; cleanup happens in
			// FinishedExitTransition.
			iTween.MoveTo(pauseMenu.gameObject, iTween.Hash("x", 500f, "time", 0.5f * Time.timeScale, "oncomplete", "FinishedExitTransition", "oncompletetarget", pauseMenu.gameObject));
			iTween.ColorTo(guiBg.gameObject, new Color(0, 0, 0, 0), 0.5f * Time.timeScale);
		}
	}
}
