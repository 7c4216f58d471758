// The race's prefabs: the race menus (CustomRaceMenu, FavoritesRaceMenu and the garage's favourites picker), the race's
// GUI (start lights, tutorial, messages, the end-race and pause menus), the ghost trigger, the cars' shadows and the AI cars.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		// Where the race menus stand, away from every scene's things, so that no car's sensor meets their buttons.
		static readonly Vector3 MenuPlace = new Vector3(0f, 5000f, 0f);

		static void RegisterRace()
		{
			Engine.Assets["Menu/Prefabs/CustomRaceMenu"] = delegate { return RaceMenu("CustomRaceMenu", true); };
			Engine.Assets["Menu/Prefabs/FavoritesRaceMenu"] = delegate { return RaceMenu("FavoritesRaceMenu", false); };
			Engine.Assets["Menu/Prefabs/RaceFavoritesSubwindow"] = RaceFavoritesSubwindow;
			const string gui = "Race/Prefabs/Gui/";
			foreach (string tutorial in new string[] { "GuiTutorial", "GuiTutorialIpad" })
			{
				string name = tutorial;
				Engine.Assets[gui + name] = delegate { GameObject t = HudRoot(name, new Vector3(0f, 0f, 5f)); Build.Shown("picture", t); return t; };
			}
			Engine.Assets[gui + "StartLights"] = StartLights;
			Engine.Assets[gui + "WrongWayMsg"] = delegate { return Message("WrongWayMsg", 60f, "WRONG WAY"); };
			Engine.Assets[gui + "FinishMessage"] = delegate { return Message("FinishMessage", 40f, "FINISH"); };
			Engine.Assets[gui + "TapToContinue"] = delegate { return Message("TapToContinue", -100f, "TAP TO CONTINUE"); };
			Engine.Assets[gui + "GuiEndRaceMenu"] = EndRaceMenu;
			Engine.Assets[gui + "GuiPauseMenu"] = PauseMenu;
			Engine.Assets["Race/Prefabs/GhostTrigger"] = delegate
			{
				GameObject go = Build.Obj("GhostTrigger");
				go.layer = Build.Layer("Car");
				BoxCollider box = go.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(1.8f, 1f, 4f);
				go.AddComponent<GhostTrigger>();
				return go;
			};
			foreach (string shadow in new string[] { "mcqueen", "francesco", "nigel", "corvette", "shu", "max", "raoul", "carla",
				"playerCar1", "playerCar2", "playerCar3", "playerCar4", "playerCar5" })
			{
				string name = "CarShadow_" + shadow;
				Engine.Assets["Race/Prefabs/Effects/" + name] = delegate { return Build.Shown(name, null); };
			}
			// The opponents that the race scenes' AISpawner picks from: four shared, then the unique ones.
			for (int i = 1; i <= 8; i++)
			{
				string name = "ai_car_" + i;
				Engine.Assets["Race/Prefabs/AICars/" + name] = delegate { return CarBody(name, typeof(AICarController), true); };
			}
		}

		// Where the race's GUI stands, seen by the race scenes' "Gui Camera", away from the track.
		public static readonly Vector3 HudPlace = new Vector3(0f, 3000f, 0f);

		internal static GameObject HudRoot(string name, Vector3 offset)
		{
			GameObject root = Build.Obj(name, null, HudPlace + offset);
			root.layer = Build.Layer("Gui");
			return root;
		}

		// The start lights, in front of the camera that holds them: three reds, greens and yellows that the controller
		// scales up from nothing, and the closing animation.
		static UnityEngine.Object StartLights()
		{
			GameObject root = Build.Obj("StartLights", null, new Vector3(0f, 0.6f, 4f));
			root.AddComponent<Animation>().clips.Add(Build.Clip("close", 0.5f));
			foreach (string light in new string[] { "red", "green", "yellow" })
				for (int i = 1; i <= 3; i++)
					Build.Shown(light + i, root).transform.localPosition = new Vector3(-0.6f + 0.4f * i, 0f, 0f);
			foreach (Transform t in root.transform) t.localScale = Vector3.zero;
			root.AddComponent<StartLightsController>();
			return root;
		}

		// A line of text over the race, with a backing quad.
		static GameObject Message(string name, float y, string text)
		{
			GameObject root = HudRoot(name, new Vector3(0f, y, -2f));
			Build.Shown("back", root).transform.localScale = new Vector3(200f, 40f, 1f);
			Build.Text("text", root, new Vector3(0f, 0f, -1f)).text = text;
			return root;
		}

		// The end of the race: the three cups (bronze named defeat), the lose and win icons, the place, the text, and the
		// Restart and Exit buttons in that order.
		static UnityEngine.Object EndRaceMenu()
		{
			GameObject root = HudRoot("GuiEndRaceMenu", new Vector3(0f, 0f, -4f));
			GuiManager manager = root.AddComponent<GuiManager>();
			foreach (string name in new string[] { "gui_end_defeat_cup", "gui_end_silver_cup", "gui_end_victory_cup" })
				Build.Shown(name, root).transform.localPosition = new Vector3(-60f, 40f, 0f);
			foreach (string name in new string[] { "gui_end_defeat_mater", "gui_end_victory_mater" })
				Build.Shown(name, root).transform.localPosition = new Vector3(80f, 40f, 0f);
			Build.Text("gui_racePos", root, new Vector3(20f, 40f, -1f));
			Build.Localized("text_endrace", root, new Vector3(0f, -20f, -1f));
			List<GuiButton> buttons = new List<GuiButton>();
			Build.Text("label", Button("btn_restart", root, -70f, -90f, 110f, 40f, null, buttons), new Vector3(0f, 0f, -1f)).text = "RESTART";
			Build.Localized("label", Button("btn_exit", root, 70f, -90f, 110f, 40f, null, buttons), new Vector3(0f, 0f, -1f)).keyText = "INGAME_PAUSE_EXIT";
			manager.guiButtons = buttons.ToArray();
			root.AddComponent<EndRaceMenuController>();
			return root;
		}

		// The pause window and its background, which the controller detaches; the buttons Exit, Restart and Resume in
		// that order.
		static UnityEngine.Object PauseMenu()
		{
			GameObject root = HudRoot("GuiPauseMenu", new Vector3(0f, 0f, -6f));
			GuiManager manager = root.AddComponent<GuiManager>();
			GameObject bg = Build.Shown("gui_bg", root);
			bg.transform.localPosition = new Vector3(0f, 0f, 1f);
			bg.transform.localScale = new Vector3(500f, 400f, 1f);
			List<GuiButton> buttons = new List<GuiButton>();
			string[] names = { "btn_exit", "btn_restart", "btn_resume" };
			string[] labels = { "", "RESTART", "RESUME" };
			for (int i = 0; i < names.Length; i++)
			{
				TextMesh label = Build.Text("label", Button(names[i], root, 0f, 60f - 60f * i, 140f, 40f, null, buttons), new Vector3(0f, 0f, -1f));
				label.text = labels[i];
				if (i == 0) label.gameObject.AddComponent<LocalizableText>().keyText = "INGAME_PAUSE_EXIT";
			}
			manager.guiButtons = buttons.ToArray();
			root.AddComponent<PauseMenuController>();
			return root;
		}

		// A race menu on layer Menu, seen by its own "Menu Camera" (which holds the menu script and its click sound); the
		// root's GuiManager hands it the touches. Windows: RaceTrack, RaceCar (CustomRaceMenu only), RaceDifficulty.
		static GameObject RaceMenu(string name, bool custom)
		{
			GameObject root = MenuRoot(name, MenuPlace);
			GuiManager manager = root.AddComponent<GuiManager>();
			Camera cam = Build.Camera("Menu Camera", root, true, 160f, 1 << root.layer, 20f);
			cam.clearFlags = CameraClearFlags.Depth;
			cam.gameObject.AddComponent<AudioSource>().playOnAwake = false;
			List<GuiButton> buttons = new List<GuiButton>();

			GameObject track = Build.Obj("RaceTrack", root);
			GameObject trackTitle = Title("RaceTrackTitle", track, 95f);
			GameObject trackPicture = Button("TrackPicture", track, 0f, 20f, 220f, 130f, cam, buttons);
			Button("TrackLeft", track, -150f, 20f, 50f, 50f, cam, buttons);
			Button("TrackRight", track, 150f, 20f, 50f, 50f, cam, buttons);
			GameObject trackSelect = Button("RaceTrackSelect", track, 0f, -85f, 120f, 40f, cam, buttons);
			TextMesh trackSelectText = Build.Text("RaceTrackSelectText", trackSelect, new Vector3(0f, 0f, -1f));

			GameObject car = null, carTitle = null, carPicture = null, favoriteIcon = null;
			TextMesh carSelectText = null;
			if (custom)
			{
				car = Build.Obj("RaceCar", root);
				carTitle = Title("RaceCarTitle", car, 95f);
				favoriteIcon = Build.Shown("FavoriteCarIcon", car);
				favoriteIcon.transform.localPosition = new Vector3(90f, 95f, 0f);
				carPicture = Button("RaceCarPicture", car, 0f, 20f, 220f, 130f, cam, buttons);
				Button("RaceLeft", car, -150f, 20f, 50f, 50f, cam, buttons);
				Button("RaceRight", car, 150f, 20f, 50f, 50f, cam, buttons);
				carSelectText = Build.Text("RaceCarSelectText", Button("RaceCarSelect", car, 0f, -85f, 120f, 40f, cam, buttons), new Vector3(0f, 0f, -1f));
			}

			GameObject difficulty = Build.Obj("RaceDifficulty", root);
			GameObject[] levels = new GameObject[3];
			string[] levelNames = { "DifficultyEasy", "DifficultyNormal", "DifficultyHard" };
			for (int i = 0; i < levels.Length; i++) levels[i] = Button(levelNames[i], difficulty, -120f + 120f * i, 0f, 100f, 100f, cam, buttons);
			// The cancel button comes last: the garage writes its favourites window's buttons over the array's end.
			GameObject cancel = Button("CancelMenu", root, -200f, 130f, 50f, 50f, cam, buttons);
			manager.guiButtons = buttons.ToArray();
			manager.guiCamera = cam;

			if (custom)
			{
				CustomRaceMenu m = cam.gameObject.AddComponent<CustomRaceMenu>();
				m.menuCamera = cam;
				m.raceTrackSubwindow = track;
				m.raceCarSubwindow = car;
				m.raceDifficultySubwindow = difficulty;
				m.cancelMenuButton = cancel;
				m.RaceTrackPicture = trackPicture;
				m.RaceTrackTitle = trackTitle;
				m.RaceTrackSelectText = trackSelectText;
				m.RaceCarPicture = carPicture;
				m.RaceCarTitle = carTitle;
				m.RaceCarSelectText = carSelectText;
				m.FavoriteCarIcon = favoriteIcon;
				m.RaceDifficultyButtons = levels;
			}
			else
			{
				FavoritesRaceMenu m = cam.gameObject.AddComponent<FavoritesRaceMenu>();
				m.menuCamera = cam;
				m.raceTrackSubwindow = track;
				m.raceDifficultySubwindow = difficulty;
				m.cancelMenuButton = cancel;
				m.RaceTrackPicture = trackPicture;
				m.RaceTrackTitle = trackTitle;
				m.RaceDifficultyButtons = levels;
			}
			return root;
		}

		// The garage's favourite-slot picker, added to CustomRaceMenu: the slot's photo, arrows, save and cancel, over a
		// window that takes the touches around them.
		static UnityEngine.Object RaceFavoritesSubwindow()
		{
			GameObject root = MenuRoot("RaceFavoritesSubwindow", MenuPlace);
			GameObject window = Build.Quad("Submenu_Window", root, new Vector3(0f, 0f, 1f), new Vector3(420f, 280f, 1f));
			window.AddComponent<GuiButton>();
			Title("FavoritesTitle", Build.Obj("FavoritesHeader", window), 110f);
			string[,] buttons = { { "FavoritesPicture", "FavoritesPicture" }, { "FavoritesLeftButton", "FavoritesLeft" },
				{ "FavoritesRightButton", "FavoritesRight" }, { "FavoritesSaveButton", "FavoritesSave" }, { "FavoritesCancelButton", "FavoritesCancel" } };
			float[,] places = { { 0f, 20f, 220f, 130f }, { -150f, 20f, 50f, 50f }, { 150f, 20f, 50f, 50f }, { 70f, -95f, 110f, 40f }, { -70f, -95f, 110f, 40f } };
			for (int i = 0; i < buttons.GetLength(0); i++)
				Button(buttons[i, 0], window, places[i, 0], places[i, 1], places[i, 2], places[i, 3], null, null).GetComponent<GuiButton>().btnName = buttons[i, 1];
			return root;
		}

		// A tappable quad with a GuiButton, on its parent's layer.
		static GameObject Button(string name, GameObject parent, float x, float y, float w, float h, Camera cam, List<GuiButton> list)
		{
			GameObject go = Build.Quad(name, parent, new Vector3(x, y, 0f), new Vector3(w, h, 1f));
			GuiButton b = go.AddComponent<GuiButton>();
			b.guiCamera = cam;
			if (list != null) list.Add(b);
			return go;
		}

		// A localized title text.
		static GameObject Title(string name, GameObject parent, float y)
		{
			return Build.Localized(name, parent, new Vector3(0f, y, 0f)).gameObject;
		}
	}
}
