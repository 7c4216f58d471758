// Stand-in for the Unity engine's API, written from this project's calls: time, randomness, the log, the application,
// the screen, player preferences, resources and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		public static float time;
		public static float fixedTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup;
		public static float timeSinceLevelLoad;
		public static int frameCount;
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta; } }
		internal static void BeginFrame(float real)
		{
			frameCount++;
			realtimeSinceStartup += real;
			frameDelta = real * timeScale;
			time += frameDelta;
			timeSinceLevelLoad += frameDelta;
		}
	}

	public static class Random
	{
		/// <summary>
		/// The generator starts from the fixed seed 0, so every run draws the same sequence until a
		/// seed is set; Unity seeds it differently at each launch.
		/// </summary>
		static System.Random rng = new System.Random(0);
		public static int seed { set { rng = new System.Random(value); } }
		public static void InitState(int s) { rng = new System.Random(s); }
		public static float value { get { return (float)rng.NextDouble(); } }
		/// <summary>
		/// Max is never returned here, because NextDouble stays below 1; Unity's float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log("[log] " + message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Engine.Log("[warning] " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Log("[error] " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Engine.LogException(e); }
		/// <summary>
		/// The Draw methods do nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13,
		WP8Player = 18, MetroPlayerX86 = 19, MetroPlayerX64 = 20, MetroPlayerARM = 21
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
		Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32,
		Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 40
	}

	public static class Application
	{
		/// <summary>
		/// Fixed values in this stub; Unity reports whether play mode is running and whether the
		/// code runs inside the Editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		public static string persistentDataPath { get { return Path.GetFullPath(Engine.DataFolder).TrimEnd('/'); } }
		public static string temporaryCachePath { get { return persistentDataPath + "/cache"; } }
		public static string dataPath { get { return persistentDataPath + "/app"; } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static bool isLoadingLevel { get { return Engine.IsLoadingLevel; } }
		public static void LoadLevel(string name) { Engine.QueueLevel(name, false); }
		public static void LoadLevel(int index) { Engine.QueueLevel(LevelName(index), false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLevel(name, true); }
		public static void LoadLevelAdditive(int index) { Engine.QueueLevel(LevelName(index), true); }
		static string LevelName(int index) { return index >= 0 && index < Engine.SceneOrder.Count ? Engine.SceneOrder[index] : null; }
		/// <summary>
		/// Only logs the address; Unity opens it in the default browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Log("[url] " + url); }
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.Log("[quit]");
			Engine.SendApplicationQuit();
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] p = line.Split('\t');
							if (p.Length != 3) continue;
							string key = Unescape(p[1]), v = Unescape(p[2]);
							if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
							else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
							else values[key] = v;
						}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}
		static void Set(string key, object value)
		{
			Values[key] = value;
			// Every Set rewrites the whole file at once in this stub; Unity keeps changes in
			// memory until Save is called or the application quits.
			Save();
		}
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				lines.Add(kind + "\t" + Escape(kv.Key) + "\t" + Escape(v));
			}
			File.WriteAllLines(FilePath, lines.ToArray());
		}
		// What the host's `prefs` command prints: key=value, sorted by key.
		public static List<string> Dump()
		{
			List<string> keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			List<string> lines = new List<string>();
			foreach (string k in keys) lines.Add(k + "=" + Convert.ToString(values[k], CultureInfo.InvariantCulture));
			return lines;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.LoadAsset(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return Engine.LoadAsset(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return (T)Engine.LoadAsset(path, typeof(T)); }
		public static AsyncOperation UnloadUnusedAssets()
		{
			Engine.UnloadUnusedAssets();
			// The operation is already finished on return here; Unity's unloading runs on over
			// later frames.
			return new AsyncOperation(true);
		}
		/// <summary>
		/// Empty body: nothing is unloaded, unlike Unity, which frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal int readyFrame;
		internal float waitUntil;
		internal bool done;
		internal List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;
		public AsyncOperation() { }
		internal AsyncOperation(bool done) { m_Done = done; }
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress jumps straight from 0 to 1 here; Unity reports fractions while loading.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
	}
}

namespace UnityEngine
{
	public class UnityException : System.Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, System.Exception inner) : base(message, inner) { }
	}
}
