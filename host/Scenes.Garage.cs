// The car game's garage (myCar) and favourites (favoriteCars) scenes.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterGarage()
		{
			Engine.Scenes["myCar"] = MyCar;
			Engine.Scenes["favoriteCars"] = FavoriteCars;
			// The favourites' photo frame, a prefab the scene's manager copies twice.
			Engine.Assets["MyCar/Prefabs/FavoriteFrame"] = delegate
			{
				GameObject frame = Build.Shown("FavoriteFrame", null);
				frame.transform.localScale = new Vector3(520f, 400f, 1f);
				Build.Shown("photo", frame).transform.localScale = new Vector3(0.9f, 0.85f, 1f);
				return frame;
			};
		}

		// The garage: the turntable and the car's places, the main camera and the two photo cameras, the lights and
		// backdrop of the favourites photo; on layer Gui, seen by "Gui Camera": "Gui" with the buttons exit, reset, race,
		// favourites (each in a holder the code moves) and the car's title, the dark quad, the rotate hint, the message
		// window and the story text.
		static void MyCar()
		{
			int gui = Build.Layer("Gui");
			Camera main = MainCamera(false, 5f, ~(1 << gui | 1 << Build.Layer("Menu")));
			main.transform.position = new Vector3(0f, 3f, -9f);
			main.transform.rotation = Quaternion.Euler(12f, 0f, 0f);
			Build.Shown("garage_turntable", null).transform.localScale = new Vector3(6f, 0.2f, 6f);
			Build.Obj("Dummy_CarPos").transform.rotation = Quaternion.Euler(0f, 35f, 0f);
			Build.Obj("Dummy_FavCarPos").transform.rotation = Quaternion.Euler(0f, 20f, 0f);

			GameObject manager = Build.Obj("CustomCarManager");
			manager.AddComponent<AudioSource>().playOnAwake = false;
			CustomCarManager m = manager.AddComponent<CustomCarManager>();
			m.thumbnailCamera = PhotoCamera("ThumbnailCamera", main);
			m.favoritePhotoCamera = PhotoCamera("FavoritePhotoCamera", main);
			m.spotlight1 = Build.Obj("Spotlight1", null, new Vector3(-4f, 5f, -4f));
			m.spotlight2 = Build.Obj("Spotlight2", null, new Vector3(4f, 5f, -4f));
			m.favoritesBackdrop = Build.Shown("FavoritesBackdrop", null);
			m.favoritesBackdrop.transform.position = new Vector3(0f, 0f, 8f);
			foreach (GameObject go in new GameObject[] { m.spotlight1, m.spotlight2 }) go.AddComponent<Light>().type = LightType.Spot;
			foreach (GameObject go in new GameObject[] { m.spotlight1, m.spotlight2, m.favoritesBackdrop }) go.SetActive(false);

			Camera guiCam = GuiCamera();
			GameObject root = Build.Obj("Gui");
			root.layer = gui;
			m.guiParent = root.transform;
			m.guiButtons = GuiButtons(root, guiCam, new string[] { "Exit", "Reset", "Race", "Favorites" },
				new float[] { -190f, -83.09f, -190f, 120f, 190f, -60f, 90f, -60f });
			m.carTitle = Build.Localized("CarTitle", root, new Vector3(0f, 130f, 0f)).gameObject;

			m.darkQuad = Overlay("DarkQuad", gui, new Vector3(0f, 0f, 5f), new Vector3(1000f, 800f, 1f));
			m.hintGO = Overlay("RotateHint", gui, new Vector3(0f, -40f, 0f), new Vector3(120f, 40f, 1f));
			m.hintGO.SetActive(false);
			m.msgWindow = Overlay("MsgWindow", gui, new Vector3(0f, 210f, -1f), new Vector3(400f, 60f, 1f));
			Build.Localized("MsgText", m.msgWindow, Vector3.zero);
			m.msgWindow.SetActive(false);

			GameObject story = Build.Obj("StoryText");
			story.layer = gui;
			GameObject paragraph = Build.Obj("Text Paragraph", story, new Vector3(0f, 100f, -2f));
			paragraph.AddComponent<TextParagraph>().isOnMyCar = true;
			Build.Localized("Text", paragraph, Vector3.zero);
			m.storyTextContainer = story;
			Build.Fill(m);
		}

		// The favourites: the photo frames seen by the main camera (at z 390), and on layer Gui the buttons mail, my
		// car, race, back, the dark quad and the swipe hint.
		static void FavoriteCars()
		{
			int gui = Build.Layer("Gui");
			Camera main = MainCamera(true, 300f, ~(1 << gui | 1 << Build.Layer("Menu")));
			main.transform.position = Vector3.zero;
			Camera guiCam = GuiCamera();
			GameObject root = Build.Obj("Gui");
			root.layer = gui;

			GameObject manager = Build.Obj("FavoriteCarsManager");
			manager.AddComponent<AudioSource>().playOnAwake = false;
			FavoriteCarsManager m = manager.AddComponent<FavoriteCarsManager>();
			m.guiParent = root.transform;
			m.guiButtons = GuiButtons(root, guiCam, new string[] { "Mail", "MyCar", "Race", "Back" },
				new float[] { 190f, 120f, -190f, 120f, 190f, -120f, -190f, -120f });
			m.darkQuad = Overlay("DarkQuad", gui, new Vector3(0f, 0f, 5f), new Vector3(1000f, 800f, 1f));
			m.guiHandArrows = Overlay("HandArrows", gui, new Vector3(0f, -60f, 0f), new Vector3(200f, 60f, 1f));
			m.framePrefab = (GameObject)Resources.Load("MyCar/Prefabs/FavoriteFrame");
		}

		// Buttons on layer Gui, each in a holder named after it at a place of the table (x, y pairs).
		static GuiButton[] GuiButtons(GameObject root, Camera cam, string[] names, float[] places)
		{
			GuiButton[] buttons = new GuiButton[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				GameObject holder = Build.Obj(names[i], root, new Vector3(places[2 * i], places[2 * i + 1], 0f));
				buttons[i] = Build.Quad(names[i] + "Button", holder, Vector3.zero, new Vector3(80f, 30f, 1f)).AddComponent<GuiButton>();
				buttons[i].guiCamera = cam;
				Build.Text(names[i] + "Label", buttons[i].gameObject, new Vector3(0f, 0f, -1f)).text = names[i].ToUpper();
			}
			return buttons;
		}

		static GameObject Overlay(string name, int layer, Vector3 position, Vector3 scale)
		{
			GameObject go = Build.Shown(name, null);
			go.layer = layer;
			go.transform.position = position;
			go.transform.localScale = scale;
			return go;
		}

		// A camera that renders the car into a photo: where the main camera is, clearing to a backdrop colour; off until
		// a photo is taken.
		static Camera PhotoCamera(string name, Camera main)
		{
			Camera c = Build.Camera(name, null, false, 5f, main.cullingMask, -1f);
			c.transform.position = main.transform.position;
			c.transform.rotation = main.transform.rotation;
			c.clearFlags = CameraClearFlags.SolidColor;
			c.backgroundColor = new Color(0.35f, 0.55f, 0.8f, 1f);
			c.gameObject.SetActive(false);
			return c;
		}
	}
}
