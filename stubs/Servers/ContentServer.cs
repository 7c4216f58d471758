// Stand-in for the game's content server (the address at ResourcesEx.cs:43): it serves assetList.txt, built from its
// bundle manifests, and each manifest as <BundleName>.assetbundle; anything else is not found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Servers
{
	public class ContentServer : LoopbackServer
	{
		// While set, every request is answered 503, as a server that is down.
		public bool Refusing;

		readonly string folder;

		public ContentServer(string manifestFolder)
		{
			folder = manifestFolder;
		}

		protected override void Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			if (Refusing)
			{
				Reply(response, 503, "text/plain", "Service Unavailable");
				return;
			}
			string path = request.Url.AbsolutePath;
			string file = path.Substring(path.LastIndexOf('/') + 1);
			if (file == "assetList.txt")
			{
				Reply(response, 200, "text/plain", AssetList());
				return;
			}
			string manifest = Path.Combine(folder, file);
			if (file.EndsWith(".assetbundle") && File.Exists(manifest))
			{
				Reply(response, 200, "application/octet-stream", File.ReadAllText(manifest));
				return;
			}
			Reply(response, 404, "text/plain", "Not Found");
		}

		// One line "<asset path>:<BundleName>" for every asset of every manifest, in manifest order; scenes are not assets.
		string AssetList()
		{
			string[] manifests = Directory.GetFiles(folder, "*.assetbundle");
			Array.Sort(manifests, StringComparer.Ordinal);
			StringBuilder list = new StringBuilder();
			foreach (string manifest in manifests)
			{
				string bundle = Path.GetFileNameWithoutExtension(manifest);
				foreach (KeyValuePair<string, string> entry in Entries(manifest))
					if (entry.Key != "Scene") list.Append(entry.Value).Append(':').Append(bundle).Append('\n');
			}
			return list.ToString();
		}

		// A manifest's lines "<Type> <path>" as (type, path); blank lines and # comments are left out.
		public static List<KeyValuePair<string, string>> Entries(string manifest)
		{
			List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
			foreach (string raw in File.ReadAllLines(manifest))
			{
				string line = raw.Trim();
				int sp = line.IndexOf(' ');
				if (sp < 0 || line[0] == '#') continue;
				entries.Add(new KeyValuePair<string, string>(line.Substring(0, sp), line.Substring(sp + 1).Trim()));
			}
			return entries;
		}
	}
}
