// The host's `scene` and `find` commands, and where an object is on the screen.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class Inspect
	{
		static void Print(string line) { Engine.Log(line); }

		public static void Scene()
		{
			Print("[scene] " + Application.loadedLevelName);
			foreach (GameObject go in Engine.RootObjects())
				Print("[root] " + go.name + (go.activeSelf ? "" : " (inactive)"));
		}

		/// <summary>
		/// Reports the first active match whether or not it has a collider; newlines in texts are
		/// escaped so each report stays on one log line.
		/// </summary>
		public static void Find(string name)
		{
			GameObject go = FindAny(name, false);
			if (go == null) { Print("[find] " + name + " not found"); return; }
			string line = "[find] " + Path(go) + " active=" + go.activeInHierarchy + " pos=" + go.transform.position;
			TextMesh tm = go.GetComponent<TextMesh>();
			if (tm != null) line += " text=\"" + tm.text.Replace("\n", "\\n") + "\"";
			GUIText gt = go.GetComponent<GUIText>();
			if (gt != null) line += " text=\"" + gt.text.Replace("\n", "\\n") + "\" color=" + gt.material.color;
			Renderer r = go.GetComponent<Renderer>();
			// The casts to object test the reference itself, skipping Unity's overloaded null
			// check that also treats destroyed objects as null.
			if (r != null && (object)r.sharedMaterial != null)
			{
				line += " enabled=" + r.enabled + " color=" + r.sharedMaterial.color;
				Texture t = r.sharedMaterial.mainTexture;
				if ((object)t != null) line += " texture=" + t.name;
			}
			Print(line);
		}

		public static string Path(GameObject go)
		{
			string p = go.name;
			// Prepends each ancestor's name up to the root; for example, "Text" under
			// "DialogWindow" gives "DialogWindow/Text".
			for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
			return p;
		}

		// The active object of that name (or path end); with a collider or a GUI texture when asked for.
		public static GameObject FindAny(string name, bool tappable)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				string path = Path(go);
				// Accepts an exact name, a full path or a path suffix after a slash; the first
				// match in SceneObjects order wins.
				if (go.name != name && path != name && !path.EndsWith("/" + name)) continue;
				if (!tappable) return go;
				Collider c = go.GetComponent<Collider>();
				// A disabled collider does not count, but a GUITexture is enough without any
				// collider.
				if ((c != null && c.enabled) || go.GetComponent<GUITexture>() != null) return go;
			}
			return null;
		}

		// The object's screen point through the highest camera that sees its layer.
		public static Vector2 ScreenPointOf(string name)
		{
			GameObject go = FindAny(name, true);
			if (go == null) throw new Exception("no active object named " + name + " with a collider");
			GUITexture gt = go.GetComponent<GUITexture>();
			if (gt != null) return gt.GetScreenRect().center;
			Vector3 world = go.GetComponent<Collider>().bounds.center;
			Camera best = null;
			foreach (Camera c in Camera.allCameras)
				if ((c.cullingMask & (1 << go.layer)) != 0 && (best == null || c.depth >= best.depth)) best = c;
			if (best == null) throw new Exception("no camera sees the layer of " + name);
			Vector3 s = best.WorldToScreenPoint(world);
			// The depth component is dropped, since touches take only x and y.
			return new Vector2(s.x, s.y);
		}
	}
}
