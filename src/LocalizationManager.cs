using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts and narration of the loaded language. Each language has a text file
/// Resources/Languages/&lt;Language&gt;.txt with one "KEY=text" per line, where '|' marks a line
/// break. Narration clips are loaded from &lt;folderPrefix&gt;Locutions/&lt;Language&gt;/&lt;name&gt;.
/// </summary>
public class LocalizationManager
{
	private const string languagesPath = "Languages/";
	private const string locutionsFolder = "Locutions/";
	private const string defaultLocutionPrefix = "Story/";
	
	// Appended to the path of a texture that has a version per language; English has none.
	public static string resourceExtension = string.Empty;
	
	private static Dictionary<string, string> texts = null;
	private static SystemLanguage languageLoaded;
	
	public static bool LoadLanguage(SystemLanguage language)
	{
		TextAsset languageFile = Resources.Load(languagesPath + language.ToString(), typeof(TextAsset)) as TextAsset;
		if (languageFile == null)
		{
			Debug.LogWarning("No texts for language " + language);
			return false;
		}
		
		Dictionary<string, string> newTexts = new Dictionary<string, string>();
		string[] lines = languageFile.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			int separator = line.IndexOf('=');
			if (separator <= 0)
				continue;
			newTexts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
		}
		
		texts = newTexts;
		languageLoaded = language;
		resourceExtension = LanguageExtension(language);
		return true;
	}
	
	public static bool hasLanguageLoaded()
	{
		return texts != null;
	}
	
	/// <summary>
	/// The loaded language's name, for example "Japanese".
	/// </summary>
	public static string getLanguageLoaded()
	{
		return languageLoaded.ToString();
	}
	
	/// <summary>
	/// The text of a key, with '|' where a line breaks. A key the language lacks gives the key.
	/// </summary>
	public static string GetText(string key)
	{
		string text;
		if (TryGetText(key, out text))
			return text;
		return key;
	}
	
	public static int GetTextLines(string key)
	{
		string text;
		if (!TryGetText(key, out text))
			return 0;
		return text.Split('|').Length;
	}
	
	public static AudioClip GetLocution(string name)
	{
		return GetLocution(name, defaultLocutionPrefix);
	}
	
	public static AudioClip GetLocution(string name, string folderPrefix)
	{
		string path = folderPrefix + locutionsFolder + getLanguageLoaded() + "/" + name;
		AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
		if (clip == null)
		{
			Debug.LogWarning("Locution not found: " + path);
		}
		return clip;
	}
	
	internal static bool TryGetText(string key, out string text)
	{
		text = null;
		if (texts == null || string.IsNullOrEmpty(key))
			return false;
		return texts.TryGetValue(key, out text);
	}
	
	private static string LanguageExtension(SystemLanguage language)
	{
		switch (language)
		{
		case SystemLanguage.Spanish:
			return "_es";
		case SystemLanguage.French:
			return "_fr";
		case SystemLanguage.Italian:
			return "_it";
		case SystemLanguage.Swedish:
			return "_se";
		case SystemLanguage.German:
			return "_de";
		case SystemLanguage.Japanese:
			return "_jp";
		case SystemLanguage.Chinese:
			return "_cn";
		case SystemLanguage.Korean:
			return "_kr";
		}
		return string.Empty;
	}
}
