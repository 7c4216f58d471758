/*
 * Drives the end-of-race panel, which is a prefab created and shown through the static
 * ShowEndRaceMenu and reached through the static endRaceMenu. Awake wires the GuiManager touch
 * callback and finds the cup and result-icon children. ActivateCup then picks the visible cup, the
 * icon and the localized win or lose text. Restart hands control to CustomRaceMenu and destroys
 * this panel, while exit reloads the last scene. The static activeCup and racePosition outlive the
 * instance, so EndMenuCancelHandler can rebuild the panel as it was.
 */
using UnityEngine;

public class EndRaceMenuController : MonoBehaviour
{
	public enum EnumEndRaceCups{
		BRONZE_CUP = 0,
		SILVER_CUP = 1,
		GOLD_CUP = 2,
		NONE = 3
	};
	
	public enum EnumEndRaceButtons
	{
		BUTTON_RESTART = 0,
		BUTTON_EXIT = 1
	};

	/// <summary>
	/// Set only by ShowEndRaceMenu and cleared by CloseEndRaceMenu; the static helpers read it
	/// without creating an instance.
	/// </summary>
	public static EndRaceMenuController endRaceMenu;
	public static int racePosition;

	[HideInInspector]
	public string[] raceCupsNames = {"gui_end_defeat_cup","gui_end_silver_cup","gui_end_victory_cup"};
	[HideInInspector]
	public string[] endRaceIconsNames = {"gui_end_defeat_mater","gui_end_victory_mater"};

	[HideInInspector]
	public GameObject[] raceCups;
	[HideInInspector]
	public GameObject[] endRaceIcons;
	[HideInInspector]
	public TextMesh racePosText;

	[HideInInspector]
	public GuiManager guiManager;
	[HideInInspector]
	public Transform xForm;
	
	public static EnumEndRaceCups activeCup = EnumEndRaceCups.NONE;
	
	/// <summary>
	/// Runs during Instantiate in ShowEndRaceMenu, so guiManager is already set when that method
	/// assigns its camera.
	/// </summary>
	void Awake()
	{	
		xForm = transform;
		guiManager = xForm.GetComponent<GuiManager>();
		guiManager.EventTouchEnded = OnButtonTouchEnded;

		endRaceIcons = new GameObject[endRaceIconsNames.Length];
		for (int i = 0; i < endRaceIconsNames.Length; i++){
			endRaceIcons[i] = xForm.Find(endRaceIconsNames[i]).gameObject;
		}

		raceCups = new GameObject[raceCupsNames.Length];
		for (int i = 0; i < raceCupsNames.Length; i++){
			raceCups[i] = xForm.Find(raceCupsNames[i]).gameObject;
		}

		racePosText = xForm.Find("gui_racePos").GetComponent<TextMesh>();

		// Overwrites the static activeCup with BRONZE_CUP on every new instance, which is why
		// EndMenuCancelHandler saves the cup first.
		ActivateCup(EnumEndRaceCups.BRONZE_CUP);
	}
	
	public static bool IsInstanceAvailable
	{
		get
		{
			return (endRaceMenu != null);
		}
	}
	
	/// <summary>
	/// Shows only the cup whose index equals the enum value. Only GOLD_CUP gets the win icon and
	/// win text; BRONZE_CUP, SILVER_CUP and NONE all get the lose variant.
	/// </summary>
	public void ActivateCup(EnumEndRaceCups activeCup){
		EndRaceMenuController.activeCup = activeCup;

		int emptyCupsCount = 0;
		for (int i = 0; i < raceCups.Length; i++){
			if (i == (int)activeCup)
				raceCups[i].active = true;
			else{
				raceCups[i].active = false;
				emptyCupsCount++;
			}
		}
		// This is true only when no index matched, as with NONE (3) against three cups; the
		// position text is then shifted to fill the empty cup slot.
		if ( emptyCupsCount == raceCups.Length ){
			Vector3 newPos = racePosText.transform.localPosition;
			newPos.x = -52.9f;
			racePosText.transform.localPosition = newPos;
		}

		if (activeCup < EnumEndRaceCups.GOLD_CUP || activeCup == EnumEndRaceCups.NONE ){
			endRaceIcons[0].active = true;
			endRaceIcons[1].active = false;
			LocalizableText text = xForm.Find("text_endrace").GetComponent<LocalizableText>();
			text.keyText = "INGAME_ENDRACE_LOOSE";
			text.updateText();
		}else{
			endRaceIcons[0].active = false;
			endRaceIcons[1].active = true;
			LocalizableText text = xForm.Find("text_endrace").GetComponent<LocalizableText>();
			text.keyText = "INGAME_ENDRACE_WIN";
			text.updateText();
		}
	}

	public static void PressExitButton()
	{
		if (endRaceMenu && endRaceMenu.guiManager)
		{
			endRaceMenu.OnButtonTouchEnded(endRaceMenu.guiManager.guiButtons[(int)EnumEndRaceButtons.BUTTON_EXIT]); 
		}
	}	
	
	/// <summary>
	/// Called when the race menu opened from restart is cancelled. The panel may have been
	/// destroyed by CloseEndRaceMenu, so it is recreated, and the cup is reapplied from the value
	/// saved before Awake resets it.
	/// </summary>
	public static void EndMenuCancelHandler()
	{
		EnumEndRaceCups savedCup = EndRaceMenuController.activeCup;
		ShowEndRaceMenu(false);
		endRaceMenu.ActivateCup (savedCup);
		endRaceMenu.racePosText.text = racePosition + "7";
	}
	
	private void CustomRaceMenu_OnRaceRestarted(){
		GameManager.raceFinished = false;
	}

	private void OnButtonTouchEnded(GuiButton sender)
	{
		// Restart opens CustomRaceMenu straight at its race-track step with the car and difficulty
		// parts hidden, and registers callbacks so that cancelling brings this panel back.
		if (sender == guiManager.guiButtons[(int)EnumEndRaceButtons.BUTTON_RESTART]){
			CustomRaceMenu.Instance.eventOnMenuCancelTouched = EndMenuCancelHandler;
			CustomRaceMenu.Instance.eventOnRaceRestarted = CustomRaceMenu_OnRaceRestarted;
			GameManager.Instance.audioSrc.PlayOneShot(GameManager.Instance.sndButton);
			CustomRaceMenu.inMyCar = false;
			CustomRaceMenu.InstanceTransform.gameObject.SetActiveRecursively(true);
			CustomRaceMenu.InstanceTransform.FindChild("RaceCar").gameObject.SetActiveRecursively(false);
			CustomRaceMenu.InstanceTransform.FindChild("RaceDifficulty").gameObject.SetActiveRecursively(false);
			CustomRaceMenu.InstanceTransform.FindChild("Menu Camera").GetComponent<CustomRaceMenu>().onTouchUpInsideRaceButton();
			CloseEndRaceMenu();
		}else if (sender == guiManager.guiButtons[(int)EnumEndRaceButtons.BUTTON_EXIT]){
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
			// Any scene other than Launch or Cover also needs app_menu loaded additively on top.
			if (Globals.lastSceneName != "Launch" && Globals.lastSceneName != "Cover"){
				Application.LoadLevelAdditive("app_menu");
			}
			// Restored here because leaving the race must not keep a paused or slowed time scale.
			Time.timeScale = 1.0f;
		}
	}

	/// <summary>
	/// Named as the iTween oncomplete callback, so button hit bounds are recomputed only after the
	/// panel has reached its final position.
	/// </summary>
	public void FinishedEnterTransition()
	{
		guiManager.UpdateButtonBounds();
	}
	
	/// <summary>
	/// When onlyPreallocate is true, the first call only builds the panel and leaves it inactive,
	/// with iTween ready for it. A later call with false reactivates it, resets its buttons and
	/// slides it in from x 500. The slide lasts 0.5 × timeScale, for example 0.25 s at timeScale
	/// 0.5.
	/// </summary>
	public static void ShowEndRaceMenu(bool  onlyPreallocate )
	{
		// instantiate and put on top
		if (endRaceMenu == null){
			GameObject menuGO = Instantiate(Resources.Load("Race/Prefabs/Gui/GuiEndRaceMenu")) as GameObject;
			endRaceMenu = menuGO.GetComponent<EndRaceMenuController>();
			endRaceMenu.guiManager.guiCamera = GameManager.Instance.guiCamera;
			
			if (onlyPreallocate == true){
				// disable
				menuGO.SetActiveRecursively(false);
				
				// fully initialize iTween systems
				iTween.Init(menuGO);
			}
		}else{
			if (!endRaceMenu.gameObject.active){
				endRaceMenu.gameObject.SetActiveRecursively(true);
				endRaceMenu.guiManager.ResetButtonStates();
			}
		}
		
		if (onlyPreallocate == false){
			// tween it
			iTween.MoveFrom(endRaceMenu.gameObject, iTween.Hash("x", 500f, "time", 0.5f * Time.timeScale	, "oncomplete", "FinishedEnterTransition", "oncompletetarget", endRaceMenu.gameObject) );
		}	
	}
	
	/// <summary>
	/// After this, the next ShowEndRaceMenu instantiates a fresh prefab.
	/// </summary>
	public static void CloseEndRaceMenu()
	{
		if (endRaceMenu != null){
			Destroy(endRaceMenu.gameObject);
			endRaceMenu = null;
		}
	}
}
