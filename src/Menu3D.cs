/*
 * Runs the persistent 3D main menu. It slides in and out on logo taps, keeps at most one submenu
 * panel open (pages, read options, language, car, race steps, info), and hands off to the garage,
 * favorites and race scenes or to the eBook navigation. Update raycasts touch 0 against the Menu
 * layer and dispatches on the hit object's name, gated by menuHidden, buttonTouched and
 * ignoreTouch. Unlock state for cars, tracks and the book lives in PlayerPrefs: purchase callbacks
 * write it and InitPricePoint reads it back into fields. A static instance plus DontDestroyOnLoad
 * keeps one menu across story scenes, while recording runs as a chain of coroutines that drive the
 * recording window and mark recorded pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu3D : MonoBehaviour
{

	/* -------------------------------------------------------------------------------- */
	
	
	#region Public vars
	
	public static bool isMenuOpened;
	/// <summary>
	/// Static mirror of the music setting. toggleMusic writes it together with the MusicOn pref,
	/// and closing the recording menu restarts background music only when it is true.
	/// </summary>
	public static bool musicOn;

	/// <summary>
	/// Last address that subscribed successfully. It is static, so it outlives menu rebuilds, and
	/// submitSubscribeMailAdress uses it to refuse a second submission of the same address.
	/// </summary>
	public static string lastSubscribedUserMail = String.Empty;
	
	/// <summary>
	/// Which submenu panel is open. activeSubmenu holds one value at a time, and deactivateSubmenu
	/// maps each value to the window it hides; Scene and Max_Submenus have no window there.
	/// </summary>
	public enum Submenu
	{
		None = 0,
		Pages,
		Read,
		Language,
		MyCar,
		RaceCar,
		RaceTrack,
		RaceDifficulty,
		Info,
		MyCarLocked,
		RaceLocked,
		Scene,
		Max_Submenus
	};
	
	/// <summary>
	/// Static, so it keeps its value across menu instances; Awake puts it back to None for each new
	/// menu.
	/// </summary>
	public static Submenu activeSubmenu = Submenu.None;
	
	/// <summary>
	/// Set while the no-microphone warning is on screen and cleared when it is dismissed. While it
	/// is true, a record tap goes straight to PrepareRecording instead of showing the warning
	/// again.
	/// </summary>
	public static bool RecordingWarningShown = false;	
	
	/// <summary>
	/// Overwritten in Start from the Language pref, which defaults to Chinese, so the inspector
	/// value is not what setLanguage receives.
	/// </summary>
	public SystemLanguage defaultLanguaje = SystemLanguage.English;
	
	/// <summary>
	/// Used both for touch raycasts and as the camera every modal dialog is created for; it
	/// survives scene loads through DontDestroyOnLoad and is destroyed alongside the menu.
	/// </summary>
	public Camera menuCamera;
	
	/// <summary>
	/// Submenu windows. Awake shifts each one horizontally by the same distance its button moved
	/// under aspect scaling, so a panel stays lined up with the button that opens it.
	/// </summary>
	public GameObject pagesSubwindow;
	public GameObject readSubwindow;
	public GameObject languageSubwindow;
	public GameObject mycarSubwindow;
	public GameObject raceCarSubwindow;
	public GameObject raceTrackSubwindow;
	public GameObject infoSubwindow;
	public GameObject infoIphoneSubwindow;
	public GameObject myCarLockedSubwindow;
	public GameObject raceLockedSubwindow;
	
	public GameObject raceDifficultySubwindow;
	
	/// <summary>
	/// Sits outside the menu hierarchy, so Awake marks it DontDestroyOnLoad on its own, and each
	/// handler that leaves the menu destroys it next to the menu object.
	/// </summary>
	public GameObject recordingSubwindow;

	public GameObject languageButton;
	public GameObject musicButton;
	public GameObject raceButton;
	public GameObject myCarButton;
	public GameObject infoButton;
	public GameObject pagesButton;
	public GameObject readButton;
	
	/// <summary>
	/// The grey logo shows while the menu is collapsed and the colour one while it is open.
	/// DisableMainMenu hides both during recording and uses that both-hidden state to detect that
	/// recording already took the menu away.
	/// </summary>
	public GameObject logoGrey;
	public GameObject logoColor;
	
	public GameObject recordNextScene;
	public GameObject recordPrevScene;
	public GameObject recordExit;
	public GameObject recordExitLabel;
	
	/// <summary>
	/// Only some SD info prefabs contain a Banners child; Awake fills this when one is found, and
	/// selectIphoneInfo shows it for tab 2.
	/// </summary>
	public GameObject iPhoneBannersContainer;
	
	/// <summary>
	/// Replaced in Awake by objects instantiated from resources, then kept across scene loads and
	/// destroyed on each exit together with the menu.
	/// </summary>
	public GameObject audioRecorderEventListener;
	public GameObject audioRecorderManager;
	
	/// <summary>
	/// Static slot list. Awake rebuilds it from PlayerPrefs and selects slot 0; loadMyCarPicture
	/// rebuilds it again when a favorite picture turns out to be gone.
	/// </summary>
	public static CarSlotInfosContainer myCarsSlotInfo = new CarSlotInfosContainer();
	
	/// <summary>
	/// Texture name prefixes indexed by carSlotIndex - 1, so slots are 1-based. loadMyCarPicture
	/// appends the lower-cased resolution type, e.g. slot 3 with resType HD loads
	/// Menu/Textures/car_japan1_hd.
	/// </summary>
	private static string[] myCarCars = new string[] {
			"car_italy1_",
			"car_italy2_",
			"car_japan1_",
			"car_japan2_",
			"car_uk1_"
	};
	
	
	/// <summary>
	/// Found by name in Awake. toggleMusic returns early when it is missing, but still saves the
	/// music setting.
	/// </summary>
	[NonSerialized] public GameObject musicObject;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Hidden vars
	
	[HideInInspector] public bool menuHidden;
	/// <summary>
	/// Input lock. It is true while a menu slide, modal dialog, scene switch or recording step is
	/// in progress; Update ignores menu buttons while it is set, and completeButtonTouch, the
	/// dialog handlers and the recording coroutines clear it again.
	/// </summary>
	[NonSerialized] public bool buttonTouched = false;
	/// <summary>
	/// Both flags are recomputed each time the menu opens, from the UnlockIdx pref; they decide
	/// whether the race and car buttons open their real panels or the locked panels.
	/// </summary>
	private bool raceButtonDisabled;
	private bool myCarButtonDisabled;
	/// <summary>
	/// Blocks the recording-window buttons and the back key while a recording is starting or being
	/// saved; activateRecordingTouch clears it.
	/// </summary>
	private bool ignoreTouch;
	/// <summary>
	/// Flipped on each Escape press, so presses alternate between being handled and only resetting
	/// the flag.
	/// </summary>
	private bool backKeyDown;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Ebook options vars
	
	private bool[] readOptions;
	
	/// <summary>
	/// Checkmark objects. Their renderer's enabled state is the visible toggle value, and Update
	/// passes its inverse to the matching handler when the option is tapped.
	/// </summary>
	public GameObject readOn;
	public GameObject autoFlipOn;
	public GameObject youngOn;
	
	/// <summary>
	/// The record-mode button and its two looks; onTouchUpInsideReadButton forces the on look each
	/// time the read panel opens.
	/// </summary>
	public GameObject recordMode;
	public GameObject recordModeOff;
	public GameObject recordModeOn;
	
	/// <summary>
	/// Controls of the recording window. RecordingMenuContentsActive shows them while idle and
	/// swaps them for recordingLabel while a recording runs.
	/// </summary>
	public GameObject recordScene;
	public GameObject recordSceneLabel;
	public GameObject recordNextLabel;
	public GameObject recordPrevLabel;
	
	/// <summary>
	/// Checkmark for the use-recording option, kept in step with readOptions[3] and the
	/// UseRecording pref.
	/// </summary>
	public GameObject useRecordingOn;
	
	public GameObject recordingLabel;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Race menu vars
	
		public GameObject RaceCarPicture;
		public GameObject RaceCarTitle;
		public TextMesh RaceCarSelectText;
		public GameObject RaceCarFavTitle;
		public GameObject RaceTrackPicture;
		public GameObject RaceTrackTitle;
		public GameObject favoritesIconRace;
		public GameObject favoritesIconCar;
		
		/// <summary>
		/// Start pairs index i with resourceNames[i] (easy, medium, hard) when it loads their off
		/// textures, so the array holds at most three buttons in that order.
		/// </summary>
		public GameObject[] RaceDifficultyButtons;
		
		/// <summary>
		/// Localization keys for car slots 1 to 5, indexed by carSlotIndex - 1. myFavoriteTitles
		/// does the same for favorite slots, and loadMyCarPicture picks between them by isFavorite.
		/// </summary>
		private string[] myCarTitles = new string[] {
			"ITALY1",
			"ITALY2",
			"JAPAN1",
			"JAPAN2",
			"UK1"
		};
		
		private string[] myFavoriteTitles = new string[] {
			"FAVORITE1",
			"FAVORITE2",
			"FAVORITE3",
			"FAVORITE4",
			"FAVORITE5"
		};
		
		/// <summary>
		/// Track texture prefixes. myTrackIndex indexes this, myTrackLocks and myTrackTitles in
		/// parallel, and jumpToRace maps the same indices 0 to 3 to four race scenes.
		/// </summary>
		private string[] myTracks = new string[] {
			"tokyo_",
			"portoCorsa_",
			"london_",
			"radiator_"
		};
	
		/// <summary>
		/// Index 0 stays unlocked; InitPricePoint refreshes indices 1 to 3 from the Porto, London
		/// and Radiator unlock prefs.
		/// </summary>
		private bool[] myTrackLocks = new bool[] {
			false,
			true,
			true,
			true
		};
		
		private string[] myTrackTitles = new string[] {
			"TOKYO",
			"PORTO_CORSA",
			"LONDON",
			"RADIATOR"
		};
		
		/// <summary>
		/// When true, the race panels play spoken prompts through raceLocution at each step.
		/// onTouchUpInsideLogoButton clears it on every open or close.
		/// </summary>
		[HideInInspector] public bool raceFromStory;
		[HideInInspector] public AudioSource raceLocution;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region My car menu vars
	
		public GameObject MyCarPicture;
		public GameObject MyCarTitle;
		public GameObject MySelectTitle;
		public GameObject MyCarFavTitle;
		/// <summary>
		/// Last car picture loaded from disk. OnDestroy destroys it only when its name contains
		/// thumb or favorites.
		/// </summary>
		Texture2D curRaceCarPicture = null;
		
		/// <summary>
		/// Every item starts locked until InitPricePoint reads PlayerPrefs, where 1 or a missing
		/// key means locked and 0 means bought.
		/// </summary>
		private bool isLockAllCar = true;
		private bool isLockPorto = true;
		private bool isLockLondon = true;
		private bool isLockRadiator = true;
		
		private bool isLockBook = true;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Pages vars
	
		public int myTrackIndex = 0;
		public TextMesh myTrackSelectedTitle;
		/// <summary>
		/// -1 until a difficulty button is tapped; jumpToRace copies it to
		/// Globals.selectedRaceDifficulty.
		/// </summary>
		private int raceDifficultyIndex;
		
		/// <summary>
		/// Link opened if the user confirms the link warning. Each caller sets it right before
		/// CreateModalWindowLinkWarning, and OnLinkExitContinue follows it.
		/// </summary>
		[NonSerialized] public LinkHolder currentLink;
	
		/// <summary>
		/// 1-based chapter shown in the pages submenu, -1 before any; chapterPageIndex is the
		/// 1-based thumbnail selected within it. jumpToStoryScene indexes storyScenes with both
		/// minus one.
		/// </summary>
		private int chapterIndex;
		private int chapterPageIndex;
		
		/// <summary>
		/// Page thumbnails of the chapter in chapterIndex, in chaptersPages order; showThumbnail
		/// reads entry number - 1 for a thumbnail named ThumbnailN.
		/// </summary>
		private List<Texture2D> pagesTextures;
		/// <summary>
		/// Thumbnail texture names per chapter. The row lengths (15, 9, 10, 4) match storyScenes
		/// row by row, so a chapter and thumbnail position map to the story scene at the same
		/// position.
		/// </summary>
		private string[][] chaptersPages = new string[][] { 
				new string[] { "_1", "00", "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12", "13" },
				new string[] { "14", "15", "16", "17", "18", "19", "20", "21", "22" },
				new string[] { "23", "24", "25", "26", "27", "28", "29", "30", "31", "32" },
				new string[] { "33", "34", "35", "36" },
			};
		/// <summary>
		/// Large preview of the selected page. Tapping it runs jumpToStoryScene, and showThumbnails
		/// gives it an overlay shader with purchaseTexture for chapters that are still locked.
		/// </summary>
		public GameObject pagesPicture;
		
		public int ChapterIndex {
			get { 
				return chapterIndex;
			}
		}
		
		public int ChapterPageIndex {
			get { 
				return chapterPageIndex;
			}
		}
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Chapter thumbnails vars
	
		private GameObject chaptersHighlight;
		
		#region Story names
	
		/// <summary>
		/// Scene names without the Scene prefix, grouped by chapter, with [0][0] being Launch. It
		/// is static so CheckSceneNeedDownloaded can use it, and stopRecording searches it to set
		/// the HasRecord chapter_page pref for the loaded level.
		/// </summary>
		private static string[][] storyScenes = new string[][] {
			new string[] {
				"Launch",
				"1_1",
				"1_2",
				"2_1",
				"2_2",
				"3_1",
				"4_1",
				"4_2",
				"5_1",
				"5_2",
				"5_3",
				"6_1",
				"7_1",
				"7_2",
				"8_1",
			},
			new string[] {
				"9_1",
				"10_1",
				"10_2",
				"11_1",
				"12_1",
				"13_1",
				"14_1",
				"15_1",
				"16_1",
			},
			new string[] {
				"17_1",
				"18_1",
				"18_2",
				"19_1",
				"19_2",
				"19_3",
				"20_1",
				"20_2",
				"20_3",
				"20_4",
			},
			new string[] {
				"21_1",
				"22_1",
				"23_1",
				"24_1",
			}
		};
	
		public string[][] StoryScenes {
			get {
				return storyScenes;
			}
		}
	
		#endregion
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Sub window positions
	
		private Vector3 languageWindowPos = Vector3.zero;
		/// <summary>
		/// Each panel's resting position, with Vector3.zero meaning not captured yet. The open
		/// handlers capture it on first use and reset the panel there before iTween.MoveFrom slides
		/// it in from x 500, so an interrupted slide cannot leave it displaced.
		/// </summary>
		private Vector3 infoWindowPos = Vector3.zero;
		private Vector3 pagesWindowPos = Vector3.zero;
		private Vector3 readWindowPos = Vector3.zero;
		private Vector3 myCarWindowPos = Vector3.zero;
		private Vector3 myCarBlockedWindowPos = Vector3.zero;
		private Vector3 raceTrackWindowPos = Vector3.zero;
		private Vector3 raceCarWindowPos = Vector3.zero;
		
		private Vector3 raceDifficultyWindowPos = Vector3.zero;
		
		private Vector3 raceBlockedWindowPos = Vector3.zero;
	
	#endregion
	
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Info submenu vars
	
		public GameObject InfoCredits;
		public GameObject InfoHelp;
		public GameObject InfoSubscribe;
		public GameObject InfoCamHelp;
		public GameObject InfoCamCredits;
		public GameObject InfoCamSubscribe;
		
		/// <summary>
		/// Assigned in setLanguage from the info cameras that remain. Update scrolls them by the
		/// finger's vertical delta and maps taps into their render size.
		/// </summary>
		private GuiAreaRenderer InfoHelpRenderer;
		private GuiAreaRenderer InfoCreditsRenderer;
		private GuiAreaRenderer InfoSubscribeRenderer;
		/// <summary>
		/// Set in Awake from a screen width of at least 1024. It picks between the HD info layout
		/// and the SD layout whose objects carry Iphone in their names.
		/// </summary>
		private bool isHD;
		
		public GameObject InfoIphoneCredits;
		public GameObject InfoIphoneHelp;
		public GameObject InfoIphoneSubscribe;
		public GameObject InfoIphoneCamHelp;
		public GameObject InfoIphoneCamCredits;
		public GameObject InfoIphoneCamSubscribe;
		
		public GameObject[] InfoIphoneButtons;
		
		/// <summary>
		/// Selected SD info tab, -1 until the info panel is first shown.
		/// </summary>
		private int iPhoneInfoIndex;
		
		public GameObject subscribeCheckbox;
		
		public GameObject subscribeSubmitOn;
		public GameObject subscribeSubmitOnText;
		public GameObject subscribeSubmitOff;
		public GameObject subscribeSubmitOffText;
		
		public GameObject subscribeEnterMailText;
		public TextMesh subscribeMailText;
	
		public GameObject InfoDlgCN;
		/// <summary>
		/// Info dialog that setLanguage activates; every language currently maps to InfoDlgCN.
		/// </summary>
		private GameObject selectedInfoDlg = null;
		
		public GameObject scrollHelp;
		public GameObject scrollCredits;
		
		public GameObject scrollHelpIphone;
		public GameObject scrollCreditsIphone;
	
		/// <summary>
		/// Full typed address; subscribeMailText may show a shortened copy of it.
		/// </summary>
		private string infoUserMail;
		private iPhoneKeyboard activeKeyboard;
		/// <summary>
		/// On the device generations and OS versions checked in Start, this flag is the only
		/// keyboard visibility signal; a plugin callback clears it when the keyboard hides.
		/// </summary>
		private bool keyboardVisible;
		/// <summary>
		/// Each dialog field holds the window its callbacks later destroy and set to null. A live
		/// dlgExitWindow also makes the back key cancel that dialog instead of opening another, and
		/// a live dlgPauseWindow stops OnApplicationPause from creating a second one.
		/// </summary>
		private ModalDialogWindow dlgWindow = null;
		private ModalDialogWindow dlgPauseWindow = null;
		private ModalDialogWindow dlgLinkWarningWindow = null;
		private ModalDialogWindow dlgExitWindow = null;
	
		/// <summary>
		/// Static, at most one at a time: AlarmAssetsUndownloaded returns early while it is set,
		/// and its button handler clears it.
		/// </summary>
		private static ModalDialogWindow alarmDialogue = null;
	
	#endregion
	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Recordings vars
	
		private bool recordingAlreadyStopped = false;
		/// <summary>
		/// Rest position of the recording window. showRecordingMenu captures it and the hide and
		/// close paths restore it, so the next slide-in starts from the right place.
		/// </summary>
		private Vector3 recordMenuPosition;
		/// <summary>
		/// Direction chosen by the previous and next buttons; onCompleteHideRecord reads it once
		/// the hide slide has finished.
		/// </summary>
		private bool movingToNextScene;
		
		/// <summary>
		/// Backgrounds for locked (buy) and unlocked (select) buttons. Awake loads them, either
		/// directly from ResourcesEx or later through its callback.
		/// </summary>
		public static Texture2D BuyTexture;
		public static Texture2D NorTexture;
		public static Texture2D purchaseTexture;
		/// <summary>
		/// Product codes shared with the store plugin. Purchases start with them, and
		/// RecordPurchase and BuyItemSuccess compare incoming codes against them.
		/// </summary>
		public static string BuyCarCode = "002";
		public static string LondonCode = "004";
		public static string PortoCode = "003";
		public static string RadiatorCode = "005";
		public static string BookPurchaseCode = "001";
		
		public static GameObject scrollHighlight;
		public static string BuyTexturePath = "Menu/Textures/select_button_no_hd";
		public static string NorTexturePath = "Menu/Textures/select_button_normal_hd";
		
		
		/// <summary>
		/// Set by the first Awake and cleared in OnDestroy; AlarmAssetsUndownloaded reaches the
		/// menu camera through it.
		/// </summary>
		private static Menu3D instance = null;

		public static Menu3D Instance
		{
			get {
				return instance;
			}
		}
		
		public bool KeyboardVisible {
			get {
				return keyboardVisible;
			}
			set {
				keyboardVisible = value;
			}
		}
		
		/// <summary>
		/// Reads the five unlock prefs into fields and refreshes the track lock table. It runs
		/// after each purchase and on each logo tap, so an unlock recorded elsewhere shows the next
		/// time the menu opens.
		/// </summary>
		private void InitPricePoint()
		{
			
			isLockAllCar = PlayerPrefs.GetInt("LockCar", 1) == 1 ? true : false;
			isLockLondon = PlayerPrefs.GetInt("LockLondon", 1) == 1 ? true : false;
			isLockPorto = PlayerPrefs.GetInt("LockPorto", 1) == 1 ? true : false;
			isLockRadiator = PlayerPrefs.GetInt("LockRadiator", 1) == 1 ? true : false;
			isLockBook = PlayerPrefs.GetInt("LockBook", 1) == 1 ? true : false;
			
			if(!isLockAllCar)
			{
				// Applied only when the car pref says unlocked; a locked pref never re-locks slots
				// already unlocked in myCarsSlotInfo.
				myCarsSlotInfo.setAllCarUnLocked();
			}
			
			// Track 0 has no product code and is forced unlocked.
			myTrackLocks[0] = false;
			myTrackLocks[1] = isLockPorto;
			myTrackLocks[2] = isLockLondon;
			myTrackLocks[3] = isLockRadiator;
			
			
		}
		
		
		/// <summary>
		/// Purchase-success handler subscribed in Awake. It saves the unlock; for the book it also
		/// restores the plain transparent shader on the preview and on chapters 2 to 4 at once. It
		/// then reloads lock state and refreshes both car and track captions, so a buy caption
		/// turns into select without reopening the panel.
		/// </summary>
		public void BuyItemSuccess(string ItemCode)
		{
			
			Debug.Log("买到的道具编号是 :" + ItemCode);
						
			RecordPurchase(ItemCode);
			if (ItemCode == BookPurchaseCode)
			{
					
					pagesPicture.renderer.material.shader = Shader.Find("Unlit/Transparent");
				
					// Chapter 1 is never locked, so these three buttons are the only ones
					// onTouchUpInsidePagesButton greys out.
					string[] chaptersURL = {"Chapter2", "Chapter3", "Chapter4"};
					
					GameObject[] chapter = new GameObject[chaptersURL.Length];
				
				
				
					for(int i = 0; i < chaptersURL.Length; i++)
					{
						chapter[i] = pagesSubwindow.transform.FindChild("Submenu_Window/Chapters/"+chaptersURL[i]).gameObject;
					}
					
					for (int i = 0; i < chapter.Length; i++)
					{
						
						GameObject chapterItem = chapter[i];
						
						chapterItem.renderer.material.shader = Shader.Find("Unlit/Transparent");
						
					}
				
				

			}
				
			// Must follow RecordPurchase, because it reads back the prefs just written.
			InitPricePoint();
				
			if(Menu3D.Instance != null)
				{
					Menu3D.Instance.loadMyCarPicture (true);
					Menu3D.Instance.loadTrackPicture ();
				
			}

		}
		
		// Records a bought item's unlock in PlayerPrefs; the garage's race menu, where no Menu3D is left, calls it too.
		public static void RecordPurchase(string ItemCode)
		{
			// Writes 0, which means unlocked, to the pref matching the code; an unknown code
			// writes nothing.
			if(ItemCode == BuyCarCode)
			{
				PlayerPrefs.SetInt("LockCar", 0);
			}
			else if(ItemCode == LondonCode)
			{
				PlayerPrefs.SetInt("LockLondon", 0);
			
			}
			else if(ItemCode == PortoCode)
			{
				PlayerPrefs.SetInt("LockPorto", 0);
			} 
			else if(ItemCode == RadiatorCode)
			{
				PlayerPrefs.SetInt("LockRadiator", 0);
			} 
			else if (ItemCode == BookPurchaseCode)
			{
				PlayerPrefs.SetInt("LockBook", 0);
			}
		}
		
		/// <summary>
		/// Cancellations only log, so the item stays locked and its buy caption stays.
		/// </summary>
		public void CancelItem(string ItemCode)
		{
			Debug.Log("----------CancelCode = " + ItemCode + "-----------------");
		}
		
		/// <summary>
		/// Failures only log, leaving lock state unchanged.
		/// </summary>
		public void purchaseFailed(string ItemCode)
		{
			Debug.Log("----------unity中 purchaseFailed = " + ItemCode + "-----------------");
		}
		
		
		#endregion
	
	
	/* -------------------------------------------------------------------------------- */
	
	
		#region First time setup
		
		private void Awake() {
			// The first menu becomes the singleton. A later one only logs both objects and still
			// runs the rest of Awake, including the event subscriptions below.
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.Log("this", gameObject);
				Debug.LogError("instance", instance);
			}
			
			// Matched by removals in OnDestroy; keep the two lists in step when adding events.
			ThreeIAPManager.purchaseSuccessfulEvent += BuyItemSuccess;
			ThreeIAPManager.purchaseCancelEvent += CancelItem;
			ThreeIAPManager.purchaseFailedEvent += purchaseFailed;
			
			// ResourcesEx.Load can return the texture now or deliver it later through the
			// callback; both paths set the same static, and the try swallows a failed cast.
			BuyTexture = ResourcesEx.Load(BuyTexturePath, delegate (UnityEngine.Object obj) {
				try {
					BuyTexture = (Texture2D) obj;
				} catch (Exception) {
				}
			}) as Texture2D;
			
			
			NorTexture = ResourcesEx.Load(NorTexturePath, delegate (UnityEngine.Object obj) {
				try {
					NorTexture = (Texture2D) obj;
				} catch (Exception) {
				}
			}) as Texture2D;
			
			purchaseTexture = ResourcesEx.Load("Menu/Textures/chapters/purchase", delegate (UnityEngine.Object obj) {
				try {
					purchaseTexture = (Texture2D) obj;
				} catch (Exception) {
				}
			}) as Texture2D;
			
			// Decides the HD or SD info layout for the rest of Awake and Start.
			isHD = Globals.ScreenWidth >= 1024;
			
			// The listener can arrive now, instantiated below, or later through the callback,
			// which instantiates it there instead.
			UnityEngine.Object eventListenerObj = ResourcesEx.Load("Story/AudioRecorder/Android/AudioRecorderEventListener", delegate (UnityEngine.Object obj) {
				try {
					audioRecorderEventListener = Instantiate(obj) as GameObject;
				} catch (Exception) { }
			});
			
			if (eventListenerObj != null) {
				audioRecorderEventListener = Instantiate(eventListenerObj) as GameObject;
			}
			
			UnityEngine.Object managerObj = ResourcesEx.Load("Story/AudioRecorder/Android/AudioRecorderManager", delegate (UnityEngine.Object obj) {
				try {
					audioRecorderManager = Instantiate(obj) as GameObject;
				} catch (Exception) { }
			});
			
			if (managerObj != null) {
				audioRecorderManager = Instantiate(managerObj) as GameObject;
			}
			
			// A new menu starts with no panel open, even if a previous one left the static set.
			activeSubmenu = Submenu.None;
	
			// Slot info must be rebuilt before selectedCar is read and before loadMyCarPicture,
			// which indexes title and texture tables by the selected slot.
			myCarsSlotInfo.rebuildFromPlayerPrefs();
			CustomCarManager.selectedCar = myCarsSlotInfo[0];
			
			// -1 tells showThumbnails and showThumbnail that no chapter or page is highlighted
			// yet.
			chapterIndex = -1;
			chapterPageIndex = -1;
			pagesTextures = new List<Texture2D>();
			
			// Fills both car pictures and captions, then hides both titles until a panel needs
			// them.
			loadMyCarPicture(true);
			MyCarTitle.active = false;
			RaceCarTitle.active = false;
			
			myTrackIndex = 0;
			loadTrackPicture();
			RaceTrackTitle.active = false;
			
			musicObject = GameObject.Find("BackgroundMusic");
			
			// Sound state comes from the store plugin when it controls music, otherwise from the
			// MusicOn pref, which defaults to on. toggleMusic then writes the value back to the
			// pref in either case.
			bool musicState = false;
			if(ThreeIAP.useThirdMusicController())
			{
				
				musicState = ThreeIAP.isSound();
				
			}
			else
			{
				musicState = PlayerPrefs.GetInt ("MusicOn", 1) == 1 ? true : false;
				
			}
			
			toggleMusic(musicState);
			
			// These five objects survive scene loads together. The handlers that leave for another
			// scene (garage, favorites, race, Launch, language reload) destroy the same five.
			DontDestroyOnLoad(gameObject);
			DontDestroyOnLoad(menuCamera);
			DontDestroyOnLoad(recordingSubwindow);
			DontDestroyOnLoad(audioRecorderManager);
			DontDestroyOnLoad(audioRecorderEventListener);
			
			// Defaults: read-to-me on, auto page turn, young reader and use-recording off. Each is
			// then replaced by its pref, using the default when the key is missing.
			readOptions = new bool[] {
				true,
				false,
				false,
				false
			};
			
			readOptions[0] = PlayerPrefs.GetInt("ReadToMe", readOptions[0] ? 1 : 0) == 1 ? true : false;
			readOptions[1] = PlayerPrefs.GetInt("AutoTurnPages", readOptions[1] ? 1 : 0) == 1 ? true : false;
			readOptions[2] = PlayerPrefs.GetInt("YoungReader", readOptions[2] ? 1 : 0) == 1 ? true : false;
			// The assignment happens inside the condition: readOptions[3] always gets the pref,
			// but eBookSystem.useRecording is only set when that value is true.
			if (readOptions[3] = PlayerPrefs.GetInt("UseRecording", readOptions[3] ? 1 : 0) == 1 ? true : false) {
				eBookSystem.useRecording = readOptions[3];
			}
			
			// Buttons are laid out for a 1.5 width to height ratio. Each x is scaled by ratio /
			// 1.5, e.g. a 16:9 screen (about 1.78) moves a button at x 2 to about 2.37; the two
			// logos use 1.49 or 1.47 instead.
			float ratio = (float)Globals.ScreenWidth / (float)Globals.ScreenHeight;
			GameObject[] buttons = {
				logoGrey,
				logoColor,
				infoButton, languageButton, musicButton, myCarButton, pagesButton, raceButton, readButton
			};
			
			// Original x positions are recorded before scaling, so the panel shifts at the end of
			// Awake can use how far each button moved.
			float infoX = infoButton.transform.position.x;
			float langX = languageButton.transform.position.x;
			float myCarX = myCarButton.transform.position.x;
			float pagesX = pagesButton.transform.position.x;
			float raceX = raceButton.transform.position.x;
			float readX = readButton.transform.position.x;
			
			for (int i = 0; i < buttons.Length; i++) {
				repositionButton(buttons[i], ratio, i < 2 ? (ratio <= 1.5f ? 1.49f : 1.47f) : 1.5f);
			}
			
			// HD only: the credits camera inside InfoDlgCN is replaced by the _cn prefab variant,
			// which renders the same credits content.
			if (isHD) {
				
				Transform[] destroy = {
					InfoDlgCN.transform,
				};
				String[] newCameras = {
					"_cn",
				};
				
				for (int i = 0; i < destroy.Length; i++) {
					// DestroyImmediate rather than Destroy, so the Find by the same name further
					// down returns the new camera and not the old one.
					DestroyImmediate (destroy [i].Find ("GuiAreaCreditsCamera").gameObject, false);
				}
				
				for (int i = 0; i < newCameras.Length; i++) {
					Transform newCam = (Instantiate (ResourcesEx.Load("Menu/Prefabs/Android/GuiAreaCreditsCamera" + newCameras [i])) as GameObject).transform;
					GameObject newCre = destroy [i].Find ("GuiAreaCredits").gameObject;
					// Captured before reparenting, because setting parent keeps the world position
					// and would change the local offset authored in the prefab.
					Vector3 newCamTr = newCam.localPosition;
					newCam.GetComponent<GuiAreaRenderer>().myContent = newCre;
					newCam.parent = destroy [i];
					newCam.localPosition = newCamTr;
					newCam.name = "GuiAreaCreditsCamera";
					newCam.gameObject.active = false;
				}
				
				// Field repointed to the replacement camera.
				InfoCamCredits = InfoDlgCN.transform.Find ("GuiAreaCreditsCamera").gameObject;
				
				
			}
			
			GameObject scrollSubmenu = null;
			
			//Creation of Info submenu
			Destroy (infoSubwindow);
			// Both inspector info windows are discarded and rebuilt from a store-specific and
			// resolution-specific prefab.
			Destroy (infoIphoneSubwindow);
			
			infoSubwindow = null;
			infoIphoneSubwindow = null;
			
			if (isHD) {
				//Info definition
				
				if (Globals.targetAndroidStore == EnumAndroidTargetStore.ANDROID_STORE) {
					scrollSubmenu = Instantiate (Resources.Load ("Menu/Prefabs/Android/Submenu_Info_Android_HD")) as GameObject;
				} else if (Globals.targetAndroidStore == EnumAndroidTargetStore.SAMSUNG_STORE) {
					scrollSubmenu = Instantiate (Resources.Load ("Menu/Prefabs/Android/Submenu_Info_SamsungAndroid_HD")) as GameObject;
				}
				
				// Scroll bars are found inside the new prefab; setLanguage later binds them to the
				// info renderers.
				scrollCredits = scrollSubmenu.transform.Find ("Submenu_Window/Credits/ScrollBarCredits").gameObject;
				scrollHelp = scrollSubmenu.transform.Find ("Submenu_Window/Help/ScrollBarHelp").gameObject;
				
				// Local position is saved before reparenting and restored after, so the prefab
				// keeps its authored offset under the menu.
				Vector3 scrollTransform = scrollSubmenu.transform.localPosition;
			
				infoSubwindow = scrollSubmenu;
				infoSubwindow.transform.parent = this.transform;
				infoSubwindow.transform.localPosition = scrollTransform;
				infoSubwindow.SetActiveRecursively(false);
				
				Transform InfoCred = infoSubwindow.transform.Find ("Submenu_Window/Credits");
				Transform InfoSubs = infoSubwindow.transform.Find ("Submenu_Window/Subscribe");
				Transform InfoHelpTransform = infoSubwindow.transform.Find ("Submenu_Window/Help");
				
				// Credits and subscribe taps are mapped by screen position, so their GuiButton
				// needs the menu camera to compute bounds.
				InfoCred.GetComponent<GuiButton>().guiCamera = menuCamera;
				InfoSubs.GetComponent<GuiButton>().guiCamera = menuCamera;
				
				InfoCredits = InfoCred.gameObject;
				InfoHelp = InfoHelpTransform.gameObject;
				InfoSubscribe = InfoSubs.gameObject;
				
			} else {
				//Info definition
				if (Globals.targetAndroidStore == EnumAndroidTargetStore.SAMSUNG_STORE) {
					scrollSubmenu = Instantiate (Resources.Load ("Menu/Prefabs/Android/Submenu_Info_SamsungAndroid_SD")) as GameObject;
					scrollCreditsIphone = scrollSubmenu.transform.Find ("Submenu_Window/Credits/ScrollBarCredits").gameObject;
					scrollHelpIphone = scrollSubmenu.transform.Find ("Submenu_Window/Help/ScrollBarHelp").gameObject;
					
					// The other store's SD layout has three tabs with subscribe last; the Android
					// layout has four, adding other apps as index 2. selectIphoneInfo treats the
					// last index as subscribe in both.
					InfoIphoneButtons = new GameObject[3];
					InfoIphoneButtons [0] = (scrollSubmenu.transform.Find ("Submenu_Window/ButtonHelp")).gameObject;
					InfoIphoneButtons [1] = (scrollSubmenu.transform.Find ("Submenu_Window/ButtonCredits")).gameObject;
					InfoIphoneButtons [2] = (scrollSubmenu.transform.Find ("Submenu_Window/ButtonSubscribe")).gameObject;
					
				} else if (Globals.targetAndroidStore == EnumAndroidTargetStore.ANDROID_STORE) {
					scrollSubmenu = Instantiate (Resources.Load ("Menu/Prefabs/Android/Submenu_Info_Android_SD")) as GameObject;
					scrollCreditsIphone = scrollSubmenu.transform.Find ("Submenu_Window/Credits/ScrollBarCredits").gameObject;
					scrollHelpIphone = scrollSubmenu.transform.Find ("Submenu_Window/Help/ScrollBarHelp").gameObject;
					
					InfoIphoneButtons [0] = (scrollSubmenu.transform).Find ("Submenu_Window/ButtonHelp").gameObject;
					InfoIphoneButtons [1] = (scrollSubmenu.transform).Find ("Submenu_Window/ButtonCredits").gameObject;
					InfoIphoneButtons [2] = (scrollSubmenu.transform).Find ("Submenu_Window/ButtonOtherApps").gameObject;
					InfoIphoneButtons [3] = (scrollSubmenu.transform).Find ("Submenu_Window/ButtonSubscribe").gameObject;
				}
				
				Transform banners;
				banners = scrollSubmenu.transform.Find ("Submenu_Window/Banners");
				// Present only in some SD prefabs, hence the null check.
				if (banners) {
					iPhoneBannersContainer = banners.gameObject;
				}
			
				// Same save-and-restore of local position as the HD branch.
				Vector3 scrollTransform = scrollSubmenu.transform.localPosition;
			
				infoIphoneSubwindow = scrollSubmenu;
				infoIphoneSubwindow.transform.parent = transform;
				infoIphoneSubwindow.transform.localPosition = scrollTransform;
				infoIphoneSubwindow.SetActiveRecursively(false);
				
				Transform InfoCred;
				Transform InfoSubs;
				Transform InfoHelpTransform;
				
				InfoCred = infoIphoneSubwindow.transform.Find ("Submenu_Window/Credits");
				InfoSubs = infoIphoneSubwindow.transform.Find ("Submenu_Window/Subscribe");
				InfoHelpTransform = infoIphoneSubwindow.transform.Find ("Submenu_Window/Help");
				
				
				// Same camera wiring as in the HD branch, for the SD credits and subscribe areas.
				InfoCred.GetComponent<GuiButton>().guiCamera = menuCamera;
				InfoSubs.GetComponent<GuiButton>().guiCamera = menuCamera;
				
				InfoIphoneCredits = InfoCred.gameObject;
				InfoIphoneHelp = InfoHelpTransform.gameObject;
				InfoIphoneSubscribe = InfoSubs.gameObject;
				
			}
			
			
			// Each panel moves by the distance its button moved under aspect scaling.
			// updateSubwindowPos skips null windows, which covers whichever info window was not
			// built.
			updateSubwindowPos(infoSubwindow, infoButton.transform.position.x - infoX);
			updateSubwindowPos(infoIphoneSubwindow, infoButton.transform.position.x - infoX);
			updateSubwindowPos(languageSubwindow, languageButton.transform.position.x - langX);
			updateSubwindowPos(pagesSubwindow, pagesButton.transform.position.x - pagesX);
			updateSubwindowPos(readSubwindow, readButton.transform.position.x - readX);
			updateSubwindowPos(mycarSubwindow, myCarButton.transform.position.x - myCarX);
			updateSubwindowPos(myCarLockedSubwindow, myCarButton.transform.position.x - myCarX);
			updateSubwindowPos(raceCarSubwindow, raceButton.transform.position.x - raceX);
			updateSubwindowPos(raceTrackSubwindow, raceButton.transform.position.x - raceX);
			updateSubwindowPos(raceLockedSubwindow, raceButton.transform.position.x - raceX);
			
			updateSubwindowPos(raceDifficultySubwindow, raceButton.transform.position.x - raceX);
			
			// The language button's label is drawn grey.
			languageButton.GetComponentInChildren<TextMesh>().color = Color.gray;
		}
		
		/// <summary>
		/// Moves a window along world x by xDifference; a null or destroyed window is skipped.
		/// </summary>
		private void updateSubwindowPos(GameObject subwindow, float xDifference) {
			if (!subwindow) { return; }
			Vector3 newPos = subwindow.transform.position;
			newPos.x += xDifference;
			subwindow.transform.position = newPos;
		}
		
		/// <summary>
		/// Scales world x, so a button at x 0 stays put and buttons further out spread in
		/// proportion; e.g. ratio 1.33 with desired 1.5 pulls x 3 in to about 2.67.
		/// </summary>
		private void repositionButton(GameObject theButton, float aspectRatio, float desiredRatio) {
			Vector3 buttonPos = theButton.transform.position;
			buttonPos.x *= aspectRatio / desiredRatio;
			theButton.transform.position = buttonPos;
		}
		
		/// <summary>
		/// Runs after Awake, so the info windows already exist. It picks the HD or SD info set,
		/// wires the info dialog, applies the saved language and hooks the recorder events.
		/// </summary>
		private void Start() {
			string[] resourceNames = { "easy", "medium", "hard" };
			for (int i = 0; i < RaceDifficultyButtons.Length; i++) {
				// Each difficulty button starts with its off texture for the current resolution
				// type.
				RaceDifficultyButtons[i].renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/" + resourceNames[i] + "_off_" + Globals.resType.ToLower()) as Texture2D;
			}
			// No difficulty chosen yet.
			raceDifficultyIndex = -1;

			// The menu starts collapsed; the first logo tap opens it.
			menuHidden = true;
			isMenuOpened = false;
			
			// Zero marks every panel position as not captured, so each open handler records it on
			// first use.
			languageWindowPos = Vector3.zero;
			infoWindowPos = Vector3.zero;
			pagesWindowPos = Vector3.zero;
			readWindowPos = Vector3.zero;
			myCarWindowPos = Vector3.zero;
			myCarBlockedWindowPos = Vector3.zero;
			raceTrackWindowPos = Vector3.zero;
			raceCarWindowPos = Vector3.zero;
			
			raceDifficultyWindowPos = Vector3.zero;
			
			raceBlockedWindowPos = Vector3.zero;
			
			
			// SD: the Iphone-named objects take over the generic info fields, so the rest of the
			// class works with one set of names.
			if (!isHD) {
				if (infoSubwindow)
				{
					Destroy(infoSubwindow);
				}
				
				//Credits definition
				infoSubwindow = infoIphoneSubwindow;
				InfoCredits = InfoIphoneCredits;
				InfoHelp = InfoIphoneHelp;
				InfoSubscribe = InfoIphoneSubscribe;
				
				
				// Any HD cameras are destroyed before the fields switch to the SD ones;
				// setupInfoDlg then reassigns them from InfoDlgCN.
				if (InfoCamCredits)
				{
					Destroy(InfoCamCredits);
				}
				
				if (InfoCamHelp)
				{
					Destroy(InfoCamHelp);
				}
				
				if (InfoCamSubscribe)
				{
					Destroy(InfoCamSubscribe);
				}

				InfoCamCredits = InfoIphoneCamCredits;
				InfoCamHelp = InfoIphoneCamHelp;
				InfoCamSubscribe = InfoIphoneCamSubscribe;
				
				scrollHelp = scrollHelpIphone;
				scrollCredits = scrollCreditsIphone;

			} else {
				if (infoIphoneSubwindow)
				{
					Destroy(infoIphoneSubwindow);
				}
			}
			
			// SD starts with no tab chosen, so the first info open selects help.
			if (!isHD) {
				iPhoneInfoIndex	= -1;
			}
			
			// Must run before setLanguage, which looks up the cameras that survive here.
			setupInfoDlg(InfoDlgCN);
			
			// Saved language, Chinese by default. setLanguage also wires the info renderers,
			// scroll bars and subscribe widgets, so Start calls it even without a saved choice.
			defaultLanguaje = (SystemLanguage) PlayerPrefs.GetInt("Language", (int) SystemLanguage.Chinese);
			setLanguage(defaultLanguaje);
			
			// Removed again in OnDestroy.
			AudioRecorderAndroidManager.stopRecordingFinishedEvent += this.finishRecording;
			AudioRecorderAndroidManager.startRecordingFailedEvent += this.StartRecordFailed_Android;
			AudioRecorderAndroidManager.stopRecordingFailedEvent += this.HandleRecordingError;
			
			// On these device generations with OS version 5 or later, keyboard visibility comes
			// from a plugin callback instead of the keyboard object; IsKeyboardNotActive checks
			// the same condition.
			if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen || iPhoneSettings.generation == iPhoneGeneration.iPad2Gen)
			{
				if(PluginOSControl.IsVersion5iOSOrLater())
				{
				
					PluginOSControlHandler.eventKeyboardHidden = new PluginOSControlHandler.EventKeyboardHidden(delegate(){
				    	 keyboardVisible = false;
				    });
				}
			}
		}
		
		#endregion
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Update loop

	private void OnDeviceBackButtonPressed() {
		// Nothing happens while the age gate window exists.
		if (GameObject.Find ("AgeGateWindow(Clone)") != null) {
			return;
		}
		
		// The back key is also ignored during recording transitions, while any modal other than
		// the exit dialog is up, and while a level loads.
		if (ignoreTouch
				|| (
				ModalDialogWindow.modalWindowStack.Count > 0 && !dlgExitWindow
					|| Application.isLoadingLevel)
			) {
			return;
		}
		
		// During recording, the record menu is closed at once before the exit dialog appears.
		if (eBookSystem.record) {
			StartCoroutine(onTouchUpInsideCloseRecordMenu(true));
		}
		
		// Back toggles: it opens the exit dialog, or cancels it if it is already open.
		if (!dlgExitWindow)
		{
			CreateModalWindowExit();
		}
		else
		{
			OnExitDialogCancel(null);
		}
	}
	
	/// <summary>
	/// Keeps only the camera set that matches isHD inside the dialog, stores it in the InfoCam
	/// fields and destroys the other set, then hides the dialog until setLanguage reactivates it.
	/// </summary>
	private void setupInfoDlg(GameObject dlg) {
		if (dlg != null) {
			
			if (isHD) {
				InfoCamHelp = dlg.transform.FindChild ("GuiAreaHelpCamera").gameObject;
				InfoCamCredits = dlg.transform.FindChild ("GuiAreaCreditsCamera").gameObject;
				InfoCamSubscribe = dlg.transform.FindChild ("GuiAreaSubscribeCamera").gameObject;
				
				Destroy (dlg.transform.FindChild ("GuiAreaHelpCameraIphone").gameObject);
				Destroy (dlg.transform.FindChild ("GuiAreaCreditsCameraIphone").gameObject);
				Destroy (dlg.transform.FindChild ("GuiAreaSubscribeCameraIphone").gameObject);
			} else {
				InfoCamHelp = dlg.transform.FindChild ("GuiAreaHelpCameraIphone").gameObject;
				InfoCamCredits = dlg.transform.FindChild ("GuiAreaCreditsCameraIphone").gameObject;
				InfoCamSubscribe = dlg.transform.FindChild ("GuiAreaSubscribeCameraIphone").gameObject;
				
				Destroy (dlg.transform.FindChild ("GuiAreaHelpCamera").gameObject);
				Destroy (dlg.transform.FindChild ("GuiAreaCreditsCamera").gameObject);
				Destroy (dlg.transform.FindChild ("GuiAreaSubscribeCamera").gameObject);
			}
			
			dlg.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Points a camera's GuiAreaRenderer at the object that displays its output; cameras without
	/// one are skipped.
	/// </summary>
	private void SetupInfo(GameObject _object, GameObject _camera)
	{
		GuiAreaRenderer renderer = _camera.GetComponent<GuiAreaRenderer>();
		if (renderer)
		{
			renderer.outputRenderer = _object.renderer;
		}
	}
	
	
	/// <summary>
	/// Gives the store plugin first claim on the back key; true means it consumed the press.
	/// </summary>
	private bool handleBackButtonPress()
	{
		
		bool isHandled = ThreeIAP.handleBackButtonPress();
		return isHandled;
		
	}
	
	
	private void Update() {
		
			// The first press handles back and sets backKeyDown, the next press only clears it,
			// and the press after that is handled again. The return skips touch handling for that
			// frame.
			if ((Input.GetKeyDown(KeyCode.Escape)) && !backKeyDown)
			{
				backKeyDown = true;
				if(!handleBackButtonPress())
				{
					OnDeviceBackButtonPressed();
					
				}
				
				return;
			}
			else 
				if ((Input.GetKeyDown(KeyCode.Escape)) && backKeyDown)
				{
					backKeyDown = false;
				}	
		// Only touch 0 is read.
		if (CustomInput.touchCount > 0) {
			// In the scrollable or swipeable panels a drag is processed on every moving frame, not
			// only on release, so help and credits can scroll while the finger moves.
			bool immediateTouch
				= (activeSubmenu == Submenu.Pages
						|| activeSubmenu == Submenu.MyCar
						|| activeSubmenu == Submenu.RaceCar
						|| activeSubmenu == Submenu.RaceTrack
						|| activeSubmenu == Submenu.Info) && (CustomInput.GetTouch(0).phase == TouchPhase.Moved);
			CustomInput.TouchInfo myTouch = CustomInput.GetTouch(0);
			bool touchUp = myTouch.phase == TouchPhase.Ended;
			// Despite its name this means a tap: released within 30 pixels of the start on both
			// axes. E.g. begin (100, 200) and end (120, 215) counts, end (140, 200) does not; the
			// buttons below only respond to such taps.
			bool touchCanceled = myTouch.phase == TouchPhase.Ended
				&& Mathf.Abs(myTouch.beginPosition.x - myTouch.position.x) < 30f
				&& Mathf.Abs(myTouch.beginPosition.y - myTouch.position.y) < 30f;
			
			if (touchUp || immediateTouch) {
				RaycastHit hit;
				Ray ray = menuCamera.ScreenPointToRay(myTouch.position);
				// Only colliders on the Menu layer within 256 units are hit.
				LayerMask layerMask = 1 << LayerMask.NameToLayer("Menu");
				if (Physics.Raycast(ray, out hit, 256.0f, layerMask.value)) {
					string objectName = hit.collider.gameObject.name;
					
					// Logo taps work whether the menu is open or not; they also reload unlock
					// state before toggling the menu.
					if (objectName == "LogoCyteraGrey" || objectName == "LogoCyteraColor") {
						if (!buttonTouched) {
							gameObject.audio.Play();
							buttonTouched = true;
							
							InitPricePoint();
							
							onTouchUpInsideLogoButton();
						}
					}
					
					// Recording window controls, blocked while a recording is starting or being
					// saved.
					if (!ignoreTouch) {

						if (objectName == "RecordScene") {
							// Started by name so stopRecording can end it with StopCoroutine; a
							// delay of 0 means the click sound plays first.
							StartCoroutine("startRecording", 0f);
						} else if (objectName == "RecordPrevScene") {
							onTouchUpInsideRecordPrevSceneButton();
						} else if (objectName == "RecordNextScene") {
							onTouchUpInsideRecordNextSceneButton();
						} else if (objectName == "RecordCloseMenu") {
							gameObject.audio.Play();
							StartCoroutine(onTouchUpInsideCloseRecordMenu(false));
						} else if (objectName == "RecordingLabel") {
							StartCoroutine(stopRecording(false));
						}
					}
					
					// Thumbnails and the help and credits views react to drags as well as taps.
					if (!menuHidden && !buttonTouched) {
						if (objectName.Contains("Thumbnail")) {
							showThumbnail(hit.collider.gameObject);
						} else if (objectName == "Help") {
							
							// Scrolls help by the finger's vertical movement this frame.
							InfoHelpRenderer.scrollMeBabyOneMoreTime(myTouch.deltaPosition.y);
							
						} else if (objectName == "Credits") {
							// A tap on credits is converted into the credits render's pixel space
							// and raycast against the Gui layer to find a link.
							if (touchCanceled) {
								GuiButton guiButton = InfoCredits.GetComponent<GuiButton>();
								guiButton.UpdateBounds();
								// Position inside the on-screen rect with y measured from its
								// bottom; boundsRect y counts from the top, hence the ScreenHeight
								// flip. E.g. screen height 768, rect y 100, height 400 and touch y
								// 568 give local y 300.
								Vector2 localPosition = new Vector2(myTouch.position.x - guiButton.boundsRect.x, guiButton.boundsRect.height - (Globals.ScreenHeight - myTouch.position.y - guiButton.boundsRect.y));
								// Then scaled from screen size to render size, e.g. a
								// 400-pixel-wide rect rendered at 800 doubles x.
								localPosition.x *= InfoCreditsRenderer.renderWidth/guiButton.boundsRect.width;
								localPosition.y *= InfoCreditsRenderer.renderHeight/guiButton.boundsRect.height;
								
								RaycastHit credHit;
								ray = InfoCamCredits.camera.ScreenPointToRay(new Vector3(localPosition.x, localPosition.y, 0));
								LayerMask guiLayer = 1 << LayerMask.NameToLayer("Gui");
								if (Physics.Raycast(ray, out credHit, 256.0f, guiLayer.value)) {
									currentLink = credHit.transform.gameObject.GetComponent<LinkHolder>();
									CreateModalWindowLinkWarning();
								}
							} else {

								InfoCreditsRenderer.scrollMeBabyOneMoreTime(myTouch.deltaPosition.y);
								
							}
						}
					}

					// Buttons need the menu open, no input lock and a tap rather than a drag.
					if (!menuHidden && !buttonTouched && touchCanceled) {
						if (objectName == "button_pages") {
							gameObject.audio.Play();
							onTouchUpInsidePagesButton();
						}

						else if (objectName == "button_read") {
							gameObject.audio.Play();
							onTouchUpInsideReadButton();
						}

						else if (objectName == "button_mycar") {
							gameObject.audio.Play();
							onTouchUpInsideMyCarButton();
						}

						else if (objectName == "button_race") {
							gameObject.audio.Play();
							onTouchUpInsideRaceButton();
						}

						else if (objectName == "button_info") {
							gameObject.audio.Play();
							onTouchUpInsideInfoButton();
						}

						else if (objectName == "ReadOn") {
							gameObject.audio.Play();
							// Passes the inverse of the checkmark's current state; the handler
							// saves it and may reload the story scene.
							onTouchUpInsideReadToMeButton(!readOn.renderer.enabled);
						}

						else if (objectName == "AutoOn") {
							gameObject.audio.Play();
							onTouchUpInsideAutoFlipButton(!autoFlipOn.renderer.enabled);
						}

						else if (objectName == "YoungOn") {
							gameObject.audio.Play();
							onTouchUpInsideYoungButton(!youngOn.renderer.enabled);
						}

						else if (objectName == "UseRecordingOn") {
							gameObject.audio.Play();
							onTouchUpInsideUseRecordingButton(!useRecordingOn.renderer.enabled, true);
						}

						else if (objectName == "RecordMode") {
							// Record mode runs as a coroutine because it waits for the click sound
							// before reloading the scene.
							StartCoroutine(onTouchUpInsideRecordButton(true));
						}

						else if (objectName == "English") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.English);
						}

						else if (objectName == "French") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.French);
						}

						else if (objectName == "German") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.German);
						}

						else if (objectName == "Italian") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Italian);
						}

						else if (objectName == "Spanish") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Spanish);
						}

						else if (objectName == "Swedish") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Swedish);
						}

						else if (objectName == "Chinese") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Chinese);
						}

						else if (objectName == "Japanese") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Japanese);
						}

						else if (objectName == "Korean") {
							gameObject.audio.Play();
							setLanguage(SystemLanguage.Korean);
						}

						else if (objectName == "MyCarSelectButton") {
							gameObject.audio.Play();
							// A locked car starts a purchase; an unlocked favorite goes to the
							// favorites scene, any other car to the garage scene.
							if(CustomCarManager.selectedCar.isLocked)
							{
								ThreeIAP.purchaseProduct(BuyCarCode);
							}
							else if(CustomCarManager.selectedCar.isFavorite)
							{
								StartCoroutine(goToMyFavorites());
							}
							else
							{
								StartCoroutine(goToMyCar());
							}
							
						}

						else if (objectName == "MyCarLeftButton" || objectName == "RaceLeftButton") {
							gameObject.audio.Play();
							CustomCarManager.getPreviousCar();
							// The arrows are shared with the race panel; the flag tells
							// loadMyCarPicture which panel is showing, so the other panel's title
							// is hidden.
							loadMyCarPicture(objectName == "MyCarLeftButton");
						}

						else if (objectName == "MyCarRightButton" || objectName == "RaceRightButton") {
							gameObject.audio.Play();
							CustomCarManager.getNextCar();
							loadMyCarPicture(objectName == "MyCarRightButton");
						}

						else if (objectName == "button_music") {
							gameObject.audio.Play();
							toggleMusic(!musicOn);
						}

						else if (objectName == "Chapter1") {
							gameObject.audio.Play();
							// Chapter numbers are 1-based and index chaptersPages[index - 1].
							showThumbnails(1, false);
						}

						else if (objectName == "Chapter2") {
							gameObject.audio.Play();
							showThumbnails(2, false);
						}

						else if (objectName == "Chapter3") {
							gameObject.audio.Play();
							showThumbnails(3, false);
						}

						else if (objectName == "Chapter4") {
							gameObject.audio.Play();
							showThumbnails(4, false);
						}

						else if (objectName == "Chapter5") {
							gameObject.audio.Play();
							showThumbnails(5, false);
						}

						else if (objectName == "Chapter6") {
							gameObject.audio.Play();
							showThumbnails(6, false);
						}

						else if (objectName == "PagesPicture") {
							gameObject.audio.Play();
							jumpToStoryScene();
						}

						else if (objectName == "TrackLeftButton") {
							gameObject.audio.Play();

							// Adding Length before subtracting keeps the index non-negative: from
							// 0 with 4 tracks, (0 + 4 - 1) % 4 = 3 wraps to the last track.
							myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
							loadTrackPicture();
						}

						else if (objectName == "TrackRightButton") {
							gameObject.audio.Play();

							// Wraps forward, e.g. 3 becomes (3 + 1) % 4 = 0.
							myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
							loadTrackPicture();
						}

						else if (objectName == "RaceCarSelectButton") {
							gameObject.audio.Play();
							
							if(CustomCarManager.selectedCar.isLocked)
							{
								ThreeIAP.purchaseProduct(BuyCarCode);
							}
							else
							{
								jumpToRaceDifficulty();
							}
						}

						else if (objectName == "RaceTrackSelectButton") {
							gameObject.audio.Play();
							
							// A locked track is matched by its texture prefix to its product code;
							// track 0 is never locked, so it has no case.
							if(myTrackLocks[myTrackIndex])
							{
								
								switch(myTracks[myTrackIndex])
								{
									case "portoCorsa_":{
										ThreeIAP.purchaseProduct(PortoCode);
									
									}break;
									
									case "london_":{
										ThreeIAP.purchaseProduct(LondonCode);
									
									}break;

									
									case "radiator_":{
										ThreeIAP.purchaseProduct(RadiatorCode);
									}break;

									
								}
								
							}
							else
							{

								jumpToRaceCarSelect();
							}
						}

						else if (objectName == "DifficultyEasy") {
							gameObject.audio.Play();
							selectRaceDifficulty(0);
						}

						else if (objectName == "DifficultyNormal") {
							gameObject.audio.Play();
							selectRaceDifficulty(1);
						}

						else if (objectName == "DifficultyHard") {
							gameObject.audio.Play();
							selectRaceDifficulty(2);
						}

						else if (objectName == "ButtonHelp") {
							gameObject.audio.Play();
							selectIphoneInfo(0, true);
						}

						else if (objectName == "ButtonCredits") {
							gameObject.audio.Play();
							selectIphoneInfo(1, true);
						}

						else if (objectName == "ButtonOtherApps") {
							gameObject.audio.Play();
							selectIphoneInfo(2, true);
						}

						else if (objectName == "ButtonSubscribe") {
							gameObject.audio.Play();
							// Subscribe is always the last tab, whether the layout has three or
							// four.
							selectIphoneInfo(InfoIphoneButtons.Length - 1, true);
						} else if (objectName.StartsWith("Banner")) {
							LinkHolder holder = hit.collider.gameObject.GetComponent<LinkHolder>();
							// Banners with an empty or blank link do nothing, not even the click
							// sound.
							if (holder.link.Trim().Length > 0)
							{
								gameObject.audio.Play();
								currentLink = holder;
								CreateModalWindowLinkWarning();
							}
						} else if (objectName == "Subscribe") {
							GuiButton guiButton = InfoSubscribe.GetComponent<GuiButton>();
							guiButton.UpdateBounds();
							// Same screen-to-render mapping as the credits tap, here for the
							// subscribe form.
							Vector2 localPosition = new Vector2(myTouch.position.x - guiButton.boundsRect.x, guiButton.boundsRect.height - (Globals.ScreenHeight - myTouch.position.y - guiButton.boundsRect.y));
							localPosition.x *= InfoSubscribeRenderer.renderWidth/guiButton.boundsRect.width;
							localPosition.y *= InfoSubscribeRenderer.renderHeight/guiButton.boundsRect.height;
							
							RaycastHit credHit;
							ray = InfoCamSubscribe.camera.ScreenPointToRay(new Vector3(localPosition.x, localPosition.y, 0));
							LayerMask guiLayer = 1 << LayerMask.NameToLayer("Gui");
							if (Physics.Raycast(ray, out credHit, 256.0f, guiLayer.value)) {
								String theObjectName = credHit.collider.name;
								if (theObjectName == "gui_help_subscribe_checkbox") {
									touchSubscribeCheckbox();
								} else if (theObjectName == "gui_help_subscribe_submit") {
									// With the consent checkbox ticked, submit sends the address;
									// otherwise the submit object's link is offered through the
									// warning dialog.
									if (subscribeCheckbox && subscribeCheckbox.active) {
										gameObject.audio.Play();
										StartCoroutine(submitSubscribeMailAdress());
									} else {
										gameObject.audio.Play();
										currentLink = credHit.transform.gameObject.GetComponent<LinkHolder>();
										CreateModalWindowLinkWarning();
									}
								} else if (theObjectName == "gui_help_subscribe_textbox") {
									enterSubscribeMailAdress();
								} else if (theObjectName == "text_subscribe_privacy") {
									currentLink = credHit.transform.gameObject.GetComponent<LinkHolder>();
									CreateModalWindowLinkWarning();
								}
							}
						} else if (objectName == "OutsideMenu") {
							// Tapping outside the panels collapses the menu.
							gameObject.audio.Play();
							onTouchUpInsideLogoButton();
						}
					}

					// Swipes on the pictures need only a release, not a tap: more than 20 pixels
					// right selects the previous item, more than 20 left the next. E.g. begin x
					// 300 and end x 250 gives -50, so the next car.
					if (!menuHidden && !buttonTouched && touchUp) {
						if (objectName == "MyCarPicture") {
							if (myTouch.position.x - myTouch.beginPosition.x > 20) {
								CustomCarManager.getPreviousCar();
								loadMyCarPicture(true);
							}

							else if (myTouch.position.x - myTouch.beginPosition.x < -20) {
								CustomCarManager.getNextCar();
								loadMyCarPicture(true);
							}
						}
						else if (objectName == "TrackPicture") {
							if (myTouch.position.x - myTouch.beginPosition.x > 20) {
									myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
									loadTrackPicture();
							}

							else if (myTouch.position.x - myTouch.beginPosition.x < -20) {
									myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
									loadTrackPicture();
							}
						}
						else if (objectName == "RaceCarPicture") {
							if (myTouch.position.x - myTouch.beginPosition.x > 20) {
								CustomCarManager.getPreviousCar();
								loadMyCarPicture(false);
							}

							else if (myTouch.position.x - myTouch.beginPosition.x < -20) {
								CustomCarManager.getNextCar();
								loadMyCarPicture(false);
							}
						}
					}
				}
			}
		}
	}
	
	#endregion

	
	
	/* -------------------------------------------------------------------------------- */
	
	
	#region Modal dialogs logic
	
	public void CreateModalWindowExit()
	{
		// Locks input and slows time almost to a stop rather than to 0. The slide time is
		// multiplied by the same scale, so the intro still takes about half a real second.
		buttonTouched = true;
		Time.timeScale = 0.00001F;
			
		string dlgText = LocalizationManager.GetText("INGAME_PAUSE_EXIT") + "?";
		
		// Japanese uses a separate full exit string instead of the pause-exit text plus a question
		// mark.
		if(LocalizationManager.getLanguageLoaded().ToLower() == "japanese")
		{
		dlgText = LocalizationManager.GetText("APP_EXIT");
		}
		
		
		dlgExitWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnExitDialogExit, OnExitDialogCancel);
			
		// Both buttons are relabelled by localization key.
		dlgExitWindow.btnCancelText.GetComponent<LocalizableText>().keyText = "BUTTON_OK";
		dlgExitWindow.btnContinueText.GetComponent<LocalizableText>().keyText = "CANCEL";
			
			
		// Offset 3.5 on z; the pause and alarm dialogs use 6.5.
		Vector3 pos = dlgExitWindow.xForm.position;
		pos.z -= 3.5f;

		dlgExitWindow.xForm.position = pos;
		
		// When the slide ends, the callback recomputes the button bounds at the dialog's final
		// position.
		iTween.MoveFrom(dlgExitWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f * Time.timeScale, "oncomplete", "ExitModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
	}
	
	
	public void CreateModalWindowLinkWarning()
	{
		buttonTouched = true;
		Time.timeScale = 0.00001F;
		
		string dlgText = LocalizationManager.GetText("LINK_WARNING");
		// Localized texts use | as a line break.
		dlgText = dlgText.Replace("|", "\n");
		dlgLinkWarningWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnLinkExitContinue, OnLinkExitCancel);
		
		dlgLinkWarningWindow.btnCancelText.GetComponent<LocalizableText>().keyText = "CONTINUE";
		dlgLinkWarningWindow.btnContinueText.GetComponent<LocalizableText>().keyText = "CANCEL";
		
		
		Vector3 pos = dlgLinkWarningWindow.xForm.position;
		pos.z -= 3.5f;
		
		dlgLinkWarningWindow.xForm.position = pos;
		
		iTween.MoveFrom(dlgLinkWarningWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f * Time.timeScale, "oncomplete", "LinkWarningModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Shows a loading dialog and renders it at once, waits 0.2 s, destroys the persistent menu
	/// objects, then loads the favorites scene from its asset bundle.
	/// </summary>
	public IEnumerator goToMyFavorites() {
		buttonTouched = true;

		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

		yield return new WaitForSeconds(0.2f);
		
		CustomCarManager.showStory = false;
		
		Destroy(gameObject);
		Destroy(menuCamera);
		Destroy(recordingSubwindow);
		Destroy(audioRecorderManager);
		Destroy(audioRecorderEventListener);
		
		
		// A null result shows the undownloaded-assets alarm instead of loading.
		if (ResourcesEx.TryLoadAssetBundle("FavoriteCars", delegate { Application.LoadLevel("favoriteCars"); } ) == null) {
			AlarmAssetsUndownloaded(null);
		}
		
	}
	
	/// <summary>
	/// Same sequence as goToMyFavorites, for the garage scene and the MyCar bundle.
	/// </summary>
	public IEnumerator goToMyCar() {
		buttonTouched = true;
		
		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();
		
		yield return new WaitForSeconds(0.2f);
		
		CustomCarManager.showStory = false;
		
		Destroy(gameObject);
		Destroy(menuCamera);
		Destroy(recordingSubwindow);
		Destroy(audioRecorderManager);
		Destroy(audioRecorderEventListener);
		
		if (ResourcesEx.TryLoadAssetBundle("MyCar", delegate { Application.LoadLevel("myCar"); } ) == null) {
			AlarmAssetsUndownloaded(null);
		}

	}
	
	/// <summary>
	/// Tab headers are repainted only when the index changes: the chosen tab gets the hit texture,
	/// the others the normal one. For a valid index it then shows the matching content, 0 help, 1
	/// credits, 2 banners and the last index subscribe. A negative index only resets the headers.
	/// </summary>
	public void selectIphoneInfo(int index, bool show) {
    Debug.Log("Selecting Info index: " + index);
		if (index != iPhoneInfoIndex) {
			for (int i = 0; i < InfoIphoneButtons.Length; i++) {
				if (InfoIphoneButtons[i]) {
					if (i != index) {
						InfoIphoneButtons[i].renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/header_"+Globals.resType.ToLower()) as Texture2D;
					} else {
						InfoIphoneButtons[i].renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/header_hit_"+Globals.resType.ToLower()) as Texture2D;
					}
				}
			}
		}

		if (index >= 0) {
			iPhoneInfoIndex = index;
			
			InfoHelp.SetActiveRecursively(index == 0 && show);
			InfoCamHelp.active = index == 0 && show;
			InfoCredits.SetActiveRecursively(index == 1 && show);
			InfoCamCredits.active = index == 1 && show;
			
			if (iPhoneBannersContainer) {
				iPhoneBannersContainer.SetActiveRecursively(index == 2 && show);
			}
			
			InfoSubscribe.SetActiveRecursively(index == InfoIphoneButtons.Length - 1 && show);
			InfoCamSubscribe.active = index == InfoIphoneButtons.Length - 1 && show;
		}
	}
	
	/// <summary>
	/// A negative index is ignored; a valid one starts the race at once.
	/// </summary>
	public void selectRaceDifficulty(int index) {
		if (index >= 0) {
			raceDifficultyIndex = index;

			StartCoroutine(jumpToRace());
		}
	}
	
	public void jumpToStoryScene() {
		
		// The Navigation object carries the eBook system; without one the preview tap does
		// nothing.
		GameObject NavigationForCheck = GameObject.Find("Navigation");
		if(NavigationForCheck == null)
			return;
		
		// Chapters other than 1 need the book purchase while it is locked, and the tap starts that
		// purchase instead of navigating.
		if (chapterIndex != 1 && isLockBook) {
			ThreeIAP.purchaseProduct(BookPurchaseCode);
			return;
		}

		onTouchUpInsideLogoButton();
		
		eBookSystem navigationEBook = NavigationForCheck.GetComponent<eBookSystem>();
	    // Page 1 of chapter 1 is storyScenes[0][0], Launch, stored here without the Scene prefix;
	    // reaching it destroys the menu and music and goes back.
	    if (chapterIndex == 1 && chapterPageIndex == 1) {
			navigationEBook.previousScene = storyScenes[chapterIndex - 1][chapterPageIndex - 1];
			
			if (musicObject) {
				Destroy(musicObject);
			}
			
			Destroy(gameObject);
			Destroy(menuCamera);
			Destroy(recordingSubwindow);
			Destroy(audioRecorderManager);
			Destroy(audioRecorderEventListener);
			navigationEBook.goToPrevious();
			eBookSystem.fromPrevious = true;
		} else {
			string nextScene = navigationEBook.nextScene;
			// With no next scene the target is always reached through goToPrevious.
			if (nextScene == null || nextScene == String.Empty) {
				navigationEBook.previousScene = "Scene" + storyScenes[chapterIndex - 1][chapterPageIndex - 1];
				navigationEBook.goToPrevious();
			} else {
				// Next scene names follow SceneC_P: Substring(5) drops Scene, e.g. Scene10_2 gives
				// chapter 10, page 2.
				String[] nextTokens = nextScene.Split ('_');
				int nextChapterIn = int.Parse (nextTokens [0].Substring (5));
				int nextPageIn = int.Parse (nextTokens [1]);
				
				string[] infoTokens = storyScenes[chapterIndex - 1][chapterPageIndex - 1].Split('_');
				int infoChapterIn = int.Parse (infoTokens [0]);
				int infoPageIn = int.Parse (infoTokens [1]);
				
				// A target at or after the next scene is reached forward, an earlier one backward.
				// E.g. with next Scene5_1, target 7_2 goes forward and target 3_1 goes back.
				if (infoChapterIn > nextChapterIn || (infoChapterIn == nextChapterIn && infoPageIn >= nextPageIn)) {
					navigationEBook.nextScene = "Scene" + storyScenes[chapterIndex - 1][chapterPageIndex - 1];
					navigationEBook.goToNext();
				} else {
					navigationEBook.previousScene = "Scene" + storyScenes[chapterIndex - 1][chapterPageIndex - 1];
					navigationEBook.goToPrevious();
				}
			}
		}
		
		Debug.Log ("cpt1 has read:" + TimerUtils.getInstance().pastTime2String(0) + " cpt2 has read:" + TimerUtils.getInstance().pastTime2String(1) + " cpt3 has read:" + TimerUtils.getInstance().pastTime2String(2) + " cpt4 has read:" + TimerUtils.getInstance().pastTime2String(3));
	}
	
	/// <summary>
	/// Returns i to vi for 1 to 6 and an empty string for anything else.
	/// </summary>
	private string getRoman(int index){
		string str = string.Empty;
		if (index == 1){
			str = "i";
		} else if(index == 2){
			str = "ii";
		}else if(index == 3){
			str = "iii";
		}else if(index == 4){
			str = "iv";
		} else if(index == 5){
			str = "v";
		} else if(index == 6){
			str = "vi";
		}
		return str;			
	}
	
	public void showThumbnail(GameObject thumbnail) {
		showThumbnail(thumbnail, chapterIndex);
	}
	
	/// <summary>
	/// Puts the previously selected thumbnail back to its off look, with a record mark if that page
	/// has a recording, shows the new page in the preview and gives the new thumbnail the on look.
	/// The number comes from the object name after its first 9 characters, e.g. Thumbnail12 gives
	/// 12.
	/// </summary>
	public void showThumbnail(GameObject thumbnail, int newChapterIndex) {
		string name = thumbnail.name;

		// Uses the old chapter and page; HasRecord keys are 0-based chapter_page.
		bool hasRecord = PlayerPrefs.GetInt("HasRecord"+(chapterIndex-1)+"_"+(chapterPageIndex-1), 0) == 1;
		int index = int.Parse(name.Substring(9));

		// Skipped until a chapter and page have been selected.
		if (chapterPageIndex != -1 && chapterIndex != -1) {
			if (!hasRecord) {
				pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+chapterIndex+"/Thumbnail"+chapterPageIndex).renderer.material = ResourcesEx.Load("Menu/Materials/page_thumb_off_hd") as Material;
			} else {
				pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+chapterIndex+"/Thumbnail"+chapterPageIndex).renderer.material = ResourcesEx.Load("Menu/Materials/page_thumb_off_record_"+Globals.resType) as Material;
			}
		}
		
		// The material is copied, changed and assigned back.
		Material mt = pagesPicture.renderer.material;
		mt.mainTexture = pagesTextures[index - 1];
		pagesPicture.renderer.material = mt;
		chapterPageIndex = index;
		
		// Uses the incoming chapter, because during showThumbnails chapterIndex still holds the
		// previous one.
		hasRecord = PlayerPrefs.GetInt("HasRecord" + (newChapterIndex - 1) + "_" + (chapterPageIndex - 1), 0) == 1;
		if (!hasRecord) {
			thumbnail.renderer.sharedMaterial = ResourcesEx.Load("Menu/Materials/page_thumb_on_"+Globals.resType) as Material;
			// Fallback when the shared material has no texture; being shared, every thumbnail
			// using it gets the texture.
			if (thumbnail.renderer.sharedMaterial.mainTexture == null) {
				thumbnail.renderer.sharedMaterial.mainTexture = ResourcesEx.Load("Menu/Textures/page_thumb_on_"+Globals.resType) as Texture2D;
			}
		} else {
			thumbnail.renderer.sharedMaterial = ResourcesEx.Load ("Menu/Materials/page_thumb_on_record_"+Globals.resType) as Material;
		}
	}
	
	/// <summary>
	/// Loads a chapter's page textures only when the chapter changes, marks recorded pages, swaps
	/// the visible thumbnail group, selects page 1, moves the chapter highlight and puts the
	/// purchase overlay on locked chapters. onOpen forces that refresh for the chapter already
	/// shown.
	/// </summary>
	public void showThumbnails(int index, bool onOpen) {
		
		if (index == chapterIndex && !onOpen) {
			return;
		}
		
		if (index != chapterIndex) {
			// Old textures are dropped first, e.g. switching from chapter 1 (15 pages) to chapter
			// 4 leaves 4 entries.
			pagesPicture.renderer.material.mainTexture = null;
			pagesTextures.Clear();
			
			for (int i = 0; i < chaptersPages[index-1].Length; i++) {
				pagesTextures.Add(ResourcesEx.Load("Menu/Textures/Pages_thumbs/"+ Globals.resType + "/" + chaptersPages[index-1][i]) as Texture2D);
			}
		}
		
		for (int i = 0; i < chaptersPages[index-1].Length; i++) {
			// Recorded pages get the off-with-record material before page 1 is highlighted.
			if (PlayerPrefs.GetInt("HasRecord"+(index-1)+"_"+i, 0) == 1) {
				pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+index+"/Thumbnail"+(i+1)).renderer.material = ResourcesEx.Load("Menu/Materials/page_thumb_off_record_"+Globals.resType) as Material;
			}
		}
		
		if (chapterIndex != -1) {
			pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+chapterIndex).gameObject.SetActiveRecursively(false);
		}
		
		pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+index).gameObject.SetActiveRecursively(true);
		// Called before chapterIndex changes, so showThumbnail resets the old chapter's
		// highlighted thumbnail.
		showThumbnail(pagesSubwindow.transform.FindChild("Thumbnails/Thumbnails"+index+"/Thumbnail"+1).gameObject, index);
		
		chapterIndex = index;
		
		Vector3 highlightPos = pagesSubwindow.transform.FindChild("Submenu_Window/Chapters/Chapter"+index).transform.position;
		highlightPos.z = chaptersHighlight.transform.position.z;
		chaptersHighlight.transform.position = highlightPos;
		
		// Locked chapters get an overlay shader with purchaseTexture as second texture; open ones
		// get the plain transparent shader.
		if (index != 1 && isLockBook) {
			pagesPicture.renderer.material.shader = Shader.Find("Custom/TransparentOverlay");
			JNIProxy.Print((Shader.Find("Custom/TransparentOverlay") == null).ToString());
			pagesPicture.renderer.material.SetTexture("_SecTex", purchaseTexture);
		} else
			pagesPicture.renderer.material.shader = Shader.Find("Unlit/Transparent");
	}
	
	/// <summary>
	/// Loads the selected car's saved picture from persistent storage, falling back to the built-in
	/// car texture for normal slots or the empty texture for favorites, into both the garage and
	/// race pictures. It then updates titles, the buy or select button and the favorite icon;
	/// forMyCar says which panel is showing, and the other panel's title is hidden.
	/// </summary>
	public void loadMyCarPicture(bool forMyCar) {
		Texture2D custPict = null;
		
		if(!CustomCarManager.selectedCar.isFavorite)
			custPict = Globals.LoadTextureFromFile(Application.persistentDataPath + "/customcars/thumb_" + CustomCarUtils.carConfigName + CustomCarManager.selectedCar.carSlotIndex + ".png");
		else
			custPict = Globals.LoadTextureFromFile(Application.persistentDataPath + "/customcars/favorites_" + CustomCarUtils.carConfigName + CustomCarManager.selectedCar.carSlotIndex + ".png");
		
		// Kept so a picture loaded from disk can be destroyed once replaced.
		Texture oldTexture = MyCarPicture.renderer.material.mainTexture;
		if (custPict != null) {
			MyCarPicture.renderer.material.mainTexture = custPict;
			RaceCarPicture.renderer.material.mainTexture = custPict;
			
			curRaceCarPicture = custPict;
		} else {
			if (!CustomCarManager.selectedCar.isFavorite)
			{
				MyCarPicture.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/" + myCarCars[CustomCarManager.selectedCar.carSlotIndex-1] + Globals.resType.ToLower()) as Texture2D;
				RaceCarPicture.renderer.material.mainTexture =ResourcesEx.Load("Menu/Textures/" + myCarCars[CustomCarManager.selectedCar.carSlotIndex-1] + Globals.resType.ToLower()) as Texture2D;
				
			}else
			{
				MyCarPicture.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/" + CustomCarUtils.emptyCustomCarName) as Texture2D;
				RaceCarPicture.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/" + CustomCarUtils.emptyCustomCarName) as Texture2D;
				//to zero out the favorite car for this car - because its picture had been deleted
				PlayerPrefs.SetInt("FavoriteIndex" + CustomCarManager.selectedCar.carSlotIndex, -1);
				// Rebuilt so the slot info reflects the cleared FavoriteIndex pref.
				myCarsSlotInfo.rebuildFromPlayerPrefs();
			}
		}
		// Only textures whose name contains thumb or favorites are destroyed here; resource
		// textures are left to UnloadUnusedAssets at the end.
		if (oldTexture) {
			if (oldTexture.name.Contains("thumb") || oldTexture.name.Contains("favorites")) {
				DestroyImmediate(oldTexture, false);
			}
		}
		
		LocalizableText text = MyCarTitle.GetComponent<LocalizableText>();
		if(CustomCarManager.selectedCar.isFavorite)
			text.keyText =  myFavoriteTitles [CustomCarManager.selectedCar.carSlotIndex-1];
		else
			text.keyText = myCarTitles [CustomCarManager.selectedCar.carSlotIndex-1];
		
		text.updateText ();
		if (!forMyCar) {
			MyCarTitle.active = false;
		}
		
		text = RaceCarTitle.GetComponent<LocalizableText>();
		if(CustomCarManager.selectedCar.isFavorite)
			text.keyText =  myFavoriteTitles [CustomCarManager.selectedCar.carSlotIndex-1]; 
		else
			text.keyText = myCarTitles [CustomCarManager.selectedCar.carSlotIndex-1]; 
		
		
		
		
		TextMesh mySelectText = MySelectTitle.GetComponent<TextMesh>();
		Material mt1 = MySelectTitle.transform.parent.GetComponent<MeshRenderer>().material;
		Material mt2 = RaceCarSelectText.transform.parent.GetComponent<MeshRenderer>().material;
				
		// Locked cars get the buy background and caption on both panels, others the select
		// background and caption.
		if(CustomCarManager.selectedCar.isLocked)
		{
			mt1.SetTexture("_MainTex",BuyTexture);
			mt2.SetTexture("_MainTex",BuyTexture);
			mySelectText.text = "购买";
			RaceCarSelectText.text = "购买";
		}
		else
		{
			mt1.SetTexture("_MainTex",NorTexture);
			mt2.SetTexture("_MainTex",NorTexture);
			mySelectText.text = "选择";
			RaceCarSelectText.text = "选择";
		}
		
	
	// Favorite titles sit at local x -1, other titles at 0.
	if(CustomCarManager.selectedCar.isFavorite)
	{

		Vector3 tran2 = RaceCarTitle.transform.localPosition;
		tran2.x = -1.0f;
		RaceCarTitle.transform.localPosition = tran2;

		Vector3 tran = MyCarTitle.transform.localPosition;
		tran.x = -1.0f;
		MyCarTitle.transform.localPosition = tran;
	}
	else 
	{

		Vector3 tran2 = RaceCarTitle.transform.localPosition;
		tran2.x =0.0f;
		RaceCarTitle.transform.localPosition = tran2;

		Vector3 tran = MyCarTitle.transform.localPosition;
		tran.x =0.0f;
		MyCarTitle.transform.localPosition = tran;
	}
	
	
	
			// Only the icon of the panel being shown is updated.
			if(forMyCar == true)
			{
				if(!CustomCarManager.selectedCar.isFavorite)
				{
					favoritesIconCar.active = false;
				}
				else
				{
					favoritesIconCar.active = true;
				}
				
			}
			else
			{
				
				if(!CustomCarManager.selectedCar.isFavorite)
				{
					favoritesIconRace.active = false;
				}
				else
				{
					favoritesIconRace.active = true;
				}
				
				
			}

			
			
		// The race title text is refreshed after everything else; its key was set above.
		text.updateText ();
		if (forMyCar) {
			RaceCarTitle.active = false;
		}
		
		// Frees resource textures replaced above.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Shows track myTrackIndex: always the hd texture, its localized title, and a buy or select
	/// background and caption from myTrackLocks.
	/// </summary>
	public void loadTrackPicture() {
	
		RaceTrackPicture.renderer.material.mainTexture = ResourcesEx.Load ("Menu/Textures/" + myTracks[myTrackIndex] + "hd") as Texture2D;
		
		LocalizableText rText = RaceTrackTitle.GetComponent<LocalizableText>();
		rText.keyText = myTrackTitles [myTrackIndex];
		rText.updateText();
		
		Material mt = myTrackSelectedTitle.transform.parent.GetComponent<MeshRenderer>().material;
		if(myTrackLocks[myTrackIndex])
		{
			mt.SetTexture("_MainTex",BuyTexture);
			myTrackSelectedTitle.text = "购买";
		}
		else											
		{
			mt.SetTexture("_MainTex",NorTexture);
			myTrackSelectedTitle.text = "选择";
		}
	}
	
	/// <summary>
	/// Saves the setting even when there is no music object, but returns before touching playback
	/// or the button texture. E.g. off with resType SD loads Menu/Textures/musicOff_sd.
	/// </summary>
	public void toggleMusic(bool on) {
		musicOn = on;
		PlayerPrefs.SetInt ("MusicOn", on ? 1 : 0);

		if (!musicObject) { return; }
		
		Debug.Log ("music music");
		if (musicOn) {
			if(!musicObject.audio.isPlaying)
			{
				musicObject.audio.Play();
			}
		} else {
			if (musicObject.audio.isPlaying) {
				musicObject.audio.Stop();
			}
		}
		
		musicButton.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/music" + (on ? "On_" : "Off_") + Globals.resType.ToLower()) as Texture2D;
	}
	
	/// <summary>
	/// Loads a language and saves it. If the loaded language changed while a story scene is open,
	/// the scene is reloaded and the menu is rebuilt from app_menu; otherwise every LocalizableText
	/// refreshes in place and the info dialog, its cameras, subscribe widgets and scroll renderers
	/// are rewired.
	/// </summary>
	public void setLanguage(SystemLanguage language) {
		String previousLanguage = String.Empty;
		if (LocalizationManager.hasLanguageLoaded()) {
			previousLanguage = LocalizationManager.getLanguageLoaded();
		}
		// A failed load is ignored and the language is still saved.
		if (!LocalizationManager.LoadLanguage(language)) {
		}
		
		PlayerPrefs.SetInt("Language", (int) language);

		// Compares the loaded language names, so choosing the current language takes the in-place
		// path.
		if (previousLanguage != LocalizationManager.getLanguageLoaded() && Application.loadedLevelName.Contains("Scene"))
		{
			ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

			Application.LoadLevel(Application.loadedLevelName);
			Resources.UnloadUnusedAssets();
			// Destroy takes effect at the end of the frame, after the load requests above and
			// below are made.
			Destroy(this.gameObject);
			Destroy(menuCamera);
			Destroy(recordingSubwindow);
			Destroy(audioRecorderManager);
			Destroy(audioRecorderEventListener);
			
			Application.LoadLevelAdditive("app_menu");
		} else {
			LocalizableText[] allTexts = FindObjectsOfType(typeof(LocalizableText)) as LocalizableText[];
			foreach (LocalizableText text in allTexts) {
				text.updateText();
			}

			if (selectedInfoDlg != null) {
				selectedInfoDlg.SetActiveRecursively(false);
			}
			// The postfix picks the language button texture, e.g. French with resType HD loads
			// fr_hd; languages without a case keep en_.
			String postfix = "en_";
			selectedInfoDlg = InfoDlgCN;

			if (language == SystemLanguage.Spanish) {
				postfix = "es_";
			} else if (language == SystemLanguage.Italian) {
				postfix = "it_";
			} else if (language == SystemLanguage.French) {
				postfix = "fr_";
			}else if (language == SystemLanguage.German) {
				postfix = "de_";
			}else if (language == SystemLanguage.Swedish) {
				postfix = "se_";
			}else if (language == SystemLanguage.Chinese) {
				postfix = "cn_";

				selectedInfoDlg = InfoDlgCN;
			}else if (language == SystemLanguage.Korean) {
				postfix = "kr_";
			}else if (language == SystemLanguage.Japanese) {
				postfix = "jp_";
			}
			
			if (selectedInfoDlg != null) {
				selectedInfoDlg.SetActiveRecursively(true);
				
				if (isHD) {
					// Camera lookups repeat those in setupInfoDlg, for whichever set survived
					// there.
					InfoCamHelp = selectedInfoDlg.transform.FindChild ("GuiAreaHelpCamera").gameObject;
					InfoCamCredits = selectedInfoDlg.transform.FindChild ("GuiAreaCreditsCamera").gameObject;
					InfoCamSubscribe = selectedInfoDlg.transform.FindChild ("GuiAreaSubscribeCamera").gameObject;
				} else {
					InfoCamHelp = selectedInfoDlg.transform.Find ("GuiAreaHelpCameraIphone").gameObject;
					InfoCamCredits = selectedInfoDlg.transform.Find ("GuiAreaCreditsCameraIphone").gameObject;
					InfoCamSubscribe = selectedInfoDlg.transform.Find ("GuiAreaSubscribeCameraIphone").gameObject;
				}
				
				Transform checkboxTransform = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/gui_help_subscribe_check");
				Transform submitOffTransform = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/gui_help_subscribe_disabled");
				Transform submitOffTextTransform = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/text_subscribe_6_disabled");
				Transform enterMailTextTransform = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/text_subscribe_7");
				Transform mailTextTransform = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/text_subscribe_mail");
				
				// Each subscribe widget is optional in the dialog, except the submit button and
				// its text.
				if(checkboxTransform){
					subscribeCheckbox = checkboxTransform.gameObject;
				}
				
				subscribeSubmitOn = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/gui_help_subscribe_submit").gameObject;
				subscribeSubmitOnText = selectedInfoDlg.transform.Find ("GuiAreaSubscribe/text_subscribe_6").gameObject;
				
				if(submitOffTransform)
				{
					subscribeSubmitOff = submitOffTransform.gameObject;
				}
				
				if(submitOffTextTransform){
					subscribeSubmitOffText = submitOffTextTransform.gameObject;
				}
				
				if(enterMailTextTransform){
					subscribeEnterMailText = enterMailTextTransform.gameObject;
				}
				
				if(mailTextTransform)
				{
					subscribeMailText = mailTextTransform.GetComponent<TextMesh>();
				}
				
				InfoHelpRenderer = InfoCamHelp.GetComponent<GuiAreaRenderer>();
				InfoCreditsRenderer = InfoCamCredits.GetComponent<GuiAreaRenderer>();
				InfoSubscribeRenderer = InfoCamSubscribe.GetComponent<GuiAreaRenderer>();
				
				// A scroll of -50000, far beyond any content, moves each view to one end, so
				// reopened info pages do not keep an old offset.
				InfoHelpRenderer.scrollMeBabyOneMoreTime(-50000.0f);
				InfoCreditsRenderer.scrollMeBabyOneMoreTime(-50000.0f);
				InfoSubscribeRenderer.scrollMeBabyOneMoreTime(-50000.0f);
				
				SetupInfo(InfoCredits, InfoCamCredits);
				SetupInfo(InfoHelp, InfoCamHelp);
				SetupInfo(InfoSubscribe, InfoCamSubscribe);
				
				// Scroll bars drive the same renderers that touch drags scroll.
				scrollHelp.GetComponent<ScrollBar>().myRenderer = InfoHelpRenderer;
				scrollCredits.GetComponent<ScrollBar>().myRenderer = InfoCreditsRenderer;
				
				// Cameras stay off until the info panel opens.
				InfoCamCredits.active = false;
				InfoCamHelp.active = false;
				InfoCamSubscribe.active = false;

			}
			JNIProxy.Print("Menu/Textures/" + postfix + Globals.resType.ToLower());
			JNIProxy.Print(ResourcesEx.Load ("Menu/Textures/" + postfix + Globals.resType.ToLower()).ToString());
			languageButton.renderer.material.mainTexture = ResourcesEx.Load ("Menu/Textures/" + postfix + Globals.resType.ToLower()) as Texture2D;

			// Choosing a language from its open panel collapses the whole menu.
			if (languageSubwindow.active) {
				onTouchUpInsideLogoButton();
			}
		}
		
		
		
	}
	

	
	/// <summary>
	/// Toggles the menu. Opening reads UnlockIdx: the car button needs at least 1 story read and
	/// racing at least 6, e.g. 3 enables the car but greys racing. The menu tweens to y -1.7 to
	/// open or -52 to close, and completeButtonTouch clears buttonTouched when the tween ends.
	/// </summary>
	public void onTouchUpInsideLogoButton() {
		
		raceFromStory = false;
		
		if (menuHidden) {
			
			isMenuOpened = true;
			logoGrey.active = false;
			logoColor.SetActiveRecursively(true);
			
			int numStoriesRead = PlayerPrefs.GetInt("UnlockIdx", 0);
			
			//race button
			if (numStoriesRead >= 6) {
								
				raceButtonDisabled = false;

					raceButton.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/racing_color_"+Globals.resType.ToLower()) as Texture2D;
			} else {
				
				raceButtonDisabled = true;
				
					raceButton.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/racing_gray_"+Globals.resType.ToLower()) as Texture2D;
			}
			
			
			//my car button
			if (numStoriesRead >= 1) {
				
				myCarButtonDisabled = false;
				
					myCarButton.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/mycar_color_"+Globals.resType.ToLower()) as Texture2D;
			} else {
				
				myCarButtonDisabled = true;
				
					myCarButton.renderer.material.mainTexture = ResourcesEx.Load("Menu/Textures/mycar_gray_"+Globals.resType.ToLower()) as Texture2D;
			}
			iTween.MoveTo(gameObject, iTween.Hash("y", -1.7f, "time", 0.5f, "oncomplete", "completeButtonTouch"));
		} else {
			// Any open panel closes first, so nothing stays visible while the menu slides away.
			if (activeSubmenu != Submenu.None) {
				deactivateSubmenu(activeSubmenu);
			}
			isMenuOpened = false;
			logoGrey.active = true;
			logoColor.SetActiveRecursively(false);
			iTween.MoveTo(gameObject, iTween.Hash("y", -52.0f, "time", 0.7f, "oncomplete", "completeButtonTouch"));
		}
		
		// Flipped at once, not when the tween finishes.
		menuHidden = !menuHidden;
	}
	
	/// <summary>
	/// Used as the oncomplete target of the menu and panel slides, releasing the input lock.
	/// </summary>
	public void completeButtonTouch() {
		buttonTouched = false;
	}
	
	#endregion
	
	
	/* -------------------------------------------------------------------------------- */
	#region interfaces
	
	public void onTouchUpInsidePagesButton() {
		// Tapping the button of the open panel closes it; any other open panel is closed before
		// this one opens. The other open handlers follow the same pattern.
		bool close = activeSubmenu == Submenu.Pages;
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			activeSubmenu = Submenu.Pages;
			
			pagesSubwindow.transform.FindChild("Submenu_Window").gameObject.SetActiveRecursively(true);
			
			// The highlight is found once and cached.
			if (!chaptersHighlight) {
				chaptersHighlight = pagesSubwindow.transform.FindChild("Submenu_Window/Chapters/ChapterHighlight").gameObject;
			}
			
			pagesSubwindow.active = true;
			pagesSubwindow.transform.FindChild("Thumbnails").gameObject.active = true;
			
			if (pagesWindowPos == Vector3.zero) {
				pagesWindowPos = pagesSubwindow.transform.position;
			}
			
			// onOpen true forces chapter 1 thumbnails and record marks to refresh even if chapter
			// 1 was shown last time.
			showThumbnails(1, true);
			
			// Chapters 2 to 4 get the grey shader while the book is locked; BuyItemSuccess reverts
			// it.
			if (isLockBook)
			{
				string[] chaptersURL = {"Chapter2", "Chapter3", "Chapter4"};
			
				GameObject[] chapter = new GameObject[chaptersURL.Length];
				
				
				
				for(int i = 0; i < chaptersURL.Length; i++)
				{
					chapter[i] = pagesSubwindow.transform.FindChild("Submenu_Window/Chapters/"+chaptersURL[i]).gameObject;
				}
				
				
				for (int i = 0; i < chapter.Length; i++)
				{
					
					GameObject chapterItem = chapter[i];
					
					chapterItem.renderer.material.shader = Shader.Find("Custom/GreyShader");
					JNIProxy.Print((Shader.Find("Custom/GreyShader") == null).ToString());
					
				}
			}
			
			// Reset to the captured rest position, then slid in from x 500.
			pagesSubwindow.transform.position = pagesWindowPos;
			iTween.MoveFrom(pagesSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
		}
	}
	
	public void onTouchUpInsideReadButton() {
		bool close = activeSubmenu == Submenu.Read;
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			activeSubmenu = Submenu.Read;
			
			readSubwindow.SetActiveRecursively(true);
			
			// The record mode button is forced to its on look on every open.
			recordMode.renderer.material.color = Color.white;
			recordModeOff.renderer.enabled = false;
			recordModeOn.renderer.enabled = true;
			
			if (readWindowPos == Vector3.zero) {
				readWindowPos = readSubwindow.transform.position;
			}
			
			// Checkmarks are rebuilt from readOptions on every open.
			readOn.renderer.enabled = readOptions[0];
			autoFlipOn.renderer.enabled = readOptions[1];
			youngOn.renderer.enabled = readOptions[2];
			
			useRecordingOn.renderer.enabled = readOptions[3];
			
			readSubwindow.transform.position = readWindowPos;
			iTween.MoveFrom(readSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
		}
	}
	
	public void onTouchUpInsideLanguageButton() {
		bool close = activeSubmenu == Submenu.Language;
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			activeSubmenu = Submenu.Language;
			
			languageSubwindow.SetActiveRecursively(true);
			
			if (languageWindowPos == Vector3.zero) {
				languageWindowPos = languageSubwindow.transform.position;
			}
			
			languageSubwindow.transform.position = languageWindowPos;
			iTween.MoveFrom(languageSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
		}
	}
	
	public void onTouchUpInsideMyCarButton() {
		// Closes only if the panel matching the current lock state is the open one.
		bool close = (!myCarButtonDisabled && activeSubmenu == Submenu.MyCar)
			|| (myCarButtonDisabled && activeSubmenu == Submenu.MyCarLocked);
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			if (myCarButtonDisabled) {
				activeSubmenu = Submenu.MyCarLocked;
				
				myCarLockedSubwindow.SetActiveRecursively(true);
				
				if (myCarBlockedWindowPos == Vector3.zero) {
					myCarBlockedWindowPos = myCarLockedSubwindow.transform.position;
				}
				
				myCarLockedSubwindow.transform.position = myCarBlockedWindowPos;
				iTween.MoveFrom(myCarLockedSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			} else {
				activeSubmenu = Submenu.MyCar;
				
				mycarSubwindow.SetActiveRecursively(true);
				
				if(!CustomCarManager.selectedCar.isFavorite)
				{
					favoritesIconCar.active = false;
				}
				else
				{
					favoritesIconCar.active = true;
				}
				
				// Caption only; loadMyCarPicture sets the background texture.
				TextMesh mySelectText = MySelectTitle.GetComponent<TextMesh>();
				
				if(CustomCarManager.selectedCar.isLocked)
				{
					mySelectText.text = "购买";
					
				}
				else
				{
					mySelectText.text = "选择";
				}
				
				
				
				if (myCarWindowPos == Vector3.zero) {
					myCarWindowPos = mycarSubwindow.transform.position;
				}
				
				mycarSubwindow.transform.position = myCarWindowPos;
				iTween.MoveFrom(mycarSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			}
		}
	}
	
	/// <summary>
	/// The race flow goes track, car, difficulty; each step hides the current panel and slides the
	/// next in.
	/// </summary>
	public void jumpToRaceDifficulty() {
		deactivateSubmenu(activeSubmenu);
		
		activeSubmenu = Submenu.RaceDifficulty;
		
		raceDifficultySubwindow.SetActiveRecursively(true);
		
		if (raceDifficultyWindowPos == Vector3.zero) {
			raceDifficultyWindowPos = raceDifficultySubwindow.transform.position;
		}
		
		raceDifficultySubwindow.transform.position = raceDifficultyWindowPos;
		iTween.MoveFrom(raceDifficultySubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	public void jumpToRaceCarSelect() {
		deactivateSubmenu(activeSubmenu);
		
		// Races started from a story speak each step.
		if (raceFromStory) {
			raceLocution.Stop();
			raceLocution.clip = LocalizationManager.GetLocution("Race Select_Car");
			raceLocution.Play();
		}
		
		activeSubmenu = Submenu.RaceCar;

		raceCarSubwindow.SetActiveRecursively(true);
	
		if(!CustomCarManager.selectedCar.isFavorite)
				{
					favoritesIconRace.active = false;
				}
				else
				{
					favoritesIconRace.active = true;
				}
		
		if (raceCarWindowPos == Vector3.zero) {
			raceCarWindowPos = raceCarSubwindow.transform.position;
		}
		
		if(CustomCarManager.selectedCar.isLocked)
		{
			RaceCarSelectText.text= "购买";
		}
		else
		{
			RaceCarSelectText.text = "选择";
		}
		
		raceCarSubwindow.transform.position = raceCarWindowPos;
		iTween.MoveFrom(raceCarSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Shows loading, waits 0.2 s and destroys the menu objects. Track index 0 to 3 then loads
	/// race_tko, race_ita, race_eng or race_rs from the Race bundle, with Globals.raceIndex set to
	/// the same index.
	/// </summary>
	public IEnumerator jumpToRace() {
		buttonTouched = true;
		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();

		yield return new WaitForSeconds(0.2f);
		
		GameManager.tutorialDisplayed = false;

		Destroy(gameObject);
		Destroy(menuCamera);
		Destroy(recordingSubwindow);
		Destroy(audioRecorderManager);
		Destroy(audioRecorderEventListener);
		
		Globals.selectedRaceDifficulty = raceDifficultyIndex;

		if (myTrackIndex == 0) {
			Globals.raceIndex = 0;
			if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_tko"); } ) == null) {
				AlarmAssetsUndownloaded(null);
			}
		} else if (myTrackIndex == 1) {
			Globals.raceIndex = 1;
			if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_ita"); } ) == null) {
				AlarmAssetsUndownloaded(null);
			}
		} else if (myTrackIndex == 2) {
			Globals.raceIndex = 2;
			if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_eng"); } ) == null) {
				AlarmAssetsUndownloaded(null);
			}
		} else if (myTrackIndex == 3) {
			Globals.raceIndex = 3;
			if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_rs"); } ) == null) {
				AlarmAssetsUndownloaded(null);
			}
		}
	}
	
	public void onTouchUpInsideRaceButton() {
		// The race button closes the panel when any race step is open.
		bool close = (!raceButtonDisabled && (activeSubmenu == Submenu.RaceCar
					|| activeSubmenu == Submenu.RaceTrack
					|| activeSubmenu == Submenu.RaceDifficulty))
			|| (raceButtonDisabled && activeSubmenu == Submenu.RaceLocked);
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			if (raceButtonDisabled) {
				activeSubmenu = Submenu.RaceLocked;
				
				raceLockedSubwindow.SetActiveRecursively(true);
				
				if (raceBlockedWindowPos == Vector3.zero) {
					raceBlockedWindowPos = raceLockedSubwindow.transform.position;
				}
				
				raceLockedSubwindow.transform.position = raceBlockedWindowPos;
				iTween.MoveFrom(raceLockedSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			} else {
				// Stories that launch a race also speak the track prompt here.
				if (raceFromStory) {
					raceLocution.clip = LocalizationManager.GetLocution("Race Select_Track");
					raceLocution.Play();
				}
				
				activeSubmenu = Submenu.RaceTrack;

				raceTrackSubwindow.SetActiveRecursively(true);
				
				if (raceTrackWindowPos == Vector3.zero) {
					raceTrackWindowPos = raceTrackSubwindow.transform.position;
				}
				
				raceTrackSubwindow.transform.position = raceTrackWindowPos;
				iTween.MoveFrom(raceTrackSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			}
		}
		
		// The track caption is refreshed on every race button tap, including one that closes the
		// panel.
		if(myTrackLocks[myTrackIndex])
		{
			myTrackSelectedTitle.text = "购买";
		}
		else
		{
			myTrackSelectedTitle.text = "选择";
		}
	}
	
	
	/// <summary>
	/// HD shows all three info cameras together; SD shows one tab, the one chosen last or help the
	/// first time.
	/// </summary>
	public void ShowInfoScreen()
	{
		bool close = activeSubmenu == Submenu.Info;
		
		if (activeSubmenu != Submenu.None) {
			deactivateSubmenu(activeSubmenu);
		}
		
		if (!close) {
			activeSubmenu = Submenu.Info;
			
			infoSubwindow.SetActiveRecursively(true);
			
			if (infoWindowPos == Vector3.zero) {
				infoWindowPos = infoSubwindow.transform.position;
			}
			
			if (!isHD) {
				if (iPhoneInfoIndex == -1) {
					selectIphoneInfo(0, true);
				} else {
					selectIphoneInfo(iPhoneInfoIndex, true);
				}
			}	else {
				
				InfoCamCredits.active = true;
				InfoCamHelp.active = true;
				InfoCamSubscribe.active = true;
				
			}
			
			// The submit state depends on the checkbox and the typed address.
			updateSubmitButtonState();
			
			infoSubwindow.transform.position = infoWindowPos;
			iTween.MoveFrom(infoSubwindow, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			
		}
			
	}
	
	private bool handleInfoButton(){
		
		return ThreeIAP.handleInfoButton();
		
	}
	
	/// <summary>
	/// The store plugin can take over the info button. Opening info goes through the age gate, and
	/// only valid input opens it; closing skips the gate.
	/// </summary>
	public void onTouchUpInsideInfoButton() {
		Debug.Log ("taugin onTouchUpInsideInfoButton");
		if(handleInfoButton())
		{
			return;
		}
		if (activeSubmenu != Submenu.Info) {
			AgeGateController.CreateWindow("Menu/AgeGateWindow/Prefabs/AgeGateWindow", menuCamera, delegate(AgeGateController.AgeGateResult closeResult) {
				if (closeResult == AgeGateController.AgeGateResult.ValidInput) {
					ShowInfoScreen();
				}
			}, true);
		}else
		{
			ShowInfoScreen();
			
		}
		
	}
	
	/// <summary>
	/// Saves the option and sets music volume to 0.15 while recordings are used, 0.25 otherwise.
	/// When asked, it reloads a story scene so the scene picks up the setting.
	/// </summary>
	public void onTouchUpInsideUseRecordingButton(bool on, bool canReloadScene) {
		useRecordingOn.renderer.enabled = on;
		readOptions[3] = on;
		PlayerPrefs.SetInt("UseRecording", on ? 1 : 0);
		eBookSystem.useRecording = on;

		if (on) {
			musicObject.audio.volume = 0.15f;
		} else {
			musicObject.audio.volume = 0.25f;
		}

		if (canReloadScene && Application.loadedLevelName.Contains("Scene"))
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
	
	/// <summary>
	/// Waits for the click (clip length plus 0.2 s) after collapsing the menu, then reloads the
	/// scene into recording.
	/// </summary>
	public IEnumerator onTouchUpInsideRecordButton(bool on) {
		buttonTouched = true;
		
		if (on) {
			gameObject.audio.Play();
			
			DisableMainMenu();
			
			yield return new WaitForSeconds(gameObject.audio.clip.length + 0.2f);
			
			if (DeviceHasMicrophone()) {
				PrepareRecording();
			} else {
			
					// The first time, a warning dialog appears and its OK continues to
					// PrepareRecording.
					if (!RecordingWarningShown) {
						DisableMainMenu();
						
						RecordingWarningShown = true;
						
						buttonTouched = true;
						
						string dlgText = LocalizationManager.GetText("RECORDING_WARNING");
						dlgWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnRecordingWarningOK);
						dlgWindow.xForm.parent = gameObject.transform;	
						iTween.MoveFrom(dlgWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "ModalDialogIntroAnimFinishedRecord", "oncompletetarget", this.gameObject));
					} else {
						PrepareRecording();
					}
			}
		}
	}
	
	public void ModalDialogIntroAnimFinishedRecord()
	{
		dlgWindow.UpdateButtonsBounds();
		// Time is slowed only once the intro slide ends; the exit and link dialogs slow it before
		// their slide.
		Time.timeScale = 0.00001F;
	}
	
	public void OnRecordingWarningOK(GuiButton sender)
	{
		gameObject.audio.Play();
		
		Time.timeScale = 1;
		if (dlgWindow)
		{
			Destroy(dlgWindow.gameObject);
			dlgWindow = null;
		}
		
		// Input unlocks only when at most one window remains on the modal stack.
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			buttonTouched = false;
		}
		RecordingWarningShown = false;
		
		PrepareRecording();
	}
	
	private bool DeviceHasMicrophone() {
		return true;
	}
	
	/// <summary>
	/// Reloads the current scene, then opens the recording window and starts recording after 1 s;
	/// the menu survives the reload through DontDestroyOnLoad.
	/// </summary>
	private void PrepareRecording() {
		Application.LoadLevel(Application.loadedLevel);
		
		showRecordingMenu(false);
	}
	
	private void finishRecording(string path) {
		
		Debug.Log ("audioRecorderDidFinish event received!!!");
		// Marks the recording as ready; the stop-failure handler sets the same flag.
		eBookSystem.recordingReady = true;
		    
	}
	
	private void StartRecordFailed_Android(string msg) {
		
		Debug.Log("RECORD START FAILED!!! Msg: " + msg);
		
	}
	
	private void HandleRecordingError(string msg)
	{
		Debug.Log("audioRecorderFailed event received: " + msg);
		eBookSystem.recordingReady = true;
	}
	
	/// <summary>
	/// Does nothing when both logos are already hidden. Otherwise toggles the menu, which collapses
	/// it in the record flow where it is open, then hides both logos.
	/// </summary>
	private void DisableMainMenu() {
		if (!logoGrey.active && !logoColor.active) {
			return;
		}
		
		onTouchUpInsideLogoButton();
		
		logoGrey.SetActiveRecursively(false);
		logoColor.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// True when the eBook has a non-empty next scene; the recording window uses it to show or hide
	/// its next button.
	/// </summary>
	private bool RecordNextButtonShouldBeActive() {
		//while showing recorder all the navigations will be recording ones.
		eBookSystem.record = true;
		GameObject nav = GameObject.Find("Navigation");
	    eBookSystem eBook = nav.GetComponent<eBookSystem>();
		return !(eBook.nextScene == null || eBook.nextScene == "");
	}
	
	private bool RecordPrevButtonShouldBeActive() {
		//while showing recorder all the navigations will be recording ones.
		eBookSystem.record = true;
		GameObject nav = GameObject.Find("Navigation");
	    eBookSystem eBook = nav.GetComponent<eBookSystem>();
		return !(eBook.previousScene == null || eBook.previousScene == "");
	}
	
	/// <summary>
	/// true shows the idle controls and hides the progress label, false does the reverse. Previous
	/// and next are only changed when a scene exists in that direction, so unavailable ones stay
	/// hidden.
	/// </summary>
	private void RecordingMenuContentsActive(bool on) {
		if (RecordNextButtonShouldBeActive()) {
			recordNextLabel.active = on;
			recordNextScene.active = on;
		}
		
		if (RecordPrevButtonShouldBeActive()) {
			recordPrevLabel.active = on;
			recordPrevScene.active = on;
		}
		
		recordExit.active = on;
		recordExitLabel.active = on;
		
		recordScene.active = on;
		recordSceneLabel.active = on;
		
		recordingLabel.active = !on;
	}
	
	/// <summary>
	/// With delay 0 (a tap) it plays the click and waits for it; with a positive delay (after a
	/// scene reload) it waits that long instead. It then records through a 60-second countdown
	/// shown from 00:59 to 00:00 and stops on its own unless stopRecording ends it first.
	/// </summary>
	private IEnumerator startRecording(float waitDelay) {
		ignoreTouch = true;
		
		if (waitDelay <= 0f) {
			gameObject.audio.Play();
			yield return new WaitForSeconds(audio.clip.length + 0.2f);
		}
		
		RecordingMenuContentsActive(false);
		
		eBookSystem.recordingReady = false;
		
		recordingLabel.GetComponent<TextMesh>().text = LocalizationManager.GetText("MENU_RECORDING_PREPARING");
		
			if (waitDelay > 0) {
				yield return new WaitForSeconds(waitDelay);
			}
			
			yield return new WaitForSeconds(0.1f);
			
			recordingAlreadyStopped = false;
			
			// The file is named after the scene, e.g. Scene5_1_rec.wav.
			AudioRecorderAndroid.startRecording(Application.loadedLevelName + "_rec.wav");
			
			// Recording-window taps unlock again after 1 s, so the user can stop early.
			StartCoroutine(activateRecordingTouch(false));
			
			string initialText = LocalizationManager.GetText("MENU_RECORDING_STARTED");
			for (int i = 59; i >= 0; i--) {
				String text = i.ToString();
				// Zero-padded, e.g. 7 shows as 00:07.
				if (i < 10) {
					text = "0" + text;
				}
				
				recordingLabel.GetComponent<TextMesh>().text = initialText + " 00:" + text;
				yield return new WaitForSeconds(1f);
			}
			
			StartCoroutine(stopRecording(false));
	}
	
	/// <summary>
	/// Slides the window down to y -20; onCompleteHideRecord then moves the eBook.
	/// </summary>
	private void hideRecordingMenu() {
		iTween.MoveTo(recordingSubwindow, iTween.Hash("y", -20, "time", 0.5f, "oncomplete", "onCompleteHideRecord", "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Hides the window, puts it back at its rest position, then moves the eBook one page in the
	/// chosen direction, with record false only during that call.
	/// </summary>
	public void onCompleteHideRecord() {
		recordingSubwindow.SetActiveRecursively(false);
		recordingSubwindow.transform.position = recordMenuPosition;
		
		if (movingToNextScene) {
			GameObject nav = GameObject.Find("Navigation");
		    eBookSystem eBook = nav.GetComponent<eBookSystem>();
			eBookSystem.record = false;
			eBook.goToNext();
			eBookSystem.record = true;
		} else {
			GameObject nav = GameObject.Find("Navigation");
		    eBookSystem eBook = nav.GetComponent<eBookSystem>();
			eBookSystem.record = false;
			eBook.goToPrevious();
			eBookSystem.record = true;
		}
	}
	
	/// <summary>
	/// Collapses the menu, shows the recording window with unavailable previous and next hidden,
	/// records its position, then either slides it in or starts recording after 1 s. Background
	/// music stops in both cases.
	/// </summary>
	public void showRecordingMenu(bool showRecordMenu) {
		DisableMainMenu();
		recordingSubwindow.SetActiveRecursively(true);
		
		if (!RecordNextButtonShouldBeActive()) {
			recordNextScene.active = false;
			recordNextLabel.active = false;
		}
		
		if (!RecordPrevButtonShouldBeActive()) {
			recordPrevScene.active = false;
			recordPrevLabel.active = false;
		}
		
		recordingLabel.active = false;
		
		recordMenuPosition = recordingSubwindow.transform.position;
		
		if (showRecordMenu) {
			iTween.MoveFrom(recordingSubwindow, iTween.Hash("y", -20, "time", 0.5f));
		} else {
			StartCoroutine("startRecording", 1f);
		}
		
		GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().Stop();
	}
	
	public void onTouchUpInsideRecordPrevSceneButton() {
		// Ignored while a page is turning.
		if (eBookSystem.changingPage) {
			return;
		}
		
		gameObject.audio.Play();
		// The stop runs while the window slides away; the direction flag only has to be set before
		// the slide finishes.
		StartCoroutine(stopRecording(false));
		movingToNextScene = false;
		hideRecordingMenu();
	}
	
	public void onTouchUpInsideRecordNextSceneButton() {
		if (eBookSystem.changingPage) {
			return;
		}
		
		gameObject.audio.Play();
		StartCoroutine(stopRecording(false));
		movingToNextScene = true;
		hideRecordingMenu();
	}
	
	public void onTouchUpInsideStopRecordingButton() {
		StartCoroutine(stopRecording(false));
	}
	
	/// <summary>
	/// Immediate mode (back key, pause restart) stops without waiting; otherwise it waits for
	/// stopRecording, then reloads the scene if recordings are in use. Both turn use-recording on
	/// and restore the grey logo and music.
	/// </summary>
	public IEnumerator onTouchUpInsideCloseRecordMenu(bool execImmediately) {
		buttonTouched = true;
		
		if (execImmediately) {
			StartCoroutine(stopRecording(true));
		} else {
			yield return StartCoroutine(stopRecording(false));
		}
		
		logoGrey.SetActiveRecursively(true);
		
		recordingSubwindow.transform.position = recordMenuPosition;
		recordingSubwindow.SetActiveRecursively(false);
		
		eBookSystem.record = false;
		
		if (!execImmediately && eBookSystem.useRecording) {
			Application.LoadLevel(Application.loadedLevel);
		}
		
		if (musicOn) {
			GameObject.Find("BackgroundMusic").GetComponent<AudioSource>().Play();
		}
		
		onTouchUpInsideUseRecordingButton(true, !execImmediately);
		
		buttonTouched = false;
	}
	
	/// <summary>
	/// Returns at once if recording has not started (the record button is still showing). Otherwise
	/// it stops the startRecording coroutine, shows saving, stops the recorder once, with
	/// recordingAlreadyStopped catching repeat calls, marks the scene recorded and restores the
	/// idle controls.
	/// </summary>
	public IEnumerator stopRecording(bool execImmediately) {
		
		
		if (recordScene.active) {
			
			yield break;
		}
		
		buttonTouched = true;
		
		StopCoroutine("startRecording");
		
		recordingLabel.GetComponent<TextMesh>().text = LocalizationManager.GetText("MENU_RECORDING_SAVING");
		
		if (!execImmediately) {
			yield return new WaitForSeconds(0.1f);
		}
		
		ignoreTouch = true;
		
		if (recordingAlreadyStopped) {
			yield break;
		}
		
		recordingAlreadyStopped = true;
		
			AudioRecorderAndroid.stopRecording();

		// Finds the loaded level in storyScenes; e.g. Scene2_1 is [0][3], so HasRecord0_3 is set,
		// the key showThumbnails checks for chapter 1, thumbnail 4.
		for (int i = 0; i < storyScenes.Length; i++) {
			for (int j = 0; j < storyScenes[i].Length; j++) {
				if ("Scene" + storyScenes[i][j] == Application.loadedLevelName) {
					PlayerPrefs.SetInt("HasRecord" + i + "_" + j, 1);
				}
			}
		}
		
		if (!execImmediately) {
			yield return new WaitForSeconds(1.5f);
			gameObject.audio.Play();
		}
		
		RecordingMenuContentsActive(true);
		
		StartCoroutine(activateRecordingTouch(execImmediately));
		
		buttonTouched = false;
	}
	
	/// <summary>
	/// Re-enables recording-window taps, after 1 s unless noWaitDelay is true.
	/// </summary>
	private IEnumerator activateRecordingTouch(bool noWaitDelay) {
		if (!noWaitDelay) {
			yield return new WaitForSeconds(1f);
		}
		
		ignoreTouch = false;
	}
	
	/// <summary>
	/// Each read option saves its pref and eBook setting. Read-to-me and auto flip reload a story
	/// scene so the setting takes effect; young reader does not.
	/// </summary>
	public void onTouchUpInsideReadToMeButton(bool on) {
		readOn.renderer.enabled = on;
		readOptions[0] = on;
		PlayerPrefs.SetInt("ReadToMe", on ? 1 : 0);
		eBookSystem.readToMe = on;

		if (Application.loadedLevelName.Contains("Scene"))
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
	
	public void onTouchUpInsideAutoFlipButton(bool on) {
		autoFlipOn.renderer.enabled = on;
		readOptions[1] = on;
		PlayerPrefs.SetInt("AutoTurnPages", on ? 1 : 0);
		eBookSystem.autoTurnPages = on;

		if (Application.loadedLevelName.Contains("Scene"))
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
	
	public void onTouchUpInsideYoungButton(bool on) {
		youngOn.renderer.enabled = on;
		readOptions[2] = on;
		PlayerPrefs.SetInt("YoungReader", on ? 1 : 0);
		eBookSystem.setYoungReader (on);
	}
	
	/// <summary>
	/// Hides the window of the given panel (Info also turns off its cameras) and always clears
	/// activeSubmenu, even for None or values without a window.
	/// </summary>
	public void deactivateSubmenu(Submenu submenu) {
		switch (submenu) {
			case Submenu.Pages:
		    	pagesSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
		    case Submenu.Read:
				readSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
		    case Submenu.Language:
				languageSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
		    case Submenu.MyCar:
				mycarSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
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
		    case Submenu.Info:
				infoSubwindow.SetActiveRecursively(false);
				InfoCamHelp.active = false;
				InfoCamCredits.active = false;
				InfoCamSubscribe.active = false;

				submenu = Submenu.None;
				break;
			case Submenu.MyCarLocked:
				myCarLockedSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
			case Submenu.RaceLocked:
				raceLockedSubwindow.SetActiveRecursively(false);
				submenu = Submenu.None;
				break;
		}
		
		activeSubmenu = Submenu.None;
	}
	
	/// <summary>
	/// Toggles the consent checkbox and refreshes the submit button to match.
	/// </summary>
	public void touchSubscribeCheckbox() {
		bool newActiveState = !subscribeCheckbox.active;
		subscribeCheckbox.active = newActiveState;
		updateSubmitButtonState();
	}
	
	/// <summary>
	/// Submit is enabled only with the checkbox ticked and a non-empty address shown; with no
	/// checkbox the buttons are left unchanged.
	/// </summary>
	private void updateSubmitButtonState() {
		if (subscribeCheckbox == null) {
			return;
		}
		
		bool checkSubscribed = subscribeCheckbox.active && subscribeMailText.text != "";
		
		subscribeSubmitOn.active = checkSubscribed;
		subscribeSubmitOnText.active = checkSubscribed;
		subscribeSubmitOff.active = !checkSubscribed;
		subscribeSubmitOffText.active = !checkSubscribed;
	}
	
	public void OnSubscribeDialogOk(GuiButton sender)
	{
		gameObject.audio.Play();
				
		if (dlgWindow)
		{
			Destroy(dlgWindow.gameObject);
			dlgWindow = null;
		}
		
		buttonTouched = false;
	}
	
	public void ModalDialogIntroAnimFinished()
	{
		dlgWindow.UpdateButtonsBounds();
	}
	
	/// <summary>
	/// Validates the address, rejects one already subscribed in this run, then sends it and waits
	/// for the request. Each outcome shows one dialog, closed by OnSubscribeDialogOk, and only
	/// success records lastSubscribedUserMail.
	/// </summary>
	public IEnumerator submitSubscribeMailAdress() {
		
		
		buttonTouched = true;
		if (!Globals.IsValidEmail(infoUserMail)) {
			string dlgText = LocalizationManager.GetText("INVALID_MAIL");
			dlgText = dlgText.Replace("|", "\n");
			dlgWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnSubscribeDialogOk);
			dlgWindow.xForm.parent = gameObject.transform;	
			iTween.MoveFrom(dlgWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "ModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
			yield break;
		}
		
		if (lastSubscribedUserMail == infoUserMail) {
			string dlgText = LocalizationManager.GetText("SUBMITTED_MAIL");
			dlgText = dlgText.Replace("|", "\n");
			dlgWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnSubscribeDialogOk);
			dlgWindow.xForm.parent = gameObject.transform;	
			iTween.MoveFrom(dlgWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "ModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
			yield break;
		}
		
		NewsletterSubscriber subscriber = NewsletterSubscriber.CreateSubscriber(infoUserMail);
		yield return subscriber.DoSubscribe();
		
		if (subscriber.wwwRequest.error == null) {
			lastSubscribedUserMail = infoUserMail;
			
			String dlgText = LocalizationManager.GetText("SUCCESSFUL_MAIL");
			dlgText = dlgText.Replace("|", "\n");
			dlgWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnSubscribeDialogOk);
			dlgWindow.xForm.parent = gameObject.transform;	
			iTween.MoveFrom(dlgWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "ModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
		} else {
			String dlgText = LocalizationManager.GetText("FAILED_MAIL");
			dlgText = dlgText.Replace("|", "\n");
			dlgWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnSubscribeDialogOk);
			dlgWindow.xForm.parent = gameObject.transform;	
			iTween.MoveFrom(dlgWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f, "oncomplete", "ModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
			yield break;
		}
	}
	
	/// <summary>
	/// Opens the email keyboard when none is open or visible, and restarts the polling coroutine by
	/// name so only one copy runs.
	/// </summary>
	public void enterSubscribeMailAdress() {
			if (activeKeyboard == null || (activeKeyboard != null && !activeKeyboard.active || !KeyboardVisible)) {
			
				activeKeyboard = iPhoneKeyboard.Open(infoUserMail, iPhoneKeyboardType.EmailAddress);
				KeyboardVisible = true;
				StopCoroutine("CheckKeyboardInput");
				StartCoroutine("CheckKeyboardInput");
				buttonTouched = true;
		}
	}
	
	/// <summary>
	/// Shows at most 19 characters plus ..., e.g. a 25-character address shows its first 19, while
	/// infoUserMail keeps the full text. Empty input shows the prompt text instead.
	/// </summary>
	private void UpdateKeyboardInputText() {
		string newText = activeKeyboard.text.Trim();
		subscribeMailText.text = newText;
		infoUserMail = newText;
		
		if (infoUserMail.Length > 19) {
			subscribeMailText.text = infoUserMail.Substring(0, 19);
			subscribeMailText.text += "...";
		}
		
		if (infoUserMail.Length == 0) {
			subscribeEnterMailText.active = true;
			subscribeMailText.gameObject.active = false;
		} else {
			subscribeEnterMailText.active = false;
			subscribeMailText.gameObject.active = true;
		}
	}
	/// <summary>
	/// True when the keyboard is closed: the callback flag on the devices checked in Start,
	/// otherwise the keyboard's done or inactive state.
	/// </summary>
	public bool IsKeyboardNotActive
	{
		get {
			if(iPhoneSettings.generation == iPhoneGeneration.iPad1Gen || iPhoneSettings.generation == iPhoneGeneration.iPad2Gen)
			{
				if(PluginOSControl.IsVersion5iOSOrLater())
				{
                	return !KeyboardVisible;
				}
			}
			return activeKeyboard.done || !activeKeyboard.active;
		}
	}
	/// <summary>
	/// Polls every 0.05 s, copying the text each time; once the keyboard closes it copies a final
	/// time, releases input and refreshes the submit button.
	/// </summary>
	protected IEnumerator CheckKeyboardInput() {
		
		WaitForSeconds waitTime = new WaitForSeconds(0.05f);
		
		while (true) {
			if (IsKeyboardNotActive) {
				UpdateKeyboardInputText();
				buttonTouched = false;
				updateSubmitButtonState();
				yield break;
			}
			
			UpdateKeyboardInputText();
			yield return waitTime;
		}
	}
	
	public void PauseModalDialogIntroAnimFinished()
	{
		dlgPauseWindow.UpdateButtonsBounds();
	}
	
	public void ExitModalDialogIntroAnimFinished()
	{
		dlgExitWindow.UpdateButtonsBounds();
	}
	
	public void LinkWarningModalDialogIntroAnimFinished()
	{
		dlgLinkWarningWindow.UpdateButtonsBounds();
	}
	
	public void AlarmDialogueAnimFinished()
	{
		alarmDialogue.UpdateButtonsBounds();
	}
	
	/// <summary>
	/// Restarts from the pause dialog: resumes time, shows loading, ends any recording at once,
	/// destroys the menu and music, and loads Launch.
	/// </summary>
	public void OnPauseDialogStartAgain(GuiButton sender)
	{
		gameObject.audio.Play();
		
		Time.timeScale = 1;
		if (dlgPauseWindow)
		{
			Destroy(dlgPauseWindow.gameObject);
			dlgPauseWindow = null;
		}
		
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			buttonTouched = false;
		}	
		
		ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING")).dialogCamera.Render();
		
		if (eBookSystem.record) {
			StartCoroutine(onTouchUpInsideCloseRecordMenu(true));
		}
		
		if (musicObject) {
			Destroy(musicObject);
		}
		
		Destroy(gameObject);
		Destroy(menuCamera);
		Destroy(recordingSubwindow);
		Destroy(audioRecorderManager);
		Destroy(audioRecorderEventListener);
		
		
		Application.LoadLevel("Launch");
	}
	
	/// <summary>
	/// Continue restores time and input only when this was the last dialog.
	/// </summary>
	public void OnPauseDialogContinue(GuiButton sender)
	{
		gameObject.audio.Play();
		
		if (dlgPauseWindow)
		{
			Destroy(dlgPauseWindow.gameObject);
			dlgPauseWindow = null;
		}
		
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			Time.timeScale = 1;
			buttonTouched = false;
		}
	}
	
	/// <summary>
	/// Cancelling the exit dialog restores time and input under the same last-dialog rule.
	/// </summary>
	public void OnExitDialogCancel(GuiButton sender)
	{
		gameObject.audio.Play();
		
		if (dlgExitWindow)
		{
			Destroy(dlgExitWindow.gameObject);
			dlgExitWindow = null;
		}
		
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			Time.timeScale = 1;
			buttonTouched = false;
		}
	}
	
	public void OnExitDialogExit(GuiButton sender)
	{
		Application.Quit();
	}
	
	public void OnLinkExitCancel(GuiButton sender)
	{
		gameObject.audio.Play();
		
		if (dlgLinkWarningWindow)
		{
			Destroy(dlgLinkWarningWindow.gameObject);
			dlgLinkWarningWindow = null;
		}
		
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			Time.timeScale = 1;
			buttonTouched = false;
		}
	}
	
	/// <summary>
	/// Closes the warning before following currentLink.
	/// </summary>
	public void OnLinkExitContinue(GuiButton sender)
	{
		if (dlgLinkWarningWindow)
		{
			Destroy(dlgLinkWarningWindow.gameObject);
			dlgLinkWarningWindow = null;
		}
		
		if (ModalDialogWindow.modalWindowStack.Count <= 1) 
		{
			Time.timeScale = 1;
			buttonTouched = false;
		}
		
		currentLink.goToLink();
	}
	
	#endregion
	
	
	/* -------------------------------------------------------------------------------- */
	
	private void OnApplicationPause(bool pause) {
		// On pause, not resume, creates one pause dialog: any recording is stopped at once, input
		// is locked and time slowed. Its buttons restart from Launch or continue.
		if (pause && dlgPauseWindow == null) {
			if (eBookSystem.record) {
				StartCoroutine(stopRecording(true));
			}
			
			buttonTouched = true;
			
			Time.timeScale = 0.00001F;
			
			string dlgText = LocalizationManager.GetText("CONTINUE_MESSAGE");
			dlgText = dlgText.Replace("|", "\n");
			dlgPauseWindow = ModalDialogWindow.CreateDialog(menuCamera, dlgText, OnPauseDialogStartAgain, OnPauseDialogContinue);
			dlgPauseWindow.xForm.parent = gameObject.transform;	
			
			Vector3 pos = dlgPauseWindow.xForm.position;
			// Offset 6.5 on z, further than the 3.5 of the exit and link dialogs.
			pos.z -= 6.5f;

			dlgPauseWindow.xForm.position = pos;
			
			iTween.MoveFrom(dlgPauseWindow.gameObject, iTween.Hash("x", 500, "time", 0.5f * Time.timeScale, "oncomplete", "PauseModalDialogIntroAnimFinished", "oncompletetarget", this.gameObject));
		}
	}
		
	/* -------------------------------------------------------------------------------- */
	
		public void OnDestroy() {
			// Clears the singleton and removes every handler added in Awake and Start, then frees
			// page render textures, thumbnail textures and car pictures.
			instance = null;
			ThreeIAPManager.purchaseSuccessfulEvent -= BuyItemSuccess;
			ThreeIAPManager.purchaseCancelEvent -= CancelItem;
			ThreeIAPManager.purchaseFailedEvent -= purchaseFailed;
			AudioRecorderAndroidManager.stopRecordingFinishedEvent -= this.finishRecording;
			AudioRecorderAndroidManager.startRecordingFailedEvent -= this.StartRecordFailed_Android;
			AudioRecorderAndroidManager.stopRecordingFailedEvent -= this.HandleRecordingError;
			
			// The plugin's handler object goes with the menu.
			if(PluginOSControlHandler.Instance != null && PluginOSControlHandler.Instance.gameObject != null) {
				Destroy(PluginOSControlHandler.Instance.gameObject);
			}
			
			if (eBookSystem.renderLastPage != null) {
				DestroyImmediate(eBookSystem.renderLastPage, false);
			}
			if (eBookSystem.renderCurrentPage != null) {
				DestroyImmediate(eBookSystem.renderCurrentPage, false);
			}
			
			pagesTextures.Clear();
			pagesTextures.TrimExcess();
			
			// Each part is checked first, since it may already be destroyed along with the menu.
			if (RaceCarPicture && RaceCarPicture.renderer && RaceCarPicture.renderer.material) {
				RaceCarPicture.renderer.material.mainTexture = null;
			}
			
			if (MyCarPicture && MyCarPicture.renderer && MyCarPicture.renderer.material) {
				MyCarPicture.renderer.material.mainTexture = null;
			}
			
			// Only pictures loaded from disk are destroyed, recognised by name.
			if (curRaceCarPicture) {
				if (curRaceCarPicture.name.Contains("thumb") || curRaceCarPicture.name.Contains("favorites"))
				{
					Destroy (curRaceCarPicture);
				}
			}
			
			Resources.UnloadUnusedAssets();
		}
		
		/// <summary>
		/// Static so load coroutines can call it, but it uses instance's camera, so a menu must
		/// exist. Only one alarm exists at a time. Its button closes the top dialog, restores time
		/// and input when that was the last dialog, then runs onButtonClicked if given.
		/// </summary>
		public static void AlarmAssetsUndownloaded(System.Action onButtonClicked) {
			if (alarmDialogue != null) {
				return;
			}
			
			alarmDialogue = ModalDialogWindow.CreateDialog(instance.menuCamera, LocalizationManager.GetText("UNDOWNLOADED_MSG"), 
				delegate(GuiButton sender) {
					Destroy(ModalDialogWindow.modalWindowStack.Peek().gameObject);
					alarmDialogue = null;
	
					if (ModalDialogWindow.modalWindowStack.Count <= 1) {
						Time.timeScale = 1f;
						instance.buttonTouched = false;
					}
					
					if (onButtonClicked != null) {
						onButtonClicked.Invoke();
					}
				});
			alarmDialogue.btnOkText.GetComponent<LocalizableText>().keyText = "CLOSE";
			
			// Parented under Menu Container, which also receives the intro callback.
			alarmDialogue.xForm.parent = GameObject.Find("Menu Container").transform;
			Vector3 pos = alarmDialogue.xForm.position;
			pos.z -= 6.5f;
			alarmDialogue.xForm.position = pos;
			iTween.MoveFrom(alarmDialogue.gameObject, 
			                iTween.Hash("x", 500, "time", 0.5f * Time.timeScale, 
			                            "oncomplete", "AlarmDialogueAnimFinished", "oncompletetarget",
			            				GameObject.Find("Menu Container")));
		}
		
		/// <summary>
		/// False only for chapter 1 scenes, Launch included: it strips Scene from the name and
		/// looks in storyScenes[0]. E.g. Scene4_2 needs nothing, while Scene9_1 needs a download.
		/// </summary>
		public static bool CheckSceneNeedDownloaded(String name) {
			String matchable = name.Replace("Scene", String.Empty);
			
			foreach (String theFirst in storyScenes[0]) {
				if (theFirst == matchable) {
					return false;
				}
			}
			
			return true;
		}
}
