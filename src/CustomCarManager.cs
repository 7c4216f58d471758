/*
 * Runs the car customization screen. Awake prepares the shared race menu, sounds and button
 * handlers. Start builds the selected car from its saved config, places it on the turntable and
 * fills the horizontal parts list. Picking a list item swaps a part on the car through
 * CustomCarUtils and keeps at most one checked item per part type in selectedItems, while Update
 * drives the intro spin, the timed part-facing turns and finger-swipe rotation. The exit, race and
 * favorites buttons lead into coroutines that save the config and render PNG thumbnails through
 * off-screen cameras, then load another level or open the shared CustomRaceMenu windows; the
 * static selectedCar carries the chosen car between scenes.
 */
using System;
using System.IO;
using System.Collections;

using UnityEngine;

/// <summary>
/// The guiButtons array is used by position: index 0 is exit/back, 1 is reset, 2 is race and 3 is
/// favorites, so the inspector order must match EventButtonsGuiTouchEnded.
/// </summary>
public class CustomCarManager : MonoBehaviour
{

	// Defines for CarManager
	private const float MAX_LOAD_TIME_WITH_NO_DIALOG = 1.0f;

	//These vars are defined for the story
	//Gotoscenes is NOT supposed to be modified elsewhere!!! 
	public static CarSlotInfo selectedCar = null;
	/// <summary>
	/// Indexed by selectedCar.customCarIndex - 1, so car index 1 uses entry 0; its order must match
	/// storyTextKeys, myCarTitles and allLocutionNames.
	/// </summary>
	public static string[] storyGoToScenes = {"Scene5_1", "Scene9_1", "Scene13_1", "Scene17_1", "Scene21_1"}; //if changed, update it also in CachingCarCreator.cs

	/// <summary>
	/// Read in Start and on exit: when true the story text overlay is shown first and leaving the
	/// screen loads the matching entry of storyGoToScenes.
	/// </summary>
	public static bool showStory = false;
	/// <summary>
	/// Localization keys for the story overlay, indexed by customCarIndex - 1; the line count of
	/// the chosen text also sets how far the paragraph is moved down in Start.
	/// </summary>
	private string[] storyTextKeys = {
		"SCENE_4_3",
		"SCENE_8_2",
		"SCENE_12_2",
		"SCENE_16_2",
		"SCENE_20_5"
	};
	/// <summary>
	/// Localization keys for the car title label, indexed by customCarIndex - 1.
	/// </summary>
	private string[] myCarTitles = {
		"ITALY1",
		"ITALY2",
		"JAPAN1",
		"JAPAN2",
		"UK1"
	};
	/// <summary>
	/// Per-car voice clip names played in order by handleLocution; the lists differ in length, so
	/// the counter is checked against the selected list's own length.
	/// </summary>
	private string[][] allLocutionNames = {
		new string[] {"Customize1 A", "Customize1 B", "Customize1 C"},
		new string[] {"Customize2 A", "Customize2 B"},
		new string[] {"Customize3 A"},
		new string[] {"Customize4 A", "Customize4 B"},
		new string[] {"Customize5 A", "Customize5 B"}
	};
	
	//Vars for loading
	private static float lastLoadTime = -1.0f;
	/// <summary>
	/// Seconds taken by the last part change; when above MAX_LOAD_TIME_WITH_NO_DIALOG the next
	/// change shows a loading dialog. It is static, so it keeps its value across scene reloads, and
	/// starting at 2.0, above the 1.0 threshold, makes the first change take the dialog branch.
	/// </summary>
	private static float loadDeltaTime = 2.0f;  //high value, no window is got initially
	
	/// <summary>
	/// Fraction of the remaining spin speed removed per second by Mathf.Lerp when no finger is
	/// rotating the car.
	/// </summary>
	public float carRotateDamping = 2.0f;
	/// <summary>
	/// Upper clamp on the spin speed set by a single swipe.
	/// </summary>
	public float carMaxRotateSpeed = 550.0f;
	/// <summary>
	/// Multiplies swipe distance times frame time to get the spin speed.
	/// </summary>
	public float touchRotateSpeedFactor = 550.0f;
	/// <summary>
	/// Replaced in Awake by 15 for SD and 30 otherwise, so the inspector value does not last.
	/// </summary>
	public float partsListHorizMargin = 50;
	
	public GUISkin customSkin;
	protected RotateController carRotater;
	
	/// <summary>
	/// Amount added per second to timeCarRotation; since Lerp restarts from the current rotation
	/// each frame with a growing factor, the car closes in faster than linearly.
	/// </summary>
	private float carRotationStrength = 0.5f;
	/// <summary>
	/// Scene markers found by name in Start: the rest pose for the garage view and low-res
	/// thumbnails.
	/// </summary>
	private Transform dummyCarPos;
	/// <summary>
	/// Pose used for the high-res favorites photo.
	/// </summary>
	private Transform dummyFavCarPos;
	public GameObject spotlight1;
	public GameObject spotlight2;
	public GameObject favoritesBackdrop;
	
	/// <summary>
	/// Built in Start; its parts array is indexed by the PartType value.
	/// </summary>
	public CarCustomization customCarConfig =  null;
	
	/// <summary>
	/// State of the timed turn started by StartCarPartRotation and advanced in Update;
	/// timeCarRotation runs from 0 to 1.
	/// </summary>
	private bool carPartRotationActive = false;
	private Vector3 carTargetRotAngles;
	private Quaternion carTargetRotation;
	private float timeCarRotation = 0.0f;
	/// <summary>
	/// Saved by SwitchMeshForPose before the front wheels are turned, and put back after the
	/// high-res shot.
	/// </summary>
	private Quaternion wheelFLInitialRot;
	private Quaternion wheelFRInitialRot;
		
	private Transform newFLWheel;
	private Transform newFRWheel;
	
	/// <summary>
	/// Created in InitInterface; its items include separator entries whose customData is null.
	/// </summary>
	private HorizScrollList partsList;
	/// <summary>
	/// One slot per PartType holding the checked list item; null means no listed item is checked
	/// for that type.
	/// </summary>
	private ListItem[] selectedItems;
	/// <summary>
	/// True while the reset button replays selections, so each replayed item plays no sound, starts
	/// no turn and opens no dialog of its own.
	/// </summary>
	private bool itemManualSelectEvent = false;
	private string interfacePath;
	
	private bool exitButtonPressed = false;
	private bool favoritesButtonPressed = false;
	
	/// <summary>
	/// CARS_SCALE_FACTOR as it was before Awake changed it; every exit path writes it back before
	/// another level loads.
	/// </summary>
	[System.NonSerialized]
	public float carsGameScale;
	
	public bool raceMenuShown = false;
	public bool storyTextShown = false;
	public GameObject storyTextContainer;
	public AudioSource locution;
	private string[] locutionNames;
	/// <summary>
	/// Index of the next clip in locutionNames.
	/// </summary>
	private int locutionCounter = 0;
	protected bool locutionFinished = false;

	/// <summary>
	/// True during the opening spin; Update stops it after one full turn back to the rest pose.
	/// </summary>
	private bool introRotationActive = false;
	public Camera thumbnailCamera;
	public Camera favoritePhotoCamera;
	
	public GameObject darkQuad;
	public GameObject hintGO;
	public GameObject carTitle;
	public GameObject msgWindow;
	
	private bool fadeEffectOver = false;
	private bool rotateHintVisible = false;
	
	public Transform guiParent;
	public GuiButton[] guiButtons;
	/// <summary>
	/// Set each frame in Update when the first touch lies on a GUI button, so that touch does not
	/// spin the car.
	/// </summary>
	private bool guiIsFocused = false;
	
	/// <summary>
	/// Indexed by the PartType value of the chosen part.
	/// </summary>
	private	AudioClip[] changingSounds;
	
	[System.NonSerialized]
	public AudioClip sndButton;
	private AudioClip sndPhotoFlash;
	
	/// <summary>
	/// Chooses the race menu path in EventOnExitButtonPressed instead of leaving the scene.
	/// </summary>
	private bool goToRace = false;
	/// <summary>
	/// Set once the intro spin has passed the rest angle, so the next time it reaches that angle
	/// the spin ends.
	/// </summary>
	private bool fullLoop = false;
	/// <summary>
	/// Flips on each Escape press; only the presses that set it to true reach
	/// OnDeviceBackButtonPressed.
	/// </summary>
	private bool backKeyDown = false;
	
	#region MonoBehaviour Methods
	/// <summary>
	/// Prepares the race menu, sounds, GUI handlers and car scale before Start runs.
	/// </summary>
	void Awake()
	{
		// Builds the favorites subwindow and button list in the shared race menu, then hides the
		// menu until Favorites or Race opens it.
		PreloadAndSetupCustomRaceMenu();
		
		sndButton = ResourcesEx.Load("Menu/button") as AudioClip;
		sndPhotoFlash = ResourcesEx.Load("MyCar/Sounds/Fx/photo_flash") as AudioClip;
		
		// Saves the scale first so the 0.95 below can be undone when leaving the scene.
		carsGameScale = GenericCarController.CARS_SCALE_FACTOR;	
		
		GenericCarController.CARS_SCALE_FACTOR = 0.95f;		//draw cars at the slightly smaller size (so they fit on smaller screens during races)
		
		GameManager.SetupResourceSize(true);
		
		if (Globals.resType == "SD")
			partsListHorizMargin = 15;
		else
			partsListHorizMargin = 30;
		
		// Start clears this again when no story is shown; otherwise Update waits for a tap to
		// dismiss the story text.
		storyTextShown = true;
			
		// Wires every button to the shared touch handler and hides them until the story is
		// dismissed or Start shows them.
		for (int i=0; i<guiButtons.Length; i++)
		{
			guiButtons[i].EventTouchEnded = EventButtonsGuiTouchEnded;
			guiButtons[i].gameObject.active = false;
		}
		
		//fix for iPad 1024x768 resolution (4/3 aspect ratio): lower the FAVORITES and RACE buttons a little
		if (Globals.ScreenWidth >= 1024 && (float)Globals.ScreenWidth/(float)Globals.ScreenHeight <= 1.6f)
		{
			// Applied only to screens at least 1024 wide with an aspect ratio of 1.6 or less; the
			// buttons' parents are moved, not the buttons.
			Vector3 pos = guiButtons[2].gameObject.transform.parent.localPosition;		//lower the RACE button
			pos.y = -83.0922f;															//this value was taken from original BACK button
			guiButtons[2].gameObject.transform.parent.localPosition = pos;
			
			pos = guiButtons[3].gameObject.transform.parent.localPosition;				//lower the FAVORITES button
			pos.y = -83.0922f;															//this value was taken from original BACK button
			guiButtons[3].gameObject.transform.parent.localPosition = pos;
		}
		
		// Slots follow the PartType order used by EventOnListItemSelected.
		changingSounds = new AudioClip[7];
		changingSounds[0] = ResourcesEx.Load("MyCar/Sounds/Fx/change_skin") as AudioClip;
		changingSounds[1] = ResourcesEx.Load("MyCar/Sounds/Fx/change_headlights") as AudioClip;
		changingSounds[2] = ResourcesEx.Load("MyCar/Sounds/Fx/change_engine") as AudioClip;
		changingSounds[3] = ResourcesEx.Load("MyCar/Sounds/Fx/change_exhaust") as AudioClip;
		changingSounds[4] = ResourcesEx.Load("MyCar/Sounds/Fx/change_airleron") as AudioClip;
		changingSounds[5] = ResourcesEx.Load("MyCar/Sounds/Fx/change_tires") as AudioClip;
		
		// Falls back to the default car when the screen is entered with no car chosen.
		if ( selectedCar == null )
		{
			selectedCar = Menu3D.myCarsSlotInfo.getDefaultCar();
		}
	}

	/// <summary>
	/// Lays out the GUI, sets up the story overlay or the buttons, creates the car from its config
	/// and builds the parts list; the order matters because InitInterface reads customCarConfig and
	/// selectedItems.
	/// </summary>
	void Start()
	{
		Resources.UnloadUnusedAssets();
		
		//adjust the buttons to widescreen
		foreach (Transform child in guiParent)
		{
			Vector3 pos = child.position;
			// Spreads children away from the GUI camera in proportion to their distance from it:
			// if screen/base aspect is 1.25, the factor is -0.25, so a child 4 units right of the
			// camera moves 1 more unit right; equal ratios leave it in place.
			pos.x -= (pos.x - guiButtons[0].guiCamera.transform.position.x) * (1f - Globals.screenAspectRatio / Globals.baseAspectRatio);
			child.position = pos;	
		}

		// Recomputes touch areas after the buttons were moved.
		for (int i=0; i<guiButtons.Length; i++)
			guiButtons[i].UpdateBounds();

		if (showStory)
		{
			if (!LocalizationManager.hasLanguageLoaded())
				LocalizationManager.LoadLanguage(SystemLanguage.English);
		
			//set up story-line props
			LocalizableText[] storyTextsLC = storyTextContainer.GetComponentsInChildren<LocalizableText>();
			foreach(LocalizableText lc in storyTextsLC)
			{
				lc.deactivateOnNotFound = true;
				// Each story text element gets the key for this car and hides itself if the key
				// has no text.
				lc.keyText = storyTextKeys[selectedCar.customCarIndex - 1];
				lc.updateText();
			}
			
			GameObject longestTextContainer = storyTextContainer.GetComponentInChildren<TextParagraph>().gameObject;
			Vector3 pos = longestTextContainer.transform.position;
		    // Moves the paragraph down 0.65 units for each line under 3: a one-line text drops by
		    // 1.3, a three-line text stays put.
		    pos.y -= (3-LocalizationManager.GetTextLines(storyTextKeys[selectedCar.customCarIndex - 1])) * 0.65f;
			longestTextContainer.transform.position = pos;
			
			// locutionNames is assigned only on this path, so handleLocution depends on the story
			// having been shown.
			locutionNames = allLocutionNames[selectedCar.customCarIndex - 1];
			darkQuad.active = true;
		}
		else
		{
			// Without a story the buttons appear at once and the intro spin starts at the end of
			// Start.
			Destroy(storyTextContainer);
			
			darkQuad.active = false;
			storyTextShown = false;
			fadeEffectOver = true;
			for (int i=0; i<guiButtons.Length; i++)
				guiButtons[i].gameObject.active = true;
				
			
			// The race button stays hidden while the UnlockIdx preference is below 6.
			if (PlayerPrefs.GetInt("UnlockIdx", 0) < 6)
				guiButtons[2].gameObject.active = false;
				
		}
		
		//Load Custom Car config
		String configName = selectedCar.isFavorite ? CustomCarUtils.favoriteCarConfigName : CustomCarUtils.carConfigName;
		// Favorites and plain slots keep their configs under different names, chosen by
		// isFavorite.
		customCarConfig = CustomCarUtils.CreateCustomCarFromConfig(selectedCar, true, false, configName);
		
		if (!LocalizationManager.hasLanguageLoaded())
			LocalizationManager.LoadLanguage(SystemLanguage.English);
		
		LocalizableText carTitleLC = carTitle.GetComponent<LocalizableText>();
		carTitleLC.keyText = myCarTitles[selectedCar.customCarIndex - 1];
		carTitleLC.updateText();
		
		//init selected items array
		selectedItems = new ListItem[(int)PartType.COUNT];
		for(int i=0; i < selectedItems.Length; i++)
			selectedItems[i] = null;
			
		// The skin path uses the lower-case resource type while interfacePath keeps its original
		// case.
		customSkin = ResourcesEx.Load("MyCar/customize_bar_" + Globals.resType.ToLower()) as GUISkin;
		interfacePath = "MyCar/Textures/interface/" + Globals.resType + "/";
		
		PlayerCarController ctrl = customCarConfig.customCar.GetComponent<PlayerCarController>();
		
		//adjust the order of the enabling and disabling of stuff here
		ctrl.enabled = false;
		// Disabling the controller stops its Unity update callbacks from moving the car while it
		// sits in the garage.
		ctrl.HidePlayerPointer();
		
		Transform garage_turntable = GameObject.Find("garage_turntable").transform;
		// The turntable is parented to the car and its world position and rotation become local
		// ones, so it keeps the same offset from the car as it had from the world origin and
		// follows the car when it is moved to the rest pose.
		garage_turntable.parent = customCarConfig.customCar;
		garage_turntable.localPosition = garage_turntable.position;
		garage_turntable.localRotation = garage_turntable.rotation;
		ctrl.GetComponent<AudioSource>().enabled = false;

		dummyCarPos = GameObject.Find("Dummy_CarPos").transform;
		dummyFavCarPos = GameObject.Find("Dummy_FavCarPos").transform;
		
		{
			//fix the distance from the camera			
			ctrl.xForm.position = dummyCarPos.position;
			ctrl.xForm.rotation = dummyCarPos.rotation;
			
		
			// Added at runtime with zero speed; Update and the buttons steer the car by changing
			// rotationSpeed.
			carRotater = ctrl.gameObject.AddComponent<RotateController>();
			carRotater.rotationSpeed = 0.0f;
		}
		
		if (customCarConfig != null)
			customCarConfig.DebugPrint();
		
		InitInterface();
		
		// With the story shown, this spin starts instead when the story text is tapped; calling
		// Update directly applies the first step at once.
		if (!storyTextShown)
		{
			introRotationActive = true;
			carRotater.rotationSpeed = 120;
			carRotater.Update();
		}
		
	}
	#endregion

	#region Private Methods

	#region UI
	/// <summary>
	/// Linear scan that skips separators (null customData) and returns the first item whose part id
	/// matches, or null.
	/// </summary>
	private ListItem FindListItemWithCarPartId(int partId)
	{
		for (int i=0; i<partsList.items.Count; ++i)
			if (partsList.items[i].customData != null && (partsList.items[i].customData as CarPart).id == partId)
				return partsList.items[i];
		return null;
	}
	
	/// <summary>
	/// Adapts the shared CustomRaceMenu for this screen: moves its camera down 16 units on screens
	/// with aspect 1.6 or more, redirects its cancel event here, and adds the favorites subwindow.
	/// </summary>
	private void PreloadAndSetupCustomRaceMenu()
	{
		CustomRaceMenu custRace = CustomRaceMenu.Instance;

		if ((float)Globals.ScreenWidth/(float)Globals.ScreenHeight >= 1.6f)
		{
			Vector3 camPos = CustomRaceMenu.Instance.menuCamera.transform.localPosition;
			camPos.y -= 16f;
			CustomRaceMenu.Instance.menuCamera.transform.localPosition = camPos;
		}
		
		// Overide the CancelTouched event
		custRace.eventOnMenuCancelTouched = EventRaceMenuCancelTouched;
	
		// Add Race's Favorites window
		GameObject obj = Instantiate(ResourcesEx.Load("Menu/Prefabs/RaceFavoritesSubwindow")) as GameObject;
		Transform favWin = obj.transform;
		favWin.parent = CustomRaceMenu.InstanceTransform;
		// Keeps a reference so OnFavoritesButtonPressed can turn the subwindow on later.
		custRace.raceFavoritesSubwindow = favWin.gameObject;
		
		custRace.FavoritesTitle = favWin.Find( "Submenu_Window/FavoritesHeader/FavoritesTitle").gameObject;
		custRace.FavoritesPicture = favWin.Find( "Submenu_Window/FavoritesPicture" ).gameObject;				// Added for custom car favorites

		GuiManager guiManager = CustomRaceMenu.InstanceTransform.GetComponent<GuiManager>();;
		GuiButton[] newGuiButtons = new GuiButton[guiManager.guiButtons.Length+6];
		System.Array.Copy(guiManager.guiButtons, newGuiButtons, guiManager.guiButtons.Length);


		//set the new buttons bounds
		newGuiButtons[newGuiButtons.Length-7] = favWin.Find( "Submenu_Window/FavoritesLeftButton" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-6] = favWin.Find( "Submenu_Window/FavoritesRightButton" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-5] = favWin.Find( "Submenu_Window/FavoritesPicture" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-4] = favWin.Find( "Submenu_Window/FavoritesSaveButton" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-3] = favWin.Find( "Submenu_Window/FavoritesCancelButton" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-2] = favWin.Find( "Submenu_Window" ).GetComponent<GuiButton>();
		newGuiButtons[newGuiButtons.Length-1] = CustomRaceMenu.Instance.cancelMenuButton.GetComponent<GuiButton>();

		// The subwindow's buttons and the menu's cancel button are placed at the end of the
		// GuiManager's button array so its touch handling includes them.
		guiManager.guiButtons = newGuiButtons;
		
		// The menu stays hidden until the Favorites or Race path turns it on again.
		CustomRaceMenu.InstanceTransform.gameObject.SetActiveRecursively(false);

	}
	
	/// <summary>
	/// Fills the parts list from PartsListData, sized from the first part's icon and placed along
	/// the bottom of the screen.
	/// </summary>
	private void InitInterface()
	{
		string bigIconPath = "MyCar/Textures/interface/" + Globals.resType + "/parts/";
		
		partsList = HorizScrollList.Create("PartsList");
		
		partsList.selectIcon = ResourcesEx.Load(interfacePath + "check") as Texture2D;
		partsList.EventItemSelect = EventOnListItemSelected;
		partsList.carManager = this;
		Texture2D texPartIcon = ResourcesEx.Load(bigIconPath + PartsListData.parts[0].iconName) as Texture2D;
		partsList.itemsHeight = texPartIcon.height;
		partsList.itemsWidth = texPartIcon.width;
		partsList.listRect = new Rect(partsListHorizMargin,Globals.ScreenHeight - partsList.listHeight, Globals.ScreenWidth-2*partsListHorizMargin, partsList.listHeight);
		// The dark strip is three list widths wide, starting one width to the left: with a 1024
		// screen and margin 30, the list spans x 30 to 994 and the strip spans x -934 to 1958.
		partsList.darkRect = new Rect(partsList.listRect.x-partsList.listRect.width, partsList.listRect.y, partsList.listRect.width*3, partsList.listRect.height);
		partsList.darkTexture = ResourcesEx.Load("MyCar/Textures/texture_fade_to_black") as Texture2D;
		
		PartType prevPartType = PartType.FRONT_ENGINE;
		if (PartsListData.parts.Length > 0)
		{
			prevPartType = PartsListData.parts[0].type;
		}
		Texture2D partTypeSeparator = ResourcesEx.Load(interfacePath + "separator") as Texture2D;
		
		ListItem theItem = null;
		// Default parts are left out of the list, and a separator is added each time the part type
		// changes, so groups stay apart only if PartsListData.parts is ordered by type.
		for (int i=0; i<PartsListData.parts.Length; i++)
		{
			//skip the standard (default) parts
			if (PartsListData.parts[i] == PartsListData.defaultParts[(int)(PartsListData.parts[i].type)])	
				continue;
		
			if (prevPartType == PartsListData.parts[i].type)
			{
				theItem = new ListItem(ResourcesEx.Load(bigIconPath + PartsListData.parts[i].iconName) as Texture2D, false, PartsListData.parts[i]);
			}
			else
			{
				//add the separator between categories
				partsList.items.Add(new ListItem(partTypeSeparator, true));
				theItem = new ListItem(ResourcesEx.Load(bigIconPath + PartsListData.parts[i].iconName) as Texture2D, false, PartsListData.parts[i]);
				prevPartType = PartsListData.parts[i].type;
			}
			
			partsList.items.Add(theItem);
			
			// Items whose id matches the part already on the car start checked and are recorded as
			// that type's selection.
			if (customCarConfig.parts[(int)(PartsListData.parts[i].type)] != null && PartsListData.parts[i].id == customCarConfig.parts[(int)(PartsListData.parts[i].type)].id)
			{
				theItem.isChecked = true;
				selectedItems[(int)(PartsListData.parts[i].type)] = theItem;
			}
		}
	}
	
	/// <summary>
	/// Applies the part of a picked list item to the car; the item's isChecked value on arrival
	/// decides whether the part is set, swapped back to the default, or removed.
	/// </summary>
	public void EventOnListItemSelected(HorizScrollList sender, ListItem selectedItem)
	{
		ModalDialogWindow loadWindow = null;

		lastLoadTime = Time.realtimeSinceStartup;
		// The dialog is shown only when the previous change took more than one second, and is
		// rendered at once so it is visible before the part is loaded.
		if (loadDeltaTime > MAX_LOAD_TIME_WITH_NO_DIALOG)
		{
			if (!itemManualSelectEvent) {
				loadWindow = ModalDialogWindow.CreateLoadDialog (LocalizationManager.GetText("DIALOG_LOADING"));
				loadWindow.dialogCamera.Render();
			}
		}
		else
		{
			Debug.Log ("No load window!");
		}
			
		CarPart selectedPart = selectedItem.customData as CarPart;
		int partIdx = (int)(selectedPart.type);
		
		if (!itemManualSelectEvent)
		{
			audio.Stop();
			audio.clip = changingSounds[partIdx];
			audio.Play();
			
			// Some part types have a preset viewing angle; the car turns to it so the changed part
			// faces the camera.
			if (PartsListData.partTypeCarRotation[partIdx] != null)
			{
				StartCarPartRotation((float)PartsListData.partTypeCarRotation[partIdx]);
			}
		}
		
		//new are the two "remove part" and "set default part" methods
		if (!selectedItem.isChecked)
		{
			//if part is unchecked then we mean "default part"
			if (PartsListData.defaultParts[partIdx] != null)
			{
				selectedPart = PartsListData.defaultParts[partIdx];
				// Default parts are not listed, so this normally finds nothing and selectedItems
				// for the type is left null while the default is applied.
				selectedItem = FindListItemWithCarPartId(selectedPart.id);
				if (selectedItem != null)
					selectedItem.isChecked = true;
			}
			else
			{
				//if this part becames unchecked then we must remove it (like "windown", or "tail")
				selectedItems[partIdx] = null;
				CustomCarUtils.UpdateCustomPartOnCar (customCarConfig, selectedPart, true);
				// Timing is measured after the part change, so the next selection knows whether to
				// show a dialog.
				loadDeltaTime = Time.realtimeSinceStartup - lastLoadTime;
				
				//see (and comment) the explanation below 
				if (!itemManualSelectEvent && loadWindow && loadWindow.parentContainer)
					Destroy(loadWindow.parentContainer.gameObject);
				return;
			}
		}
		else
		{
			//uncheck the previous part
			if (selectedItems[partIdx] != null)
			{
				selectedItems[partIdx].isChecked = false;
				selectedItem.isChecked = true;
			}
		}
			
		//select the new part
		selectedItems[partIdx] = selectedItem;
		CustomCarUtils.UpdateCustomPartOnCar (customCarConfig, selectedPart, false);
		loadDeltaTime = Time.realtimeSinceStartup - lastLoadTime;
			
		//because of a known bug in UnityGUI when using a "Wrapping" font (that is by default and cannot be changed manually)
		//we cannot use here the ModalDialogWindow.destroyModalDialog method, so we use simple Destroy - it is the same
		//without making an unused animation
		if( !itemManualSelectEvent && loadWindow && loadWindow.parentContainer )
			Destroy(loadWindow.parentContainer.gameObject);
	}
	
	/// <summary>
	/// Removes the overlay GUI, the message window and the race menu before a level change or
	/// screenshot.
	/// </summary>
	public void DestroyUnusedDialogs()
	{
		//destroy the foreground-GUI (WELCOME TO ...) - in GenericCarController
		//it was creating problem with the custom menu order of objects
		Destroy(GameObject.Find("Gui"));
		
		Destroy(msgWindow);
		
		Destroy(CustomRaceMenu.Instance.gameObject);
	}

	/// <summary>
	/// Saves the current car into a favorites slot: screenshots, player prefs, config, then loads
	/// the favorites scene.
	/// </summary>
	public IEnumerator saveToFavorites()
	{

		//pick the name for our file
		int myFavoritesIndex = CustomRaceMenu.Instance.myFavoritesIndex;

		// The slot index is read before this call because it destroys the CustomRaceMenu object
		// that holds it.
		DestroyUnusedDialogs();
		
		yield return Resources.UnloadUnusedAssets();

		//check if /favorites directiory is avaliable... and make screenshot

		string pathLowRes = Application.persistentDataPath + "/customcars/favorites_" + CustomCarUtils.carConfigName + (myFavoritesIndex + 1) + ".png" ;
		string pathHighRes = Application.persistentDataPath + "/customcars/favorites_highres_" + CustomCarUtils.carConfigName + (myFavoritesIndex + 1) + ".png" ;
		string pathHighResJpg = Application.persistentDataPath + "/customcars/favorites_highres_" + CustomCarUtils.carConfigName + (myFavoritesIndex + 1) + ".jpg" ;
		
		// The flash runs alongside the save instead of being waited on.
		StartCoroutine(StartPhotoFlashEffect());

		if (!Directory.Exists(Application.persistentDataPath + "/customcars/"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/customcars/");
		}

		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

		// Low-res and high-res shots are taken one after the other since both pose and restore the
		// same car.
		yield return StartCoroutine(SaveCustomCarThumbnail(false, pathLowRes));
		yield return StartCoroutine(SaveCustomCarThumbnail(true, pathHighRes));

		//change the player prefs
		PlayerPrefs.SetInt("FavoriteIndex" + (myFavoritesIndex + 1), selectedCar.customCarIndex);

		//update the slots
		Menu3D.myCarsSlotInfo.rebuildFromPlayerPrefs();
		
		//save custom car properties
		customCarConfig.customCarId = myFavoritesIndex + 1; //fixes the CarId, it was wrong
		// The config id is set to the slot number before saving under the favorites name.
		CustomCarUtils.SaveCarConfig(customCarConfig, CustomCarUtils.favoriteCarConfigName);

		//change the currently selected car
		selectedCar = Menu3D.myCarsSlotInfo.getCarFromFavoriteSlot(myFavoritesIndex + 1);

		//pick the proper scale back again
		GenericCarController.CARS_SCALE_FACTOR = carsGameScale;

		//jump to favoritecars
		if(ResourcesEx.TryLoadAssetBundle("FavoriteCars", delegate() { Application.LoadLevel("favoriteCars"); }) == null) {
			Menu3D.AlarmAssetsUndownloaded(null);
		}
	}

	/// <summary>
	/// Poses the car, renders it through a dedicated camera into a temporary render texture, and
	/// writes it to fileName as PNG, restoring the pose afterwards.
	/// </summary>
	public IEnumerator SaveCustomCarThumbnail(bool highRes, string fileName)
	{
	    //calculate the thumbnail size
		int thumbWidth = 0;
		int thumbHeight = 0;
		
		// High-res is 867x646 scaled: by 1.25 gives 1083x807, and on the checked device type 0.85
		// gives 736x549; casts to int drop the fractions.
		if (highRes)
		{
			thumbWidth = 867;
			thumbHeight = 646;
			
			if (DeviceInfo.isDeviceOfType ("motorola milestone"))
			{
				thumbWidth = (int)(thumbWidth * 0.85f);
				thumbHeight = (int)(thumbHeight * 0.85f);
				Debug.Log ("motorola milestone limitation detected: reducing the custom car screenshot size to: " + thumbWidth + " x " + thumbHeight);
			}
			else
			{
				thumbWidth = (int)(thumbWidth * 1.25f);
				thumbHeight = (int)(thumbHeight * 1.25f);
			}
		}
		else if (Globals.resType == "HD")
		{
			thumbWidth = 431;
			thumbHeight = 246;
		}
		else
		{
			thumbWidth = 359;
			thumbHeight = 205;
		}
		
		// Saved so the car's turntable angle can be restored after the photo pose.
		Quaternion carRot = customCarConfig.customCar.localRotation;
		
		if (!highRes)
		{
			customCarConfig.customCar.localRotation = dummyCarPos.localRotation;
		}
		else
		{
			// High-res shots use the pose mesh, the turned wheels, spotlights and backdrop, all
			// switched back off below except the mesh.
			SwitchMeshForPose();
			customCarConfig.customCar.localRotation = dummyFavCarPos.localRotation;
			spotlight1.active = true;
			spotlight2.active = true;
			favoritesBackdrop.active = true;
		}
		
		//take screenshot and save it
		RenderTexture thumbnail_texture = null;
		if (highRes)
		{
		    // High-res uses 32-bit depth and ARGB32; low-res uses 16-bit depth and RGB565.
		    thumbnail_texture = RenderTexture.GetTemporary(thumbWidth, thumbHeight, 32, RenderTextureFormat.ARGB32);
			thumbnail_texture.Create();	
		}
		else
		{
		    thumbnail_texture = RenderTexture.GetTemporary(thumbWidth, thumbHeight, 16, RenderTextureFormat.RGB565);
		}
		thumbnail_texture.Create();
		
		ScreenShotController scrShotController = ScreenShotController.GetScreenShotController();
		
		Camera[] cameras = null;

		if(highRes)
		{
			//This is only needed for HighRes, because in favorites 2 cars are visible at once
			cameras = new Camera[] {favoritePhotoCamera};
			favoritePhotoCamera.gameObject.active = true;
		}
		else
		{
			cameras = new Camera[] {thumbnailCamera};
			thumbnailCamera.gameObject.active = true;
		}
		// Matching the camera aspect to the texture keeps the car from being stretched.
		cameras[0].aspect = (float)thumbWidth / (float)thumbHeight;
		yield return StartCoroutine(scrShotController.WaitForScreenShot(thumbnail_texture, cameras, false, true));
		cameras[0].gameObject.active = false;
		cameras[0].enabled = false;
		
		//hack for devices that can't (not support by Unity) draw to non-power-of-two textures
		//(or have CopyTexture unsupported and running in fallback mode)
	    Texture2D thumbTex = ScreenShotController.textureRenderTo2D (thumbnail_texture, TextureFormat.RGB24);
		
	    RenderTexture.ReleaseTemporary(thumbnail_texture);

		scrShotController.DestroyMe();
		
		//adjust wheel, etc. - ALL BACK TO NORMAL!
		if (newFLWheel && newFRWheel)
		{
			newFLWheel.localRotation = wheelFLInitialRot;
			newFRWheel.localRotation = wheelFRInitialRot;
		}
		
		//We don't care about other parts, these will be taken off for AwardCars shoowprooms
		customCarConfig.customCar.localRotation = carRot;
		
		spotlight1.active = false;
		spotlight2.active = false;
		favoritesBackdrop.active = false;
		
		thumbTex.filterMode = FilterMode.Bilinear;
		
		byte[] imgData = null;
		// The texture is destroyed right after writing, and a collection is forced to release its
		// memory.
		imgData = thumbTex.EncodeToPNG();
		File.WriteAllBytes(fileName, imgData);
		UnityEngine.Object.DestroyImmediate(thumbTex, false);
		thumbTex = null;
		imgData = null;
		
		System.GC.Collect();
	}
	
	/// <summary>
	/// Swaps in the car's pose mesh and wheel meshes for the favorites photo and rebuilds the
	/// body's three materials with an eyes material.
	/// </summary>
	private void SwitchMeshForPose()
	{
		string mesh_path = "Race/Prefabs/PlayerCars/car_" + selectedCar.customCarIndex + "_pose";
		string eyes_mat_path = "MyCar/Materials/PlayerCars/eyes_mat";
		// The eyes texture depends on both the car index and the chassis skin index.
		string eyes_texture_path = "MyCar/Textures/parts/HD/eyes_" + selectedCar.customCarIndex + "_diffuse_" + customCarConfig.parts[(int)PartType.SKIN_CHASSIS].skinIdx;
		
		GameObject bodyObject = customCarConfig.customCar.Find("mesh").gameObject;
		GameObject objTemp = Instantiate(ResourcesEx.Load(mesh_path)) as GameObject;
		
		MeshFilter meshf  = bodyObject.GetComponent<MeshFilter>();
		meshf.mesh = objTemp.transform.Find("mesh").gameObject.GetComponent<MeshFilter>().mesh;
		
		//Avoid blue eyes 
		
		Material[] mats = new Material[3];
		mats[0] = bodyObject.renderer.materials[0];
		
		//Unity converts mesh to submeshes (all separated)
		
		if(selectedCar.customCarIndex == 4)
		{
			mats[2] = bodyObject.renderer.materials[1];
			mats[1] = Instantiate(ResourcesEx.Load(eyes_mat_path) as Material) as Material;
			mats[1].mainTexture = ResourcesEx.Load(eyes_texture_path) as Texture2D;
		}
		else
		{
			mats[1] = bodyObject.renderer.materials[1];
			mats[2] = Instantiate(ResourcesEx.Load(eyes_mat_path) as Material) as Material;
			mats[2].mainTexture = ResourcesEx.Load(eyes_texture_path) as Texture2D;
		}
		
		bodyObject.renderer.materials = mats;

		// The temporary pose instance is only a mesh source and is hidden after its mesh is
		// copied.
		objTemp.SetActiveRecursively(false);

		string mesh_wheel_path = "Race/Prefabs/PlayerCars/wheel_1_hd";
		GameObject objTempWheel = Instantiate(ResourcesEx.Load(mesh_wheel_path)) as GameObject;
		
		GameObject objWheelFL = customCarConfig.customCar.Find("wheel_fl").gameObject.transform.Find("wheel_1(Clone)").gameObject;
		MeshFilter meshfWheelFL  = objWheelFL.GetComponent<MeshFilter>();
		
		meshfWheelFL.mesh = objTempWheel.GetComponent<MeshFilter>().mesh;
		newFLWheel = objWheelFL.transform;
		wheelFLInitialRot = newFLWheel.localRotation;
		// Each front wheel is turned -45 degrees around its local Y axis after its rotation is
		// saved.
		newFLWheel.Rotate(0, -45, 0, Space.Self);
		
		GameObject objWheelFR = customCarConfig.customCar.Find("wheel_fr").gameObject.transform.Find("wheel_1(Clone)").gameObject;
		MeshFilter meshfWheelFR  = objWheelFR.GetComponent<MeshFilter>();
		
		meshfWheelFR.mesh = objTempWheel.GetComponent<MeshFilter>().mesh;
		newFRWheel = objWheelFR.transform;
		wheelFRInitialRot = newFRWheel.localRotation;
		newFRWheel.Rotate(0, -45, 0, Space.Self);
	}
	#endregion
	
	#region Touch Events
	/// <summary>
	/// Closes the race menu and puts the garage back: buttons shown (race still gated by
	/// UnlockIdx), input and button flags cleared.
	/// </summary>
	private void EventRaceMenuCancelTouched() {

		carTitle.transform.root.gameObject.SetActiveRecursively(true);
		msgWindow.SetActiveRecursively( false );
		
		// Restore Car Manager
		darkQuad.active = false;
		for (int i=0; i<guiButtons.Length; i++)
		{
			guiButtons[i].gameObject.active = true;
		}
		int unlockIdx = PlayerPrefs.GetInt("UnlockIdx", 0);
		if (unlockIdx < 6)
			guiButtons[2].gameObject.active = false;
		favoritesButtonPressed = false;
		exitButtonPressed = false;
		partsList.isInputEnabled = true;
		darkQuad.active = false;
		raceMenuShown = false;
		goToRace = false;
	}
	
	/// <summary>
	/// Handles taps on the four GUI buttons by their index.
	/// </summary>
	private void EventButtonsGuiTouchEnded(GuiButton sender)
	{
		if (sender == guiButtons[0] && !exitButtonPressed)
		{
			partsList.isInputEnabled = false;
			StartCoroutine( EventOnExitButtonPressed() );
		}
		else if (sender == guiButtons[1])
		{
			// Reset button pressed
			audio.PlayOneShot(sndButton);
			
			// Replays every checked item as unchecked, so each type falls back to its default or
			// is removed, under one shared loading dialog.
			itemManualSelectEvent = true;
			ModalDialogWindow loadWindow = null;
			
			// Kept apart from lastLoadTime, which each selection in the loop sets again.
			float resetStartTime = Time.realtimeSinceStartup;
			
			if (loadDeltaTime > MAX_LOAD_TIME_WITH_NO_DIALOG)
			{
				loadWindow = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
				loadWindow.dialogCamera.Render();
			}
			else
			{
				Debug.Log ("No loading window!");
			}
			
			for(int i=0; i<selectedItems.Length; i++)
			{
				if(selectedItems[i] != null)
				{
					selectedItems[i].isChecked = false;
					EventOnListItemSelected(partsList, selectedItems[i]);
				}
			}
		
			// Records the whole reset as one change for the next dialog check.
			loadDeltaTime = Time.realtimeSinceStartup - resetStartTime;
			
			if( loadWindow && loadWindow.parentContainer )
				Destroy(loadWindow.parentContainer.gameObject);
			
			itemManualSelectEvent = false;
		}
		else if (sender == guiButtons[2])
		{
			// Race button was selected; now only if story is NOT shown
			partsList.isInputEnabled = false;
			audio.PlayOneShot(sndButton);
			goToRace = true;
			StartCoroutine(EventOnExitButtonPressed());
		}
		else if (sender == guiButtons[3])
		{
			// Favorites button was selected
			guiIsFocused = true;
			audio.PlayOneShot(sndButton);
			StartCoroutine(OnFavoritesButtonPressed());
		}
	}
	
	/// <summary>
	/// Saves into a free favorites slot if there is one; otherwise opens the favorites subwindow of
	/// the race menu so the user can choose a slot.
	/// </summary>
	public IEnumerator OnFavoritesButtonPressed()
	{
		// Ignores repeated presses until OnCloseFavoritesSubWindow or the cancel handler clears
		// the flag.
		if (favoritesButtonPressed)
			yield break;

		favoritesButtonPressed = true;
		partsList.isInputEnabled = false;	
		
		carTitle.transform.root.gameObject.SetActiveRecursively(false);
		darkQuad.active = true;
		// Starts the dark quad fully transparent and fades it to half alpha over 0.35 seconds.
		darkQuad.renderer.material.color = new Color(0,0,0,0) ;
		iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0.5f, "delay", 0f ,"time", 0.35f  ) );	

		//Stop auto rotation
		carPartRotationActive  = false;		
		carRotater.rotationSpeed = 0.0f;
		
		
		//Disable gui buttons
		for (int i=0; i<guiButtons.Length; i++)
		{
			guiButtons[i].gameObject.active = false;
		}

		int emptyFavoriteCarSlotIdx = Menu3D.myCarsSlotInfo.getFreeFavoriteCarSlot();
		// A result of 1 or more is a slot number, converted to the zero-based index used by the
		// menu.
		if ( emptyFavoriteCarSlotIdx >= 1 )
		{
			CustomRaceMenu.Instance.myFavoritesIndex = emptyFavoriteCarSlotIdx - 1;
			StartCoroutine(saveToFavorites());
		}
		else 
		{
			// Pop up a dialog with info
			Vector3 currentPos = msgWindow.transform.position;
			// The message window starts at y 210 and slides to 153.1213 over half a second scaled
			// by the time scale.
			currentPos.y = 210.0f;
			msgWindow.transform.position = currentPos;
			msgWindow.SetActiveRecursively(true);
			iTween.MoveTo( msgWindow, iTween.Hash( "y", 153.1213f, "time", 0.5f * Time.timeScale ));
	
		    raceMenuShown = true;
	    
			//Activate favorites from CustomRaceMenu
		    CustomRaceMenu.InstanceTransform.gameObject.active = true;
			CustomRaceMenu.Instance.menuCamera.gameObject.SetActiveRecursively(true);
		    CustomRaceMenu.Instance.raceFavoritesSubwindow.SetActiveRecursively(true);
		    CustomRaceMenu.Instance.cancelMenuButton.active = true;
			
			// If the car is already a favorite, its own slot is preselected and its picture
			// loaded.
			if (selectedCar.isFavorite)
			{
				//load the favorites that we have already here
				CustomRaceMenu.Instance.myFavoritesIndex = selectedCar.carSlotIndex - 1;
				CustomRaceMenu.Instance.loadFavoritePicture();	
			}
			
			CustomRaceMenu.Instance.onTouchUpInsideFavoritesButton();
		}
		rotateHintVisible = false;
		hintGO.SetActiveRecursively(false);
		CustomRaceMenu.Instance.buttonTouched = true;

		yield break;
	}
	
	/// <summary>
	/// Fades the dark quad out over 0.3 seconds, then re-enables list input and the favorites
	/// button.
	/// </summary>
	public IEnumerator OnCloseFavoritesSubWindow()
	{
		iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0.0f, "delay", 0f ,"time", 0.3f  ) );
		yield return new WaitForSeconds(0.3f);
		
		favoritesButtonPressed = false;
		
		partsList.isInputEnabled = true;
		
		darkQuad.active = false;
		
	}
	#endregion
	
	#region Animations
	/// <summary>
	/// Sets the dark quad white with alpha above 1, fades it to zero over 0.7 seconds, then leaves
	/// it half-transparent black.
	/// </summary>
	public IEnumerator StartPhotoFlashEffect()
	{
		float time = 0.70f;
		Color endColor = new Color(0, 0, 0, 0.5f);
		Color startColor = new Color(1, 1, 1, 1.4f);
		audio.PlayOneShot( sndPhotoFlash );
		
		//Hack
		if (DeviceInfo.isDeviceOfType ("htc htc sensation z710e"))
		{
			// A specific device type gets twice the starting alpha.
			startColor = new Color(1, 1, 1, 2.8f);
			Debug.Log ("HTC Sensation Alpha hack");
		}
		
		darkQuad.renderer.material.color = startColor;
		iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0.0f, "delay", 0f ,"time", time  ) );	
		yield return new WaitForSeconds(time);
		iTween.Stop(darkQuad);
		darkQuad.renderer.material.color = endColor;
	}
	
	//just save the thumbnail for the single player cars
	public IEnumerator SaveCarThumbnailBeforeExitToRace()
	{
		if (goToRace)
		{
			audio.PlayOneShot( sndPhotoFlash );
			darkQuad.active = true;
			darkQuad.renderer.material.color = new Color(1,1,1,1.4f) ;
			iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0, "delay", 0f ,"time", 1f ) );
		}
		else
		{
			audio.PlayOneShot( sndButton );
			darkQuad.active = true;
			darkQuad.renderer.material.color = new Color(0.38f,0.38f,0.38f,1.4f) ;
			iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0, "delay", 0f ,"time", 1f ) );
		}
		//save custom car properties
		customCarConfig.customCarId = selectedCar.customCarIndex; //fixes the CarId, it was wrong
		CustomCarUtils.SaveCarConfig(customCarConfig, CustomCarUtils.carConfigName);
		
		string fileName = Application.persistentDataPath + "/customcars/thumb_" + CustomCarUtils.carConfigName + selectedCar.customCarIndex + ".png";
		yield return StartCoroutine(SaveCustomCarThumbnail(false, fileName));
		
		//jump back to the normal game scale
		GenericCarController.CARS_SCALE_FACTOR = carsGameScale;

		// The wait lets the one-second fade mostly finish before the caller continues.
		yield return new WaitForSeconds(0.7f);
	}

	/// <summary>
	/// Clears the menus, shows a loading dialog, saves the thumbnail and loads raceName from the
	/// race asset bundle, warning if the bundle is not available.
	/// </summary>
	public IEnumerator JumpToRace(string raceName)
	{
		DestroyUnusedDialogs();
		
		yield return Resources.UnloadUnusedAssets();
		
		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

		yield return StartCoroutine(SaveCarThumbnailBeforeExitToRace());

		if (ResourcesEx.TryLoadAssetBundle("Race", delegate() { Application.LoadLevel(raceName); }) == null) {
			Menu3D.AlarmAssetsUndownloaded(null);
		}
	}
	
	/// <summary>
	/// Leaves the garage: opens the race menu when goToRace is set, loads the story scene when
	/// showStory is set, or returns to the previous scene.
	/// </summary>
	private IEnumerator EventOnExitButtonPressed()
	{
		// Set first so Update and the back key stop handling input while this runs.
		exitButtonPressed = true;
		
		//Stop color rotation
		carPartRotationActive  = false;

		//Stop auto rotation
		carRotater.rotationSpeed = 0.0f;
		
		// Only non-race exits save here; the race path saves later.
		if (!goToRace)	//story mode
			yield return StartCoroutine(SaveCarThumbnailBeforeExitToRace());
		
		if (goToRace)
		{
			CustomRaceMenu.carManagerInst = this;
			for (int i=0; i<guiButtons.Length; i++)
			{
				guiButtons[i].gameObject.active = false;
			}
			CustomRaceMenu.inMyCar = true;
			raceMenuShown = true;
			rotateHintVisible = false;
			hintGO.SetActiveRecursively(false);
			iTween.Stop(darkQuad);
			darkQuad.SetActiveRecursively(true);
			darkQuad.renderer.material.color = new Color(0,0,0,0.5f) ;
			// The dark quad is set to half-transparent black and faded in from zero.
			iTween.FadeFrom( darkQuad, iTween.Hash( "alpha", 0, "time", 0.35f  ) );		
			//Activate favorites from CustomRaceMenu
		    CustomRaceMenu.InstanceTransform.gameObject.active = true;
			CustomRaceMenu.Instance.menuCamera.gameObject.SetActiveRecursively(true);
		    CustomRaceMenu.Instance.raceTrackSubwindow.SetActiveRecursively(true);
		    CustomRaceMenu.Instance.cancelMenuButton.active = true;
			CustomRaceMenu.Instance.FavoritesTitle.active = false;
			CustomRaceMenu.Instance.onTouchUpInsideRaceButton();
		    CustomRaceMenu.Instance.buttonTouched = true;
			carTitle.transform.root.gameObject.SetActiveRecursively(false);
		    CustomRaceMenu.Instance.loadTrackPicture();
		}
		else if (showStory)
		{
			ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();
			
			// The story path loads this car's scene and adds the menu scene on top.
			Globals.lastSceneName = storyGoToScenes[selectedCar.customCarIndex - 1];
			Application.LoadLevel(Globals.lastSceneName);
			Application.LoadLevelAdditive("app_menu");
			Resources.UnloadUnusedAssets();
		}
		else
		{
			ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

			if (Globals.lastSceneName == "Launch")
			{
				//hack: the first time the game is launched we need to destroy the menu theme here
				GameObject musicObject = GameObject.Find("BackgroundMusic");
				if (musicObject)
					Destroy(musicObject);
			}

			// Returning to Scene8_1 while the LockBook preference is still 1 tells that scene to
			// raise its purchase prompt.
			if (Globals.lastSceneName == "Scene8_1" && PlayerPrefs.GetInt("LockBook", 1) == 1)
			{
				Scene8_1.alarmPurchase = true;
			}
			
			Application.LoadLevel(Globals.lastSceneName);
			// The menu scene is added on top except when going back to Launch or Cover.
			if (Globals.lastSceneName != "Launch" && Globals.lastSceneName != "Cover")
				Application.LoadLevelAdditive("app_menu");
			Resources.UnloadUnusedAssets();
		}
	}
	#endregion
	
	#region Sound effects
	/// <summary>
	/// Blocks handleLocution for one second, then lets it continue.
	/// </summary>
	public IEnumerator enableLocution()
	{
		locutionFinished = true;
		//fix for the issue: sometimes audio is stopped between clips, and so is drawn in the middle of the change
		yield return new WaitForSeconds(1f);
		locutionFinished = false;
	}
	
	/// <summary>
	/// Each call while the source is idle starts the next clip; once all clips have played,
	/// locutionFinished stays true.
	/// </summary>
	public virtual void handleLocution()
	{
		if(eBookSystem.readToMe && !locutionFinished && locution != null && !locution.isPlaying)
		{
			if (locutionCounter >= locutionNames.Length)
			{
				locutionFinished = true;
			}
			else
			{
				locution.clip = LocalizationManager.GetLocution(locutionNames[locutionCounter], "MyCar/");
				locution.Play();
				locutionCounter++;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Fades the dark quad out after the story is dismissed, then shows the buttons, still hiding
	/// race below UnlockIdx 6.
	/// </summary>
	public IEnumerator blinkDark()
	{
		iTween.FadeTo( darkQuad, iTween.Hash( "alpha", 0.0f, "delay", 0f ,"time", 0.2f  ) );
		yield return new WaitForSeconds(0.3f);
		darkQuad.active = false;
		fadeEffectOver = true;
	
		for (int i=0; i<guiButtons.Length; i++)
		{
			guiButtons[i].gameObject.active = true;
		}
		if (PlayerPrefs.GetInt("UnlockIdx", 0) < 6)
			guiButtons[2].gameObject.active = false;
	}
	
	/// <summary>
	/// Keeps the current X and Z angles and only replaces Y with the target, so the turn is around
	/// the vertical axis.
	/// </summary>
	public void StartCarPartRotation(float targetAngle)
	{
		carPartRotationActive = true;
		timeCarRotation = 0.0f;
		
		carTargetRotAngles = carRotater.xForm.localRotation.eulerAngles;
		carTargetRotAngles.y = targetAngle;
		carTargetRotation = Quaternion.Euler(carTargetRotAngles);
	}

	/// <summary>
	/// Each frame: back key, intro spin, story dismissal, timed part turn, then swipe rotation with
	/// damping.
	/// </summary>
	void Update()
	{
		//handle the Android BACK button
		if (Input.GetKeyDown(KeyCode.Escape) && !backKeyDown)
		{
			backKeyDown = true;
			OnDeviceBackButtonPressed();
			return;
		}
		else if (Input.GetKeyDown(KeyCode.Escape) && backKeyDown)
		{
			backKeyDown = false;
		}

		// While a transition runs only the intro spin is advanced; all touch handling is skipped.
		if(exitButtonPressed || introRotationActive || favoritesButtonPressed)
		{
			//Intro rotation (has to be inside car manager)
			if (introRotationActive)
			{
				float curAngle = carRotater.xForm.localEulerAngles.y;
				
				// The spin is first marked as having passed the rest angle, and ends when it
				// reaches that angle again, snapping to the exact rest rotation and showing the
				// hint.
				if (!fullLoop && (curAngle >= 360 || curAngle <= dummyCarPos.localEulerAngles.y))
				{
					fullLoop = true;
				}
				else if (fullLoop && curAngle >= dummyCarPos.localEulerAngles.y)
				{
					introRotationActive = false;
					carRotater.rotationSpeed = 0;
					carRotater.xForm.rotation = dummyCarPos.rotation;
					rotateHintVisible = true;
					hintGO.SetActiveRecursively(true);
				}
			}
			
			return;
		}
		
		// Others, no touch or not pressed yet...
		guiIsFocused = false;
		
		if (CustomInput.touchCount > 0)
		{
			for (int i=0; i<guiButtons.Length; i++)
			{
				if ( guiButtons[i].CheckTouch(CustomInput.GetTouch(0)) )
				{
					guiIsFocused = true;
				}
			}
		}
		
		// Until the story is dismissed, a finished touch is the only input acted on.
		if (storyTextShown)
		{
			if (CustomInput.touchCount > 0
				&& CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Destroy(storyTextContainer);
				StartCoroutine(blinkDark());
				storyTextShown = false;
					
				introRotationActive = true;
				carRotater.rotationSpeed = 120;
				carRotater.Update();
			}
			return;
		}
		
		//part rotation
		if (carPartRotationActive && timeCarRotation <= 1.0f)
		{
			// At 60 fps each frame adds about 0.008, so the turn lasts about two seconds before
			// snapping to the target.
			timeCarRotation += Mathf.Min(carRotationStrength * Time.deltaTime, 1.0f);
			customCarConfig.customCar.localRotation = Quaternion.Lerp(customCarConfig.customCar.localRotation, this.carTargetRotation, timeCarRotation);
			
			if (timeCarRotation >= 1.0f)
			{
				carPartRotationActive = false;
				customCarConfig.customCar.localRotation = carTargetRotation;
				timeCarRotation = 0.0f;
			}
		}
		
		// With no touch, or a touch on the list or a button, the spin decays and drops to zero
		// once below 10.
		if (CustomInput.touchCount == 0 || partsList.isFocused || guiIsFocused)
		{
			if (Mathf.Abs(carRotater.rotationSpeed) > 10.0f)
				carRotater.rotationSpeed = Mathf.Lerp(carRotater.rotationSpeed, 0.0f, carRotateDamping * Time.deltaTime);
			else
				carRotater.rotationSpeed = 0.0f;
		}
		else
		{
			CustomInput.TouchInfo touch = CustomInput.GetTouch(0);
			
			// A stationary finger on a fast spin, or any touch moving less than 4 pixels, stops
			// the car.
			if ((touch.phase == TouchPhase.Stationary && Mathf.Abs(carRotater.rotationSpeed) > 10.0f) || touch.deltaPosition.magnitude < 4 )
			{	
				//car rotation interuption (if a player holds his finger for a moment after dragging it over the car to prevent
				// some car rotation - he wants it to stop rotating)
				carRotater.rotationSpeed = 0.0f;	
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				carPartRotationActive = false;
			
				//car rotation via finger swipe
				if (rotateHintVisible)
				{
					rotateHintVisible = false;
					hintGO.SetActiveRecursively(false);
				}
				
				// Speed is minus the sign of the horizontal swipe times the clamped swipe
				// distance: 20 pixels at factor 550 and 60 fps gives about 183, so a rightward
				// swipe sets -183.
				carRotater.rotationSpeed = 
					-Mathf.Sign(touch.deltaPosition.x) * 
					Mathf.Clamp(touch.deltaPosition.magnitude * touchRotateSpeedFactor * Time.deltaTime, 0.0f, carMaxRotateSpeed);
			}
			else
			{
				//car rotation damping
				if (Mathf.Abs(carRotater.rotationSpeed) > 10.0f)
					carRotater.rotationSpeed = Mathf.Lerp(carRotater.rotationSpeed, 0.0f, this.carRotateDamping * Time.deltaTime);		
			}
		}
	}
	#endregion

	// Change car functions
	public static void getNextCar() { selectedCar = Menu3D.myCarsSlotInfo.getNextCar(selectedCar); }
	/// <summary>
	/// These only replace the static selectedCar; Start reads it, so the change shows the next time
	/// Start runs.
	/// </summary>
	public static void getPreviousCar() { selectedCar = Menu3D.myCarsSlotInfo.getPreviousCar(selectedCar); }
	public static void getNextFavorite() { selectedCar = Menu3D.myCarsSlotInfo.getNextFavoriteCar(selectedCar); }
	public static void getPreviousFavorite() { selectedCar = Menu3D.myCarsSlotInfo.getPreviousFavoriteCar(selectedCar); }

	/// <summary>
	/// Acts like an exit tap unless an exit is running, the exit button is hidden, a modal dialog
	/// is open or a level is loading.
	/// </summary>
	private void OnDeviceBackButtonPressed()
	{
		if (exitButtonPressed || !guiButtons[0].gameObject.active || ModalDialogWindow.modalWindowStack.Count > 0 || Application.isLoadingLevel)
			return;
		
		EventButtonsGuiTouchEnded(guiButtons[0]);
	}
}
