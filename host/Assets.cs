// Placeholder assets by path, for the art that the scripts load: blank textures, silent clips, plain materials and fonts.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Assets
	{
		public static void Register()
		{
			foreach (string res in new string[] { "HD", "SD" })
				Engine.RegisterPlaceholder("Installer/install_font_" + res, typeof(Font));
			RegisterLocutions();
			RegisterPartsBar();
		}

		// The garage's parts strip: its skin (the bar's background gives the strip's height), the part icons (the first
		// one gives every item's size), the check mark, the separator and the arrows, at HD and SD sizes.
		static void RegisterPartsBar()
		{
			foreach (string res in new string[] { "HD", "SD" })
			{
				bool hd = res == "HD";
				int bar = hd ? 145 : 96, icon = hd ? 110 : 72;
				string skinPath = "MyCar/customize_bar_" + res.ToLower();
				Engine.Assets[skinPath] = delegate
				{
					GUISkin skin = (GUISkin)Engine.Placeholder(typeof(GUISkin), skinPath);
					skin.scrollView.normal.background = new Texture2D(16, bar);
					skin.verticalScrollbar.fixedWidth = hd ? 15f : 10f;
					return skin;
				};
				string path = "MyCar/Textures/interface/" + res + "/";
				foreach (CarPart part in PartsListData.parts)
					if (part.iconName != "") Sized(path + "parts/" + part.iconName, icon, icon);
				Sized(path + "check", icon, icon);
				Sized(path + "separator", hd ? 20 : 14, icon);
				Sized(path + "bar_left", hd ? 40 : 26, bar);
				Sized(path + "bar_right", hd ? 40 : 26, bar);
			}
		}

		static void Sized(string path, int width, int height)
		{
			Engine.Assets[path] = delegate
			{
				Texture2D t = new Texture2D(width, height);
				t.name = path.Substring(path.LastIndexOf('/') + 1);
				return t;
			};
		}

		// The narration: a blank clip per name in every offered language, as LocalizationManager builds its paths.
		static void RegisterLocutions()
		{
			string[] story = { "Cover", "Race Select_Car", "Race Select_Track", "Race A", "Race B",
				"Scene2_1 Schnell", "Scene2_1 Clutchgoneski", "Scene2_1 Camino", "Scene2_2 Lightning", "Scene2_2 Francesco",
				"Scene3_1 Curves", "Scene3_1 Dirt", "Scene3_1 Straight", "Scene11_1 Lightning", "Scene11_1 Francesco" };
			string[] myCar = { "Customize1 A", "Customize1 B", "Customize1 C", "Customize2 A", "Customize2 B", "Customize3 A",
				"Customize4 A", "Customize4 B", "Customize5 A", "Customize5 B" };
			foreach (string language in Settings.Languages)
			{
				foreach (string name in story) Voice("Story/Locutions/" + language + "/" + name);
				foreach (string page in Settings.StoryPages) Voice("Story/Locutions/" + language + "/" + page);
				foreach (string name in myCar) Voice("MyCar/Locutions/" + language + "/" + name);
			}
		}

		// A silent clip of a few seconds, as narration lasts.
		static void Voice(string path)
		{
			Engine.Assets[path] = delegate { return Scenes.Clip(path, 3f); };
		}
	}
}
