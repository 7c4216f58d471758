// The race's prefabs: the race menus (CustomRaceMenu, FavoritesRaceMenu and the garage's favourites picker).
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
		}

		// A race menu on layer Menu, seen by its own "Menu Camera" (which holds the menu script and its click sound); the
		// root's GuiManager hands it the touches. Windows: RaceTrack, RaceCar (CustomRaceMenu only), RaceDifficulty.
		static GameObject RaceMenu(string name, bool custom)
		{
			GameObject root = Build.Obj(name, null, MenuPlace);
			root.layer = Build.Layer("Menu");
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
			GameObject root = Build.Obj("RaceFavoritesSubwindow", null, MenuPlace);
			root.layer = Build.Layer("Menu");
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
			TextMesh t = Build.Text(name, parent, new Vector3(0f, y, 0f));
			t.gameObject.AddComponent<LocalizableText>();
			return t.gameObject;
		}
	}
}
