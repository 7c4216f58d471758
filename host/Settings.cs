// The project settings that Unity keeps outside the scripts: layers, tags, the scene list, and which scenes an asset
// bundle holds.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Settings
	{
		public const string FirstScene = "Start";

		public static readonly string[] Layers = {
			"Menu", "Gui", "StoryTouchable", "StoryText", "StoryTextHighlight", "Car", "Wall", "NormalRoad", "DustRoad", "StartSensor"
		};

		public static readonly List<string> StoryPages = Pages(
			"1_1", "1_2", "2_1", "2_2", "3_1", "4_1", "4_2", "5_1", "5_2", "5_3", "6_1", "7_1", "7_2", "8_1",
			"9_1", "10_1", "10_2", "11_1", "12_1", "13_1", "14_1", "15_1", "16_1",
			"17_1", "18_1", "18_2", "19_1", "19_2", "19_3", "20_1", "20_2", "20_3", "20_4",
			"21_1", "22_1", "23_1", "24_1");

		// The offered languages, in the order of the menu's language buttons.
		public static readonly string[] Languages = { "English", "French", "German", "Italian", "Spanish", "Swedish", "Chinese", "Japanese", "Korean" };

		static List<string> Pages(params string[] numbers)
		{
			List<string> pages = new List<string>();
			foreach (string p in numbers) pages.Add("Scene" + p);
			return pages;
		}

		public static void Apply(string contentFolder)
		{
			for (int i = 0; i < Layers.Length; i++) Engine.Layers[Layers[i]] = 8 + i;
			Engine.SceneOrder.AddRange(new string[] { FirstScene, "Installer", "Launch", "Cover" });
			Engine.SceneOrder.AddRange(StoryPages);
			Engine.SceneOrder.AddRange(new string[] { "app_menu", "myCar", "favoriteCars", "race_tko", "race_ita", "race_eng", "race_rs" });
			// The scenes that an asset bundle holds: the Scene lines of the content server's manifests.
			foreach (string manifest in Directory.GetFiles(contentFolder, "*.assetbundle"))
				foreach (KeyValuePair<string, string> entry in Servers.ContentServer.Entries(manifest))
					if (entry.Key == "Scene")
						Engine.SceneBundles[entry.Value] = Path.GetFileNameWithoutExtension(manifest);
			// Cars ghosting through each other: the Ignore Raycast layer passes through cars.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Car"), true);
			// The cars' front sensors (Default) meet only cars; cars, ghosts and sensors never meet the GUI or the menus.
			foreach (string layer in new string[] { "Wall", "NormalRoad", "DustRoad", "StartSensor" })
				Physics.IgnoreLayerCollision(0, LayerMask.NameToLayer(layer), true);
			foreach (int layer in new int[] { 0, 2, LayerMask.NameToLayer("Car") })
			{
				Physics.IgnoreLayerCollision(layer, LayerMask.NameToLayer("Menu"), true);
				Physics.IgnoreLayerCollision(layer, LayerMask.NameToLayer("Gui"), true);
			}
		}
	}
}
