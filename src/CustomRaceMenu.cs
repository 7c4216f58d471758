/*
 * Runs the custom race menu: sub-windows for car, track, difficulty and favorites, created lazily
 * from a prefab and cached in static fields until OnDestroy clears them. GuiManager passes each
 * ended touch to OnButtonTouchEnded, which branches on the button name. Arrows and horizontal
 * swipes of more than 20 units cycle the car, track or favorite, and each change reloads that
 * picture. A locked car or track starts a ThreeIAP purchase, and BuyItemSuccess then re-reads the
 * lock flags from PlayerPrefs. Picking a difficulty runs jumpToRace, which writes Globals,
 * destroys the menu and either hands the race to carManagerInst or loads the level through the
 * Race asset bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomRaceMenu : MonoBehaviour {
	/// <summary>
	/// Static so it can be read without an instance; Start resets it to false.
	/// </summary>
	public static bool isMenuOpened;
	public Camera menuCamera;                                   // camera which renders the scene behind the menu
	public GameObject raceCarSubwindow;
	public GameObject raceTrackSubwindow;
	public GameObject raceDifficultySubwindow;
	public GameObject raceFavoritesSubwindow;
	public GameObject cancelMenuButton;

	/// <summary>
	/// Saved world positions of the sub-windows, where Vector3.zero means not yet captured; the
	/// first opening records where the window sits and later openings put it back there before
	/// iTween slides it in.
	/// </summary>
	private Vector3 raceCarWindowPos;
	private Vector3 raceTrackWindowPos;
	private Vector3 raceDifficultyWindowPos;
	private Vector3 raceFavoritesWindowPos;

	/// <summary>
	/// Raised by the FavoritesCancel and CancelMenu buttons after the menu root has been hidden.
	/// </summary>
	public delegate void OnMenuCancelTouched();
	public OnMenuCancelTouched eventOnMenuCancelTouched;
	/// <summary>
	/// Raised from jumpToRace after Globals hold the new track and difficulty, and before the race
	/// is started.
	/// </summary>
	public delegate void OnRaceRestarted();
	public OnRaceRestarted eventOnRaceRestarted;

	private bool menuHidden;

	/// <summary>
	/// While true, OnButtonTouchEnded ignores every touch; FavoritesSave and jumpToRace set it, and
	/// completeButtonTouch clears it.
	/// </summary>
	[NonSerialized] public bool buttonTouched;
	/// <summary>
	/// Built-in fallback picture prefixes, indexed by carSlotIndex - 1, so carSlotIndex must be 1
	/// to 5; slot 1 uses element 0.
	/// </summary>
	private string[] myCarCars = {"car_italy1_", "car_italy2_", "car_japan1_", "car_japan2_", "car_uk1_"};
	/// <summary>
	/// Localization keys for the favorite titles, indexed by myFavoritesIndex or by a favorite
	/// car's carSlotIndex - 1.
	/// </summary>
	public static string[] myFavoriteTitles = {"FAVORITE1", "FAVORITE2", "FAVORITE3", "FAVORITE4", "FAVORITE5"};
	private string[] myCarTitles = {"ITALY1", "ITALY2", "JAPAN1", "JAPAN2", "UK1"};
	private string[] myFavoriteCars = {"favorite_car1_", "favorite_car2_", "favorite_car3_", "favorite_car4_", "favorite_car5_"};
	private int[] myCarPrefabIndexes = {1, 2, 3, 4, 5};
	/// <summary>
	/// Parallel to myTrackTitles and myTrackLocks; the purchase switch matches these exact strings,
	/// and jumpToRace maps the same index order to scene names.
	/// </summary>
	private string[] myTracks = {"tokyo_", "portoCorsa_", "london_", "radiator_"};
	private string[] myTrackTitles = {"TOKYO", "PORTO_CORSA", "LONDON", "RADIATOR"};
    /// <summary>
    /// Element 0 stays unlocked, and LoadPricePoint overwrites the other three from PlayerPrefs.
    /// </summary>
    public static bool[] myTrackLocks = {false, true, true, true};

    /// <summary>
    /// When set, jumpToRace lets this manager start the race instead of loading a level, then
    /// clears it.
    /// </summary>
    public static CustomCarManager carManagerInst = null;

	public GameObject RaceCarPicture;
	public GameObject RaceCarTitle;
	public TextMesh RaceCarSelectText;
	public GameObject RaceTrackPicture;
	public GameObject RaceTrackTitle;
	public TextMesh RaceTrackSelectText;
	public GameObject FavoritesTitle;
	public GameObject FavoritesPicture;
    public GameObject FavoriteCarIcon;
	public GameObject[] RaceDifficultyButtons;

	public int myTrackIndex;
	private int raceDifficultyIndex;
	[NonSerialized] public int myFavoritesIndex;

    /// <summary>
    /// Mirrors of the PlayerPrefs lock keys; locked until LoadPricePoint reads them.
    /// </summary>
    private static bool isLockAllCar = true;
    private static bool isLockPorto = true;
    private static bool isLockLondon = true;
    private static bool isLockRadiator = true;
    /// <summary>
    /// When true, confirming a track goes straight to the difficulty window and skips car
    /// selection.
    /// </summary>
    public static bool inMyCar = false;

	private static CustomRaceMenu customRaceMenu = null;
	/// <summary>
	/// The first read instantiates the prefab, takes the component from its children and
	/// deactivates the root, so the menu stays hidden until a caller shows it; returns null when
	/// the prefab can't be loaded.
	/// </summary>
	public static CustomRaceMenu Instance 
	{
		get
		{
			if (!customRaceMenu)
			{
				UnityEngine.Object asset = ResourcesEx.Load("Menu/Prefabs/CustomRaceMenu");
				GameObject obj = null;
				if (asset)
				{
					obj = Instantiate(asset) as GameObject;
				}
				else
				{
					return null;
				}

				customRaceMenu = obj.GetComponentInChildren<CustomRaceMenu>();
				obj.SetActive(false);
			}

			return customRaceMenu;
		}
	}

	/// <summary>
	/// Purchase callback: records the bought item (no Menu3D is left in the garage to do it),
	/// re-reads lock flags, then refreshes both pictures so the Buy/Select button state matches
	/// the new locks.
	/// </summary>
	void BuyItemSuccess(string ItemCode)
	{
		Menu3D.RecordPurchase(ItemCode);
        LoadPricePoint();
		// Reading Instance targets the cached menu, and creates one if the cache is empty.
		Instance.loadCarPicture();
		Instance.loadTrackPicture();
    }

    /// <summary>
    /// A missing key defaults to 1, meaning locked; any stored value other than 1 unlocks. Example:
    /// LockLondon = 0 gives myTrackLocks[2] = false.
    /// </summary>
    void LoadPricePoint()
    {
        isLockAllCar = PlayerPrefs.GetInt("LockCar", 1) == 1 ? true : false;
        isLockLondon = PlayerPrefs.GetInt("LockLondon", 1) == 1 ? true : false;
        isLockPorto = PlayerPrefs.GetInt("LockPorto", 1) == 1 ? true : false;
        isLockRadiator = PlayerPrefs.GetInt("LockRadiator", 1) == 1 ? true : false;

        myTrackLocks[0] = false;
        myTrackLocks[1] = isLockPorto;
        myTrackLocks[2] = isLockLondon;
        myTrackLocks[3] = isLockRadiator;
    }

	private static Transform customRaceMenuTransform = null;
	/// <summary>
	/// Caches the parent of the component, which is the prefab root; reading it forces Instance to
	/// exist, and the cancel paths hide this root.
	/// </summary>
	public static Transform InstanceTransform
	{
		get
		{
			if (!customRaceMenuTransform)
			{
				customRaceMenuTransform = Instance.transform.parent;
			}
			return customRaceMenuTransform;
		}
	}

	/// <summary>
	/// Unlike Instance, this never creates the menu.
	/// </summary>
	public static bool IsInstanceAvailable
	{
		get
		{
			return (customRaceMenu != null);
		}
	}

	void Awake() 
	{
        // LoadPricePoint must run before the two picture loads below, because they choose the buy
        // or select button state from the lock flags.
        ThreeIAPManager.purchaseSuccessfulEvent += BuyItemSuccess;
        LoadPricePoint();

		loadCarPicture();
		RaceCarTitle.active = false;
		
		// Globals.raceIndex must be 0 to 3 here, because it indexes the track arrays directly.
		myTrackIndex = Globals.raceIndex;
		loadTrackPicture();
		RaceTrackTitle.active = false;
		
		buttonTouched = false;
		
		guiManager = transform.parent.GetComponent<GuiManager>();
		// Plain assignment replaces any handler already on the GuiManager, so this menu becomes
		// its only touch receiver.
		guiManager.EventTouchEnded = OnButtonTouchEnded;

		raceTrackWindowPos = Vector3.zero;
		raceCarWindowPos = Vector3.zero;
		raceFavoritesWindowPos = Vector3.zero;
		raceDifficultyWindowPos = Vector3.zero;
	}
	
	/// <summary>
	/// Every difficulty button starts on its "_off_" texture; buttonPictureBase has three entries,
	/// so at most three buttons are supported. A raceDifficultyIndex of -1 means no difficulty has
	/// been chosen yet.
	/// </summary>
	void Start() 
	{
		if (FavoritesPicture != null)
		{
			loadFavoritePicture();
		}

		string[] buttonPictureBase = {"easy", "medium", "hard"};
		for (int i = 0; i < RaceDifficultyButtons.Length; i++)
		{
			RaceDifficultyButtons[i].renderer.material.mainTexture 
				= (Texture2D)ResourcesEx.Load("Menu/Textures/" + buttonPictureBase[i] + "_off_" + Globals.resType.ToLower());
		}
		raceDifficultyIndex = -1;

		menuHidden = false;

		isMenuOpened = false;
	}

	private GuiManager guiManager;
	/// <summary>
	/// Dispatches on sender.btnName; arrow buttons play the click sound, while swipes on a picture
	/// do not.
	/// </summary>
	private void OnButtonTouchEnded(GuiButton sender)
	{
		if (buttonTouched)
		{
			return;
		}

		// The first active touch, or null; the picture branches need it to measure how far a swipe
		// travelled.
		CustomInput.TouchInfo touch = 
            (CustomInput.touchCount > 0 ? CustomInput.GetTouch(0) : null);

        if (sender.btnName == "RaceLeft")
        {
            gameObject.audio.Play();
            CustomCarManager.getPreviousCar();
            loadCarPicture();
        }
        else if (sender.btnName == "RaceRight")
        {
            gameObject.audio.Play();
            CustomCarManager.getNextCar();
            loadCarPicture();
        }
        else if(sender.btnName == "TrackPicture")
		{
			// A drag to the right of more than 20 units goes to the previous track, a drag to the
			// left goes to the next, and anything within ±20 does nothing. Adding Length before
			// subtracting keeps the operand non-negative: from index 0, (0 + 4 - 1) % 4 = 3 wraps
			// to the last track.
			if (touch != null && touch.position.x - touch.beginPosition.x > 20.0f)
			{
				myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
				loadTrackPicture();
			}
			else if (touch != null && touch.position.x - touch.beginPosition.x < -20.0f)
			{
				myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
				loadTrackPicture();
			}
		}
		else if(sender.btnName == "TrackLeft")
		{
			gameObject.audio.Play();
			myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
			loadTrackPicture();
		}
		else if(sender.btnName == "TrackRight")
		{
			gameObject.audio.Play();
			myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
			loadTrackPicture();
		}
		else if(sender.btnName == "RaceCarPicture")
		{
			if (touch != null && touch.position.x - touch.beginPosition.x > 20.0f)
			{
                CustomCarManager.getPreviousCar();
				loadCarPicture();
			}
			else if (touch != null && touch.position.x - touch.beginPosition.x < -20.0f)
			{
                CustomCarManager.getNextCar();
				loadCarPicture();
			}
		}
		else if(sender.btnName == "RaceCarSelect") 
		{
			gameObject.audio.Play();
            // A locked car starts a purchase; BuyItemSuccess refreshes the button once the
            // purchase succeeds.
            if (CustomCarManager.selectedCar.isLocked)
            {
                ThreeIAP.purchaseProduct(Menu3D.BuyCarCode);
            }
            else
            {
                jumpToRaceDifficulty();
            }
		}
		else if(sender.btnName == "RaceTrackSelect") 
		{
			gameObject.audio.Play();
            // Chooses the product by track prefix; track 0 has no case because LoadPricePoint
            // keeps it unlocked.
            if (myTrackLocks[myTrackIndex])
            {
                switch (myTracks[myTrackIndex])
                {
                    case "portoCorsa_":
                        ThreeIAP.purchaseProduct(Menu3D.PortoCode);
                        break;
                    case "london_":
                        ThreeIAP.purchaseProduct(Menu3D.LondonCode);
                        break;
                    case "radiator_":
                        ThreeIAP.purchaseProduct(Menu3D.RadiatorCode);
                        break;
                }
            }
            else
            {
                if (inMyCar)
                {
                    jumpToRaceDifficulty();
                }
                else
                {
                    jumpToRaceCarSelect();
                }
            }
		}
		else if(sender.btnName == "DifficultyEasy")
		{
			gameObject.audio.Play();
			// Button indexes 0, 1 and 2 become Globals.selectedRaceDifficulty in jumpToRace.
			selectRaceDifficulty(0);
		}
		else if(sender.btnName == "DifficultyNormal")
		{
			gameObject.audio.Play();
			selectRaceDifficulty(1);
		}
		else if(sender.btnName == "DifficultyHard")
		{
			gameObject.audio.Play();
			selectRaceDifficulty(2);
		}
		else if(sender.btnName == "FavoritesPicture")
		{
			if (touch != null && touch.position.x - touch.beginPosition.x > 20.0f)
			{
				myFavoritesIndex = (myFavoritesIndex + myFavoriteCars.Length - 1) % myFavoriteCars.Length;
				loadFavoritePicture();
			}
			else if (touch != null && touch.position.x - touch.beginPosition.x < -20.0f)
			{
				myFavoritesIndex = (myFavoritesIndex + 1) % myFavoriteCars.Length;
				loadFavoritePicture();
			}
		}
		else if(sender.btnName == "FavoritesLeft")
		{
			gameObject.audio.Play();
			myFavoritesIndex = (myFavoritesIndex + myFavoriteCars.Length - 1) % myFavoriteCars.Length;
			loadFavoritePicture();
		}
		else if(sender.btnName == "FavoritesRight")
		{
			gameObject.audio.Play();
			myFavoritesIndex = (myFavoritesIndex + 1) % myFavoriteCars.Length;
			loadFavoritePicture();
		}
		else if(sender.btnName == "FavoritesSave")
		{
			// Blocks further input while the CustomCarManager coroutine saves; input stays blocked
			// until completeButtonTouch is called.
			buttonTouched = true;
			CustomCarManager carMgr = GameObject.Find("CustomCarManager").GetComponent<CustomCarManager>();
			carMgr.audio.PlayOneShot(carMgr.sndButton);
			carMgr.StartCoroutine(carMgr.saveToFavorites());
		}
		else if(sender.btnName == "FavoritesCancel") 
		{
			CustomCarManager carMgr = GameObject.Find("CustomCarManager").GetComponent<CustomCarManager>();
			carMgr.audio.PlayOneShot(carMgr.sndButton);
			// Uses the static cache directly, so InstanceTransform must have been read beforehand
			// for the cache to be filled.
			customRaceMenuTransform.gameObject.SetActiveRecursively(false);
			if (eventOnMenuCancelTouched != null)
			{
				eventOnMenuCancelTouched();
			}
		}
		else if(sender.btnName == "CancelMenu")
		{
			// Stops iTween animations on the menu root object before the whole menu is hidden.
			iTween.Stop(customRaceMenuTransform.gameObject);
			customRaceMenuTransform.gameObject.SetActiveRecursively(false);
            if (eventOnMenuCancelTouched != null)
            {
                eventOnMenuCancelTouched();
            }
		}
	}
	
	/// <summary>
	/// Hides only the favorites window, then lets CustomCarManager run its close coroutine.
	/// </summary>
	public void hideFavoritesMenu()
	{
		raceFavoritesSubwindow.SetActiveRecursively(false);
		StartCoroutine(GameObject.Find("CustomCarManager").GetComponent<CustomCarManager>().OnCloseFavoritesSubWindow());
	}

	/// <summary>
	/// A negative index is ignored; any other value is stored and starts the race.
	/// </summary>
	public void selectRaceDifficulty(int index)
	{
		if (index >= 0)
		{
			raceDifficultyIndex = index;
            StartCoroutine(jumpToRace());
		}
	}
	
	/// <summary>
	/// Favorite slots are 1-based on disk and in PlayerPrefs, so index 0 reads "favorites_" +
	/// carConfigName + "1.png". If the slot is marked but the file is missing, the placeholder is
	/// shown, FavoriteIndex is set to -1 and the slot info is rebuilt, so the slot counts as empty
	/// afterwards.
	/// </summary>
	public void loadFavoritePicture()
	{
		// The old texture is captured before the swap so it can be released once the new one is
		// assigned.
		Texture favoritePictureUnload = FavoritesPicture.renderer.material.mainTexture;

		if (!Menu3D.myCarsSlotInfo.favoriteSlotExists(myFavoritesIndex + 1))
		{
			FavoritesPicture.renderer.material.mainTexture = (Texture2D)ResourcesEx.Load("Menu/Textures/" + CustomCarUtils.emptyCustomCarName);
		}
		else
		{
			string myCarFilename = Application.persistentDataPath + "/customcars/favorites_" + CustomCarUtils.carConfigName + (myFavoritesIndex + 1).ToString() + ".png";
			
			Texture2D myTPicture = Globals.LoadTextureFromFile(myCarFilename);
			
			if (myTPicture == null)
			{
				FavoritesPicture.renderer.material.mainTexture = (Texture2D)ResourcesEx.Load("Menu/Textures/" + CustomCarUtils.emptyCustomCarName);
                PlayerPrefs.SetInt("FavoriteIndex" + (myFavoritesIndex + 1), -1);
                Menu3D.myCarsSlotInfo.rebuildFromPlayerPrefs();
			}
			else
			{
				FavoritesPicture.renderer.material.mainTexture = myTPicture;

				curFavoriteCarPicture = myTPicture;
			}
		}
		
		// Only textures whose names contain "thumb" or "favorites" are destroyed here; other
		// textures are left alone.
		if (favoritePictureUnload)
		{
			if (favoritePictureUnload.name.Contains("thumb") || favoritePictureUnload.name.Contains("favorites"))
			{
				DestroyImmediate(favoritePictureUnload, false);
				Resources.UnloadUnusedAssets();
			}
		}
		
		LocalizableText favTitleText = FavoritesTitle.GetComponent<LocalizableText>();
		favTitleText.keyText = myFavoriteTitles[myFavoritesIndex];

		// updateText runs in both branches; a title that was inactive is kept inactive after the
		// update.
		if (FavoritesTitle.gameObject.active)
		{
			favTitleText.updateText();
		}
		else
		{
			favTitleText.updateText();
			FavoritesTitle.gameObject.active = false;
		}
	}

    /// <summary>
    /// Sets the button and its label from the lock state, loads the thumbnail of the selected car
    /// from disk, falls back to a built-in texture, releases the previous dynamic texture, and
    /// updates the title, its offset and the favorite icon. Returns without change when no car is
    /// selected.
    /// </summary>
    public void loadCarPicture()
	{
		Texture2D myTPicture = null;

        if (CustomCarManager.selectedCar == null) return;

        // The button material belongs to the parent of the label text.
        Material subWindowBtn = RaceCarSelectText.transform.parent.GetComponent<MeshRenderer>().material;
        if (CustomCarManager.selectedCar.isLocked)
        {
            subWindowBtn.SetTexture("_MainTex", Menu3D.BuyTexture);
            RaceCarSelectText.text = "购买";
        }
        else
        {
            subWindowBtn.SetTexture("_MainTex", Menu3D.NorTexture);
            RaceCarSelectText.text = "选择";
        }
        
		// Normal cars read thumb_ files and favorites read favorites_ files, with carSlotIndex
		// appended: slot 2 gives ".../customcars/thumb_" + carConfigName + "2.png".
		if (!CustomCarManager.selectedCar.isFavorite)	// normal
		{
			myTPicture = Globals.LoadTextureFromFile(
				Application.persistentDataPath + "/customcars/thumb_" + CustomCarUtils.carConfigName 
				+ CustomCarManager.selectedCar.carSlotIndex + ".png");
		}
		else 
		{
			myTPicture = Globals.LoadTextureFromFile(
				Application.persistentDataPath + "/customcars/favorites_" + CustomCarUtils.carConfigName
				+ CustomCarManager.selectedCar.carSlotIndex + ".png");
		}

		Texture RaceCarPictureUnload = RaceCarPicture.renderer.material.mainTexture;

		if (myTPicture != null)
		{
			curRaceCarPicture = myTPicture;
			RaceCarPicture.renderer.material.mainTexture = myTPicture;
		}
		else
		{
			// A normal car falls back to its built-in picture, myCarCars[slot - 1] plus the
			// lower-cased resType. A favorite falls back to a generic picture, and its PlayerPrefs
			// entry is cleared so the slot counts as empty.
			if (!CustomCarManager.selectedCar.isFavorite)
			{
				RaceCarPicture.renderer.material.mainTexture 
					= (Texture2D)ResourcesEx.Load("Menu/Textures/" + myCarCars[CustomCarManager.selectedCar.carSlotIndex - 1] + Globals.resType.ToLower());
			}
			else
			{
				RaceCarPicture.renderer.material.mainTexture 
					= (Texture2D)ResourcesEx.Load("Menu/Textures/thumb_customCar2a");
                PlayerPrefs.SetInt("FavoriteIndex" + CustomCarManager.selectedCar.carSlotIndex, -1);
                Menu3D.myCarsSlotInfo.rebuildFromPlayerPrefs();
			}
		}

		if (RaceCarPictureUnload)
		{
			if (RaceCarPictureUnload.name.Contains("thumb") || RaceCarPictureUnload.name.Contains("favorites"))	// dynamically loaded picture 
			{
				DestroyImmediate(RaceCarPictureUnload, false);
				Resources.UnloadUnusedAssets();
			}
		}

		LocalizableText raceCarText = RaceCarTitle.GetComponent<LocalizableText>();
		if (CustomCarManager.selectedCar.isFavorite)
		{
			raceCarText.keyText = myFavoriteTitles[CustomCarManager.selectedCar.carSlotIndex - 1];
		}
		else
		{
			raceCarText.keyText = myCarTitles[CustomCarManager.selectedCar.carSlotIndex - 1];
		}

        raceCarText.updateText();

        // Favorite titles sit at x = -1 and others at 0; x is set on every call, so switching
        // between kinds resets it.
        if (CustomCarManager.selectedCar.isFavorite)
        {
            Vector3 favTitlePos = RaceCarTitle.transform.localPosition;
            favTitlePos.x = -1.0f;
            RaceCarTitle.transform.localPosition = favTitlePos;
        }
        else
        {
            Vector3 favTitlePos = RaceCarTitle.transform.localPosition;
            favTitlePos.x = 0.0f;
            RaceCarTitle.transform.localPosition = favTitlePos;
        }

		if (FavoriteCarIcon != null)
		{
			if (!CustomCarManager.selectedCar.isFavorite)
			{
				FavoriteCarIcon.active = false;
			}
			else
			{
				FavoriteCarIcon.active = true;
			}
		}

		Resources.UnloadUnusedAssets();
    }
	
	/// <summary>
	/// Always loads the "hd" track picture from Resources, so unlike the car picture it is never
	/// destroyed here; the button state follows myTrackLocks.
	/// </summary>
	public void loadTrackPicture()
	{
		RaceTrackPicture.renderer.material.mainTexture 
			= (Texture2D)ResourcesEx.Load("Menu/Textures/" + myTracks[myTrackIndex] + "hd");

		LocalizableText raceTrackText = RaceTrackTitle.GetComponent<LocalizableText>();
		raceTrackText.keyText = myTrackTitles[myTrackIndex];
		raceTrackText.updateText();

        Material subWindowBtn = RaceTrackSelectText.transform.parent.GetComponent<MeshRenderer>().material;
        if (myTrackLocks[myTrackIndex])
        {
            subWindowBtn.SetTexture("_MainTex", Menu3D.BuyTexture);
            RaceTrackSelectText.text = "购买";
        }
        else
        {
            subWindowBtn.SetTexture("_MainTex", Menu3D.NorTexture);
            RaceTrackSelectText.text = "选择";
        }
	}
	
	/// <summary>
	/// The iTween oncomplete target of every sub-window slide: clears buttonTouched and asks the
	/// GuiManager to update its button bounds now that the window has stopped moving.
	/// </summary>
	public void completeButtonTouch()
	{
		buttonTouched = false;
		guiManager.UpdateButtonBounds();
	}

	public enum Submenu
	{
		None,
		RaceCar,
		RaceTrack,
		RaceDifficulty,
		RaceFavorites
	};

	/// <summary>
	/// Hides whichever sub-window is active, shows the car window at its saved position and slides
	/// it in from x = 500. The time is multiplied by timeScale so that the slide lasts about 0.5
	/// real seconds: at a timeScale of 0.5, it takes 0.25 scaled seconds.
	/// </summary>
	public void jumpToRaceCarSelect()
	{
		deactivateSubmenu(activeSubmenu);
		
		activeSubmenu = Submenu.RaceCar;
		raceCarSubwindow.SetActiveRecursively(true);
		if (FavoriteCarIcon != null)
		{
			if (!CustomCarManager.selectedCar.isFavorite)
			{
				FavoriteCarIcon.active = false;
			}
			else
			{
				FavoriteCarIcon.active = true;
			}
		}

		if (raceCarWindowPos == Vector3.zero)
		{
			raceCarWindowPos = raceCarSubwindow.transform.position;
		}
		raceCarSubwindow.transform.position = raceCarWindowPos;

		iTween.MoveFrom(raceCarSubwindow, iTween.Hash("x", 500.0f, "time", 0.5f * Time.timeScale, 
			"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
		
	}
	
	/// <summary>
	/// Same sequence as jumpToRaceCarSelect, for the difficulty window.
	/// </summary>
	public void jumpToRaceDifficulty()
	{
		deactivateSubmenu(activeSubmenu);
		
		activeSubmenu = Submenu.RaceDifficulty;
		raceDifficultySubwindow.SetActiveRecursively(true);
		
		if (raceDifficultyWindowPos == Vector3.zero)
		{
			raceDifficultyWindowPos = raceDifficultySubwindow.transform.position;
		}
		raceDifficultySubwindow.transform.position = raceDifficultyWindowPos;

		iTween.MoveFrom(raceDifficultySubwindow, iTween.Hash("x", 500.0f, "time", 0.5f * Time.timeScale, 
			"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Blocks input, shows a loading dialog only when no car manager takes over, and waits about
	/// 0.2 real seconds. It then resets timeScale, destroys the menu and writes Globals before
	/// starting the race. There is no yield after the wait, so the rest of the method runs before
	/// the deferred Destroy takes effect.
	/// </summary>
	public IEnumerator jumpToRace()
	{
		buttonTouched = true;	// disable custom car function (except loading my cars)
        if (carManagerInst == null)
        {
            ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();
        }

		yield return new WaitForSeconds(0.2f * Time.timeScale);

		// set Time unscaled to handle iTween all at once in next scene
		Time.timeScale = 1.0f;

		Destroy(gameObject);
		Destroy(menuCamera);

        Globals.selectedRaceDifficulty = raceDifficultyIndex;

		string raceName = string.Empty;
		// Maps the track index to its scene name and to Globals.raceIndex; an index outside 0 to 3
		// leaves raceName empty and raceIndex unchanged.
		if (myTrackIndex == 0)
		{
            Globals.raceIndex = 0;
			raceName = "race_tko";
		}
		else if (myTrackIndex == 1)
		{
            Globals.raceIndex = 1;
			raceName = "race_ita";
		}
		else if (myTrackIndex == 2)
		{
            Globals.raceIndex = 2;
			raceName = "race_eng";
		}
		else if (myTrackIndex == 3)
		{
            Globals.raceIndex = 3;
			raceName = "race_rs";
		}

		if (eventOnRaceRestarted != null)
		{
			eventOnRaceRestarted();
		}

		// The static field is cleared after the handoff, so a later menu takes the level-load path
		// unless it is set again. A null result from TryLoadAssetBundle means the Race bundle is
		// not available, which raises the download alarm.
		if (carManagerInst != null)
		{
			carManagerInst.StartCoroutine(carManagerInst.JumpToRace(raceName));
			carManagerInst = null;
		}
		else
		{
            if (ResourcesEx.TryLoadAssetBundle("Race", () => Application.LoadLevel(raceName)) == null)
            {
                Menu3D.AlarmAssetsUndownloaded(null);
            }
		}
	}

    /// <summary>
    /// Opens the track window as the first step; unlike the jump methods, it doesn't hide any other
    /// sub-window first.
    /// </summary>
    public void onTouchUpInsideRaceButton() 
	{
		activeSubmenu = Submenu.RaceTrack;
		raceTrackSubwindow.SetActiveRecursively(true);
		
		if (raceTrackWindowPos == Vector3.zero)
		{
			raceTrackWindowPos = raceTrackSubwindow.transform.position;
		}
		raceTrackSubwindow.transform.position = raceTrackWindowPos;

		iTween.MoveFrom(raceTrackSubwindow, iTween.Hash("x", 500.0f, "time", 0.5f * Time.timeScale, 
			"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Opens the favorites window with the same position capture and slide-in as the track window.
	/// </summary>
	public void onTouchUpInsideFavoritesButton()
	{
		activeSubmenu = Submenu.RaceFavorites;
		raceFavoritesSubwindow.SetActiveRecursively(true);
		
		if (raceFavoritesWindowPos == Vector3.zero)
		{
			raceFavoritesWindowPos = raceFavoritesSubwindow.transform.position;
		}
		raceFavoritesSubwindow.transform.position = raceFavoritesWindowPos;
		
		iTween.MoveFrom(raceFavoritesSubwindow, iTween.Hash("x", 500.0f, "time", 0.5f * Time.timeScale, 
			"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Hides the window for the car, track or difficulty submenu; RaceFavorites and None hide
	/// nothing. activeSubmenu is reset to None in every case.
	/// </summary>
	public void deactivateSubmenu(Submenu submenu)
	{
		switch(submenu)
		{
		case Submenu.RaceCar:
			raceCarSubwindow.SetActiveRecursively(false);
			submenu = Submenu.None;
			break;
		case Submenu.RaceTrack:
			raceTrackSubwindow.SetActiveRecursively(false);
			submenu = Submenu.None;
			break;
		case Submenu.RaceDifficulty:
			raceDifficultySubwindow.SetActiveRecursively(false);
			submenu = Submenu.None;
			break;
		}
		activeSubmenu = Submenu.None;
	}

	[NonSerialized]
	public Submenu activeSubmenu = Submenu.None;
	/// <summary>
	/// The last textures loaded from disk, kept so OnDestroy can destroy them.
	/// </summary>
	private Texture2D curRaceCarPicture;
	private Texture2D curFavoriteCarPicture;

	/// <summary>
	/// Clears the static caches so the next read of Instance creates a fresh menu. Each dynamic
	/// texture is detached from its material before it is destroyed, and unused assets are unloaded
	/// at the end.
	/// </summary>
	public void OnDestroy()
	{
		customRaceMenu = null;
		customRaceMenuTransform = null;

		if (FavoritesPicture && FavoritesPicture.renderer 
			&& FavoritesPicture.renderer.material) 
		{
			FavoritesPicture.renderer.material.mainTexture = null;
		}

		if (curFavoriteCarPicture)
		{
			if (curFavoriteCarPicture.name.Contains("thumb") || curFavoriteCarPicture.name.Contains("favorites"))
			{
				Destroy(curFavoriteCarPicture);
			}
		}

		if (RaceCarPicture && RaceCarPicture.renderer 
			&& RaceCarPicture.renderer.material)  
		{
			RaceCarPicture.renderer.material.mainTexture = null;
		}

		if (curRaceCarPicture)
		{
			if (curRaceCarPicture.name.Contains("thumb") || curRaceCarPicture.name.Contains("favorites"))
			{
				Destroy(curRaceCarPicture);
			}
		}
		Resources.UnloadUnusedAssets();
	}

}
