// Stand-in for the Unity engine's API, written from this project's calls: web requests and asset bundles.
// Requests are real (HttpClient, file://); the host map sends the host names the code names to this machine.
// A request finishes before the next frame, so runs repeat. An asset bundle file is a text manifest,
// one line per asset: "<Type> <path>".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data
		{
			get
			{
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, string> kv in fields)
				{
					if (b.Length > 0) b.Append('&');
					b.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value));
				}
				return Encoding.UTF8.GetBytes(b.ToString());
			}
		}
		public Hashtable headers
		{
			get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; }
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly string m_Url;
		readonly Task task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		int status;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		string cacheFile;
		bool logged;
		bool fromCache, post;
		AssetBundle m_Bundle;
		bool bundleMade;
		/// <summary>
		/// Stored but never read in this stub; Unity uses it as the priority of the asset bundle
		/// decompression thread.
		/// </summary>
		public ThreadPriority threadPriority = ThreadPriority.Normal;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_Url = url;
			post = postData != null;
			task = Task.Run(() => Request(url, postData, headers));
			Engine.pendingRequests.Add(this);
		}
		WWW(string url, string cacheFile)
		{
			m_Url = url;
			this.cacheFile = cacheFile;
			if (File.Exists(cacheFile))
			{
				fromCache = true;
				m_Bytes = File.ReadAllBytes(cacheFile);
				status = 200;
				task = Task.CompletedTask;
			}
			else task = Task.Run(() => Request(url, null, null));
			Engine.pendingRequests.Add(this);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string dir = Path.Combine(Application.persistentDataPath, "cache", "bundles");
			Directory.CreateDirectory(dir);
			string hash;
			using (SHA1 sha = SHA1.Create())
				hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
			return new WWW(url, Path.Combine(dir, hash + "_" + version));
		}

		// The address the request goes to: a host in the host map goes to this machine over plain http.
		internal static string Resolve(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || u.IsFile) return url;
			string target;
			if (!Engine.HostMap.TryGetValue(u.Host, out target)) return url;
			return "http://" + target + u.PathAndQuery;
		}

		void Request(string url, byte[] postData, Hashtable extra)
		{
			try
			{
				Uri u = new Uri(url);
				if (u.IsFile)
				{
					if (File.Exists(u.LocalPath)) { m_Bytes = File.ReadAllBytes(u.LocalPath); status = 200; }
					else { m_Error = "Couldn't open file " + u.LocalPath; status = 404; }
					return;
				}
				HttpRequestMessage msg = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Resolve(url));
				string contentType = null;
				if (extra != null)
					foreach (DictionaryEntry e in extra)
					{
						string k = e.Key.ToString(), v = e.Value.ToString();
						if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = v;
						else msg.Headers.TryAddWithoutValidation(k, v);
					}
				if (postData != null)
				{
					msg.Content = new ByteArrayContent(postData);
					msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				}
				HttpResponseMessage resp = client.SendAsync(msg).GetAwaiter().GetResult();
				status = (int)resp.StatusCode;
				m_Bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				Dictionary<string, string> h = new Dictionary<string, string>();
				foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
				foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
				h["STATUS"] = "HTTP/1.1 " + status + " " + resp.ReasonPhrase;
				headers = h;
				if (status < 200 || status > 299) m_Error = status + " " + resp.ReasonPhrase;
				else if (cacheFile != null) File.WriteAllBytes(cacheFile, m_Bytes);
			}
			catch (Exception e)
			{
				while (e.InnerException != null) e = e.InnerException;
				m_Error = "couldn't connect to host: " + e.Message;
				m_Bytes = new byte[0];
			}
		}

		internal void WaitDone()
		{
			try { task.Wait(TimeSpan.FromSeconds(60)); } catch (Exception) { }
			if (logged || !task.IsCompleted) return;
			logged = true;
			Engine.Log("[www] " + (fromCache ? "CACHE" : post ? "POST" : "GET") + " " + m_Url + " -> " + (m_Error != null && status == 0 ? "failed" : status.ToString()));
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return task.IsCompleted ? 1f : 0f; } }
		public string error { get { return task.IsCompleted ? m_Error : null; } }
		public byte[] bytes { get { return task.IsCompleted ? m_Bytes : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return headers; } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (!bundleMade && task.IsCompleted && m_Error == null)
				{
					bundleMade = true;
					string file = new Uri(m_Url).AbsolutePath;
					file = file.Substring(file.LastIndexOf('/') + 1);
					int dot = file.IndexOf('.');
					m_Bundle = AssetBundle.FromManifest(dot > 0 ? file.Substring(0, dot) : file, text);
				}
				return m_Bundle;
			}
		}
		/// <summary>
		/// Empty body: the request is not stopped and nothing is freed, unlike Unity, which aborts
		/// a running download and releases its resources.
		/// </summary>
		public void Dispose() { }

	}

	public class AssetBundle : Object
	{
		static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
		readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static bool IsLoaded(string bundleName)
		{
			AssetBundle b;
			return loaded.TryGetValue(bundleName, out b) && !b.destroyed;
		}
		internal static AssetBundle FromManifest(string bundleName, string manifest)
		{
			if (IsLoaded(bundleName))
			{
				Debug.LogError("The asset bundle '" + bundleName + "' can't be loaded because another asset bundle with the same files is already loaded.");
				return null;
			}
			AssetBundle b = new AssetBundle();
			b.name = bundleName;
			foreach (string raw in manifest.Split('\n'))
			{
				string line = raw.Trim();
				int sp = line.IndexOf(' ');
				if (line.Length == 0 || line[0] == '#' || sp < 0) continue;
				b.entries.Add(new KeyValuePair<string, string>(line.Substring(0, sp), line.Substring(sp + 1).Trim()));
			}
			loaded[bundleName] = b;
			return b;
		}
		static Type TypeOf(string kind)
		{
			switch (kind)
			{
				case "Texture2D": return typeof(Texture2D);
				case "AudioClip": return typeof(AudioClip);
				case "Material": return typeof(Material);
				case "Font": return typeof(Font);
				case "GUISkin": return typeof(GUISkin);
				case "TextAsset": return typeof(TextAsset);
				case "GameObject": return typeof(GameObject);
			}
			return null;
		}
		public bool Contains(string name)
		{
			foreach (KeyValuePair<string, string> e in entries) if (string.Equals(e.Value, name, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}
		public Object Load(string name) { return Load(name, typeof(Object)); }
		// The asset the manifest lists: the host's asset for its path, else a blank one of the listed type.
		public Object Load(string name, Type type)
		{
			if (destroyed) return null;
			foreach (KeyValuePair<string, string> e in entries)
			{
				if (!string.Equals(e.Value, name, StringComparison.OrdinalIgnoreCase)) continue;
				Type kind = TypeOf(e.Key);
				if (kind == null || !type.IsAssignableFrom(kind)) continue;
				Object o;
				if (!assets.TryGetValue(e.Value, out o) || !o)
				{
					o = Engine.LoadAsset(e.Value, kind);
					if ((object)o == null && kind != typeof(GameObject)) o = Engine.Placeholder(kind, e.Value);
					if ((object)o == null) return null;
					assets[e.Value] = o;
				}
				return o;
			}
			return null;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			AssetBundle b;
			if (loaded.TryGetValue(name, out b) && b == this) loaded.Remove(name);
			if (unloadAllLoadedObjects)
				foreach (Object o in assets.Values) if (!(o is GameObject)) o.destroyed = true;
			assets.Clear();
			destroyed = true;
		}
	}
}
