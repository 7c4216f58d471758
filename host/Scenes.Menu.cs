// The main menu (scene app_menu), added over each page: "Menu Camera" and "Menu Container" with Menu3D, on layer Menu.
// The container waits below the screen (y -52) with only its logo showing at the bottom, and slides up to y -1.7 when the
// logo is tapped: the logo at the top, a row of buttons, and under them the window each button opens. The recording bar
// is a root object of its own at the bottom, which Menu3D keeps across pages. The info dialog's help, credits and
// subscribe areas (layer Gui) lie far to the side, each seen by its own render camera.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// Where the areas of the info dialog lie (x), and how far their contents scroll: help, credits, subscribe.
		static readonly float[] GuiAreaX = { 0f, 2000f, 4000f };
		static readonly float[] GuiAreaScroll = { 1000f, 1000f, 0f };

		static void AppMenu()
		{
			int menu = Build.Layer("Menu");
			Camera cam = Build.Camera("Menu Camera", null, true, 30f, 1 << menu, 10f);
			cam.transform.position = new Vector3(0f, 0f, -50f);
			cam.clearFlags = CameraClearFlags.Depth;
			TouchPointers();

			GameObject root = Build.Obj("Menu Container", null, new Vector3(0f, -52f, 0f));
			root.layer = menu;
			Sound(root, "Menu/button", 0.3f);
			Menu3D m = root.AddComponent<Menu3D>();
			m.menuCamera = cam;
			Build.Quad("OutsideMenu", root, new Vector3(0f, 0f, 5f), new Vector3(200f, 200f, 1f));
			m.logoGrey = Button("LogoCyteraGrey", root, -32f, 27f, 12f, 5f);
			m.logoColor = Button("LogoCyteraColor", root, -32f, 27f, 12f, 5f);
			m.pagesButton = Button("button_pages", root, -30f, 17f, 8f, 6f);
			m.readButton = Button("button_read", root, -20f, 17f, 8f, 6f);
			m.myCarButton = Button("button_mycar", root, -10f, 17f, 8f, 6f);
			m.infoButton = Button("button_info", root, 0f, 17f, 8f, 6f);
			m.raceButton = Button("button_race", root, 10f, 17f, 8f, 6f);
			m.musicButton = Button("button_music", root, 20f, 17f, 8f, 6f);
			m.languageButton = Button("button_language", root, 30f, 17f, 8f, 6f);
			Build.Text("LanguageText", m.languageButton, new Vector3(0f, -4f, 0f));

			// Pages: the chapters, the preview of the chosen page (tapped to go there) and a row of thumbnails per chapter.
			m.pagesSubwindow = Window("Submenu_Pages", root);
			GameObject pagesWindow = m.pagesSubwindow.transform.Find("Submenu_Window").gameObject;
			GameObject chapters = Build.Obj("Chapters", pagesWindow, new Vector3(0f, 0f, -0.5f));
			for (int c = 1; c <= 4; c++) Button("Chapter" + c, chapters, -31f, 18f - 6f * c, 11f, 5f);
			Build.Shown("ChapterHighlight", chapters).transform.localPosition = new Vector3(-31f, 12f, 0.25f);
			m.pagesPicture = Button("PagesPicture", pagesWindow, 12f, 4f, 44f, 22f);
			GameObject thumbnails = Build.Obj("Thumbnails", m.pagesSubwindow, new Vector3(0f, 0f, -0.5f));
			int[] chapterPages = { 15, 9, 10, 4 };
			for (int c = 1; c <= 4; c++)
			{
				GameObject row = Build.Obj("Thumbnails" + c, thumbnails);
				for (int p = 1; p <= chapterPages[c - 1]; p++) Button("Thumbnail" + p, row, -30f + 4.2f * (p - 1), -13f, 4f, 3f);
			}

			// Read: the four options, each shown on while its renderer is enabled, and the recording mode.
			m.readSubwindow = Window("Submenu_Read", root);
			m.readOn = Button("ReadOn", m.readSubwindow, -25f, 10f, 5f, 4f);
			m.autoFlipOn = Button("AutoOn", m.readSubwindow, -25f, 4f, 5f, 4f);
			m.youngOn = Button("YoungOn", m.readSubwindow, -25f, -2f, 5f, 4f);
			m.useRecordingOn = Button("UseRecordingOn", m.readSubwindow, -25f, -8f, 5f, 4f);
			m.recordMode = Button("RecordMode", m.readSubwindow, 15f, 0f, 16f, 12f);
			m.recordModeOff = Build.Shown("RecordModeOff", m.recordMode);
			m.recordModeOn = Build.Shown("RecordModeOn", m.recordMode);

			m.languageSubwindow = Window("Submenu_Language", root);
			string[] languages = Settings.Languages;
			for (int i = 0; i < languages.Length; i++) Button(languages[i], m.languageSubwindow, -20f + 20f * (i % 3), 9f - 8f * (i / 3), 16f, 6f);

			// My car: the car's picture and name, the previous and next car, and the button that opens the garage (or buys).
			m.mycarSubwindow = Window("Submenu_MyCar", root);
			m.MyCarPicture = Button("MyCarPicture", m.mycarSubwindow, 0f, 3f, 30f, 18f);
			m.MyCarTitle = Title("MyCarTitle", m.mycarSubwindow);
			m.MyCarFavTitle = Title("MyCarFavTitle", m.mycarSubwindow);
			m.favoritesIconCar = Build.Shown("FavoritesIconCar", m.mycarSubwindow);
			Button("MyCarLeftButton", m.mycarSubwindow, -22f, 3f, 6f, 6f);
			Button("MyCarRightButton", m.mycarSubwindow, 22f, 3f, 6f, 6f);
			m.MySelectTitle = Build.Text("MySelectTitle", Button("MyCarSelectButton", m.mycarSubwindow, 0f, -12f, 14f, 5f), Vector3.zero).gameObject;
			m.myCarLockedSubwindow = Window("Submenu_MyCarLocked", root);

			// Race: the track, then the car, then the difficulty.
			m.raceTrackSubwindow = Window("Submenu_RaceTrack", root);
			m.RaceTrackPicture = Button("TrackPicture", m.raceTrackSubwindow, 0f, 3f, 30f, 18f);
			m.RaceTrackTitle = Title("RaceTrackTitle", m.raceTrackSubwindow);
			Button("TrackLeftButton", m.raceTrackSubwindow, -22f, 3f, 6f, 6f);
			Button("TrackRightButton", m.raceTrackSubwindow, 22f, 3f, 6f, 6f);
			m.myTrackSelectedTitle = Build.Text("TrackSelectText", Button("RaceTrackSelectButton", m.raceTrackSubwindow, 0f, -12f, 14f, 5f), Vector3.zero);
			m.raceCarSubwindow = Window("Submenu_RaceCar", root);
			m.RaceCarPicture = Button("RaceCarPicture", m.raceCarSubwindow, 0f, 3f, 30f, 18f);
			m.RaceCarTitle = Title("RaceCarTitle", m.raceCarSubwindow);
			m.RaceCarFavTitle = Title("RaceCarFavTitle", m.raceCarSubwindow);
			m.favoritesIconRace = Build.Shown("FavoritesIconRace", m.raceCarSubwindow);
			Button("RaceLeftButton", m.raceCarSubwindow, -22f, 3f, 6f, 6f);
			Button("RaceRightButton", m.raceCarSubwindow, 22f, 3f, 6f, 6f);
			m.RaceCarSelectText = Build.Text("RaceCarSelectText", Button("RaceCarSelectButton", m.raceCarSubwindow, 0f, -12f, 14f, 5f), Vector3.zero);
			m.raceDifficultySubwindow = Window("Submenu_RaceDifficulty", root);
			m.RaceDifficultyButtons = new GameObject[] {
				Button("DifficultyEasy", m.raceDifficultySubwindow, -20f, 0f, 14f, 10f),
				Button("DifficultyNormal", m.raceDifficultySubwindow, 0f, 0f, 14f, 10f),
				Button("DifficultyHard", m.raceDifficultySubwindow, 20f, 0f, 14f, 10f) };
			m.raceLockedSubwindow = Window("Submenu_RaceLocked", root);

			Video(root);
			m.recordingSubwindow = RecordingBar(m);
			m.InfoDlgCN = InfoDialog(root);
			// The info windows come from the prefab for the store in Awake; the SD one has four tabs.
			m.InfoIphoneButtons = new GameObject[4];
			Build.Fill(m);
			// The windows start closed.
			foreach (GameObject w in new GameObject[] { m.pagesSubwindow, m.readSubwindow, m.languageSubwindow, m.mycarSubwindow,
				m.raceCarSubwindow, m.raceTrackSubwindow, m.myCarLockedSubwindow, m.raceLockedSubwindow, m.raceDifficultySubwindow,
				m.recordingSubwindow })
				w.SetActiveRecursively(false);
		}

		// A tappable part of the menu: a quad with its collider, just in front of its parent.
		static GameObject Button(string name, GameObject parent, float x, float y, float w, float h)
		{
			return Build.Quad(name, parent, new Vector3(x, y, -0.5f), new Vector3(w, h, 1f));
		}

		// A window under the row of buttons, with a background that takes the taps that miss its buttons.
		static GameObject Window(string name, GameObject root)
		{
			GameObject w = Build.Obj(name, root, new Vector3(0f, -7f, 0f));
			Build.Quad("Submenu_Window", w, Vector3.zero, new Vector3(76f, 34f, 1f));
			return w;
		}

		static GameObject Title(string name, GameObject parent)
		{
			return Build.Localized(name, parent, new Vector3(0f, 14f, -0.5f)).gameObject;
		}

		// The recording bar: record the page again, the previous and next pages, close; while recording, the countdown,
		// which a tap stops.
		static GameObject RecordingBar(Menu3D m)
		{
			GameObject bar = Build.Obj("Submenu_Recording", null, new Vector3(0f, -25f, -5f));
			bar.layer = Build.Layer("Menu");
			m.recordPrevScene = Button("RecordPrevScene", bar, -27f, 0f, 8f, 5f);
			m.recordScene = Button("RecordScene", bar, -9f, 0f, 8f, 5f);
			m.recordNextScene = Button("RecordNextScene", bar, 9f, 0f, 8f, 5f);
			m.recordExit = Button("RecordCloseMenu", bar, 27f, 0f, 8f, 5f);
			m.recordPrevLabel = Build.Text("RecordPrevLabel", bar, new Vector3(-27f, -3.5f, -0.5f)).gameObject;
			m.recordSceneLabel = Build.Text("RecordSceneLabel", bar, new Vector3(-9f, -3.5f, -0.5f)).gameObject;
			m.recordNextLabel = Build.Text("RecordNextLabel", bar, new Vector3(9f, -3.5f, -0.5f)).gameObject;
			m.recordExitLabel = Build.Text("RecordExitLabel", bar, new Vector3(27f, -3.5f, -0.5f)).gameObject;
			m.recordingLabel = Build.Text("RecordingLabel", bar, new Vector3(0f, 0f, -0.5f)).gameObject;
			m.recordingLabel.AddComponent<BoxCollider>().size = new Vector3(30f, 5f, 1f);
			return bar;
		}

		// The info dialog's areas (layer Gui): help text, credits with links, and the newsletter form. Each has a render
		// camera for HD and one for SD; Menu3D keeps the pair it needs.
		static GameObject InfoDialog(GameObject root)
		{
			GameObject info = Build.Obj("InfoDlgCN", root, new Vector3(1000f, 0f, 0f));
			string[] areas = { "Help", "Credits", "Subscribe" };
			for (int i = 0; i < areas.Length; i++)
			{
				GameObject content = Build.Obj("GuiArea" + areas[i], info, new Vector3(GuiAreaX[i], 0f, 0f));
				content.layer = Build.Layer("Gui");
				GuiAreaCamera("GuiArea" + areas[i] + "Camera", info, i).myContent = content;
				GuiAreaCamera("GuiArea" + areas[i] + "CameraIphone", info, i).myContent = content;
			}
			GameObject help = info.transform.Find("GuiAreaHelp").gameObject;
			Build.Text("text_help", help, new Vector3(-240f, 240f, 0f)).text = "Tap the logo to open the menu.\nSwipe to turn the pages.";
			GameObject credits = info.transform.Find("GuiAreaCredits").gameObject;
			Build.Text("text_credits", credits, new Vector3(-240f, 240f, 0f)).text = "Credits";
			GuiLink("link_credits", credits, new Vector3(0f, 100f, 0f), "https://www.example.com/");

			GameObject subscribe = info.transform.Find("GuiAreaSubscribe").gameObject;
			Build.Quad("gui_help_subscribe_checkbox", subscribe, new Vector3(-150f, 100f, 0f), new Vector3(60f, 60f, 1f));
			Build.Shown("gui_help_subscribe_check", subscribe).transform.localPosition = new Vector3(-150f, 100f, -1f);
			Build.Quad("gui_help_subscribe_textbox", subscribe, Vector3.zero, new Vector3(400f, 60f, 1f));
			Build.Text("text_subscribe_7", subscribe, new Vector3(0f, 0f, -1f)).text = "e-mail";
			Build.Text("text_subscribe_mail", subscribe, new Vector3(0f, 0f, -1f));
			GuiLink("gui_help_subscribe_submit", subscribe, new Vector3(0f, -100f, 0f), "https://www.example.com/newsletter");
			Build.Shown("gui_help_subscribe_disabled", subscribe).transform.localPosition = new Vector3(0f, -100f, 0f);
			Build.Text("text_subscribe_6", subscribe, new Vector3(0f, -100f, -1f)).text = "Submit";
			Build.Text("text_subscribe_6_disabled", subscribe, new Vector3(0f, -100f, -1f)).text = "Submit";
			GuiLink("text_subscribe_privacy", subscribe, new Vector3(0f, -200f, 0f), "https://www.example.com/privacy");
			return info;
		}

		static void GuiLink(string name, GameObject parent, Vector3 localPosition, string link)
		{
			Build.Quad(name, parent, localPosition, new Vector3(400f, 60f, 1f)).AddComponent<LinkHolder>().link = link;
		}

		// The render camera of an info area (0 help, 1 credits, 2 subscribe): 512 units seen into a 512-pixel texture.
		public static GuiAreaRenderer GuiAreaCamera(string name, GameObject parent, int area)
		{
			Camera c = Build.Camera(name, parent, true, 256f, 1 << Build.Layer("Gui"), -5f);
			c.transform.localPosition = new Vector3(GuiAreaX[area], 0f, -10f);
			GuiAreaRenderer r = c.gameObject.AddComponent<GuiAreaRenderer>();
			r.renderWidth = 512;
			r.renderHeight = 512;
			r.maxScrollLimit = GuiAreaScroll[area];
			return r;
		}

		// The full-screen video player, kept with the menu, with the in-scene screen that it hides on this platform
		// (nothing in the scripts starts a video).
		static void Video(GameObject root)
		{
			GameObject video = Build.Obj("VideoPlayer", root);
			Build.Shown("Background", video);
			Build.Shown("Screen", video);
			video.AddComponent<VideoPlayer>().videoName = "Video/intro.mp4";
			video.AddComponent<PlayVideo>().videoPath = "Video/intro.mp4";
		}

		// The touch pointers, and the object that receives the store's answers, which TouchHighlight keeps across scenes.
		static void TouchPointers()
		{
			Camera cam = Build.Camera("Touch Camera", null, true, 12.5f, 0, -10f);
			TouchHighlight touch = cam.gameObject.AddComponent<TouchHighlight>();
			touch.touchPointer = Build.Shown("TouchPointer", cam.gameObject);
			touch.touchPointer.SetActive(false);
			touch.ThreeIAPManager = Build.Obj("ThreeIAPManager");
			touch.ThreeIAPManager.AddComponent<ThreeIAPManager>();
		}
	}
}
