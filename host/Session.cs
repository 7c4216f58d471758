// One run of the game: the settings from the options, the servers, the registries, and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Constructing a Session sets up the engine, starts both servers and loads the first scene, so
	/// Execute and Run can follow at once; Dispose stops the servers.
	/// </summary>
	public class Session : IDisposable
	{
		public readonly Servers.ContentServer Content;
		public readonly Servers.NewsletterServer Newsletter;
		/// <summary>
		/// Set once the engine reports a quit request; after that Execute skips every line and
		/// returns false.
		/// </summary>
		bool quit;

		public Session(string[] args, TextWriter output)
		{
			string data = "playerdata", scene = null, language = null;
			int seed = 1;
			// Options come as name/value pairs; a trailing name with no value is ignored, and an
			// unknown name throws before anything is created.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string v = args[i + 1];
				switch (args[i])
				{
					case "--data": data = v; break;
					case "--scene": scene = v; break;
					case "--language": language = v; break;
					case "--seed": seed = int.Parse(v, CultureInfo.InvariantCulture); break;
					case "--screen":
						// "800x480" or "800X480" gives width 800 and height 480; a value with no x
						// throws at wh[1].
						string[] wh = v.ToLowerInvariant().Split('x');
						Engine.ScreenWidth = int.Parse(wh[0], CultureInfo.InvariantCulture);
						Engine.ScreenHeight = int.Parse(wh[1], CultureInfo.InvariantCulture);
						break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			Directory.CreateDirectory(data);
			Engine.DataFolder = Path.GetFullPath(data);
			Engine.Output = output;
			Engine.Platform = RuntimePlatform.Android;
			if (language != null) Engine.Language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language, true);
			UnityEngine.Random.InitState(seed);

			string content = Path.Combine(AppContext.BaseDirectory, "content");
			Content = new Servers.ContentServer(content);
			Content.Start();
			Newsletter = new Servers.NewsletterServer(Engine.DataFolder);
			Newsletter.Start();
			// Requests to these two host names go to the local servers' ports.
			Engine.HostMap["res.example"] = "127.0.0.1:" + Content.Port;
			Engine.HostMap["newsletter.example"] = "127.0.0.1:" + Newsletter.Port;

			// Without --scene, loading begins at Settings.FirstScene.
			Settings.Apply(content);
			Scenes.Register();
			Prefabs.Register();
			Assets.Register();
			IAPInterface.Register();
			Engine.LoadLevelNow(scene ?? Settings.FirstScene, false);
		}

		public void Dispose()
		{
			Content.Stop();
			Newsletter.Stop();
		}

		void Print(string line) { Engine.Log(line); }

		// Runs every line of a script; what the engine and the commands printed meanwhile comes back.
		public bool Execute(string line)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are skipped.
			if (line.Length == 0 || line.StartsWith("#") || quit) return !quit;
			// The command is the first word; rest keeps everything after the first space, so a
			// target may itself hold spaces.
			string[] p = line.Split(new char[] { ' ' }, 2);
			string rest = p.Length > 1 ? p[1].Trim() : "";
			try
			{
				switch (p[0])
				{
					case "wait": Engine.Run(F(rest)); break;
					case "frames": Engine.RunFrames(int.Parse(rest)); break;
					case "tap": Gestures.Tap(rest); break;
					case "swipe": { string[] a = rest.Split(' '); Gestures.Swipe(null, F(a[0]), F(a[1])); break; }
					// The last two spaces split off two numbers, so "drag Play Button 10 -5" gives
					// target "Play Button", then 10 and -5.
					case "drag": { int s = rest.LastIndexOf(' '), s2 = rest.LastIndexOf(' ', s - 1); Gestures.Swipe(rest.Substring(0, s2), F(rest.Substring(s2 + 1, s - s2 - 1)), F(rest.Substring(s + 1))); break; }
					// The last word is the number; everything before it is the target.
					case "hold": { int s = rest.LastIndexOf(' '); Gestures.Hold(rest.Substring(0, s), F(rest.Substring(s + 1))); break; }
					case "key": Gestures.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
					case "tilt": { string[] a = rest.Split(' '); Input.acceleration = new Vector3(F(a[0]), F(a[1]), F(a[2])); break; }
					case "type":
						if (!iPhoneKeyboard.Type(rest)) Print("[host] no keyboard is open");
						Engine.Step();
						break;
					case "pause": Engine.SendApplicationPause(true); break;
					case "resume": Engine.SendApplicationPause(false); break;
					case "prefs": foreach (string kv in PlayerPrefs.Dump()) Print("[prefs] " + kv); break;
					case "scene": Inspect.Scene(); break;
					case "find": Inspect.Find(rest); break;
					case "quit": Application.Quit(); break;
					default: Print("[host] unknown command: " + line); break;
				}
			}
			catch (Exception e)
			{
				// A failure such as a bad number is printed with its line and does not stop the
				// script.
				Print("[host] " + line + ": " + e.Message);
			}
			// Checked after every command, so a quit request ends the session on this line.
			if (Engine.QuitRequested) quit = true;
			return !quit;
		}

		// For tests: runs the lines and returns what was printed meanwhile.
		public string Run(string script)
		{
			StringBuilder seen = new StringBuilder();
			Action<string> collect = delegate(string l) { lock (seen) seen.AppendLine(l); };
			Engine.Logged += collect;
			try
			{
				foreach (string line in script.Split('\n'))
					if (!Execute(line)) break;
			}
			finally
			{
				// Removed even if a line throws, so later runs do not collect into this builder.
				Engine.Logged -= collect;
			}
			return seen.ToString();
		}

		/// <summary>
		/// Invariant culture, so "1.5" parses the same under any locale.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
	}
}
