// The main menu (scene app_menu), added over each page: "Menu Camera" and "Menu Container" with Menu3D, its buttons,
// windows and texts on layer Menu.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void AppMenu()
		{
			int menu = Build.Layer("Menu");
			Camera cam = Build.Camera("Menu Camera", null, true, 10f, 1 << menu, 10f);
			cam.clearFlags = CameraClearFlags.Depth;
			GameObject root = Build.Obj("Menu Container");
			root.layer = menu;
			root.AddComponent<AudioSource>().playOnAwake = false;
			Menu3D m = root.AddComponent<Menu3D>();
			m.menuCamera = cam;

			m.MyCarTitle = Title("MyCarTitle", root);
			m.RaceCarTitle = Title("RaceCarTitle", root);
			m.RaceTrackTitle = Title("RaceTrackTitle", root);
			m.MySelectTitle = Build.Text("MySelectTitle", Build.Shown("MySelectButton", root), Vector3.zero).gameObject;
			m.RaceCarSelectText = Build.Text("RaceCarSelectText", Build.Shown("RaceCarSelectButton", root), Vector3.zero);
			m.myTrackSelectedTitle = Build.Text("TrackSelectText", Build.Shown("TrackSelectButton", root), Vector3.zero);
			m.languageButton = Build.Shown("LanguageButton", root);
			Build.Text("LanguageText", m.languageButton, Vector3.zero);
			m.RaceDifficultyButtons = new GameObject[] { Build.Shown("Easy", root), Build.Shown("Medium", root), Build.Shown("Hard", root) };

			GameObject info = Build.Obj("InfoDlgCN", root);
			foreach (string area in new string[] { "Help", "Credits", "Subscribe" })
			{
				Build.Shown("GuiArea" + area, info);
				GuiAreaCamera("GuiArea" + area + "Camera", info);
				GuiAreaCamera("GuiArea" + area + "CameraIphone", info);
			}
			GameObject subscribe = info.transform.Find("GuiAreaSubscribe").gameObject;
			foreach (string part in new string[] { "gui_help_subscribe_check", "gui_help_subscribe_disabled", "gui_help_subscribe_submit" })
				Build.Quad(part, subscribe, Vector3.zero, Vector3.one);
			foreach (string part in new string[] { "text_subscribe_6", "text_subscribe_6_disabled", "text_subscribe_7", "text_subscribe_mail" })
				Build.Text(part, subscribe, Vector3.zero);
			m.InfoDlgCN = info;
			Build.Fill(m);
			// The windows start closed.
			foreach (GameObject w in new GameObject[] { m.pagesSubwindow, m.readSubwindow, m.languageSubwindow, m.mycarSubwindow,
				m.raceCarSubwindow, m.raceTrackSubwindow, m.myCarLockedSubwindow, m.raceLockedSubwindow, m.raceDifficultySubwindow,
				m.recordingSubwindow })
				w.SetActiveRecursively(false);
		}

		static GameObject Title(string name, GameObject parent)
		{
			TextMesh t = Build.Text(name, parent, Vector3.zero);
			t.gameObject.AddComponent<LocalizableText>();
			return t.gameObject;
		}

		// A camera that renders a scrolling area of the info window into a texture.
		public static GameObject GuiAreaCamera(string name, GameObject parent)
		{
			Camera c = Build.Camera(name, parent, true, 5f, 1 << Build.Layer("Gui"), -5f);
			GuiAreaRenderer r = c.gameObject.AddComponent<GuiAreaRenderer>();
			r.renderWidth = 512;
			r.renderHeight = 512;
			return c.gameObject;
		}
	}
}
