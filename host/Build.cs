// Small helpers for the scene and prefab builders.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Build
	{
		public static GameObject Obj(string name) { return new GameObject(name); }
		public static GameObject Obj(string name, GameObject parent) { return Obj(name, parent, Vector3.zero); }
		public static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.layer = parent.layer;
			}
			go.transform.localPosition = localPosition;
			return go;
		}

		// A quad that a camera sees and a tap can hit: renderer and box collider.
		public static GameObject Quad(string name, GameObject parent, Vector3 localPosition, Vector3 size)
		{
			GameObject go = Shown(name, parent);
			go.transform.localPosition = localPosition;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			return go;
		}

		public static TextMesh Text(string name, GameObject parent, Vector3 localPosition)
		{
			GameObject go = Obj(name, parent, localPosition);
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<TextMesh>();
		}

		// A text in the loaded language.
		public static LocalizableText Localized(string name, GameObject parent, Vector3 localPosition)
		{
			return Text(name, parent, localPosition).gameObject.AddComponent<LocalizableText>();
		}

		public static Camera Camera(string name, GameObject parent, bool orthographic, float size, int cullingMask, float depth)
		{
			GameObject go = Obj(name, parent, new Vector3(0f, 0f, -10f));
			UnityEngine.Camera cam = go.AddComponent<UnityEngine.Camera>();
			cam.orthographic = orthographic;
			cam.orthographicSize = size;
			cam.cullingMask = cullingMask;
			cam.depth = depth;
			return cam;
		}

		public static AnimationClip Clip(string name, float length)
		{
			AnimationClip c = new AnimationClip();
			c.name = name;
			c.length = length;
			return c;
		}

		public static int Layer(string name) { return LayerMask.NameToLayer(name); }

		// Fills the GameObject- and component-typed public fields left null with new children named after the field (a
		// GameObject gets a renderer, as the things the code shows have), and null arrays with empty ones.
		public static void Fill(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(GameObject))
					f.SetValue(c, Shown(f.Name, c.gameObject));
				else if (t.IsArray && (typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) || t.GetElementType() == typeof(string)))
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				{
					GameObject child = t == typeof(GuiButton) ? Quad(f.Name, c.gameObject, Vector3.zero, Vector3.one) : Shown(f.Name, c.gameObject);
					f.SetValue(c, t == typeof(Transform) ? (object)child.transform : child.GetComponent(t) ?? child.AddComponent(t));
				}
			}
		}

		// An object with a mesh renderer, at the parent's place.
		public static GameObject Shown(string name, GameObject parent)
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}
}
