using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// State shared by every scene: screen size and resource resolution, the race picked in the menus,
/// the car slots, and a few helpers.
/// </summary>
public class Globals
{
	public static int ScreenWidth
	{
		get { return Screen.width; }
	}
	
	public static int ScreenHeight
	{
		get { return Screen.height; }
	}
	
	// Set by GameManager.SetupResourceSize from the screen size.
	public static float screenAspectRatio = 1.25f;
	// Aspect ratio the GUI layouts are made for.
	public static float baseAspectRatio = 1.25f;
	public static string resType = "HD";
	
	public static string lastSceneName;
	
	public static int raceIndex = 0;
	public static int selectedRaceDifficulty = 0;
	
	public static int normalCarsSlotCount = 5;
	public static int favoriteCarsSlotCount = 5;
	// Files saved without a version start with a part count below 1000.
	public static int carSavesFormatVersion = 1000;
	
	public static bool soundFxOn = true;
	
	public static EnumAndroidTargetStore targetAndroidStore = EnumAndroidTargetStore.ANDROID_STORE;
	
	/// <summary>
	/// Returns null when the file is missing or is not an image. The texture takes the file's name.
	/// </summary>
	public static Texture2D LoadTextureFromFile(string path)
	{
		if (!File.Exists(path))
			return null;
		
		Texture2D tex = new Texture2D(2, 2);
		if (!tex.LoadImage(File.ReadAllBytes(path)))
		{
			Object.Destroy(tex);
			return null;
		}
		tex.name = Path.GetFileName(path);
		return tex;
	}
	
	public static bool IsValidEmail(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;
		
		return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}
}
