// Stand-in for iTween, a third-party tweening plug-in, written from this project's calls. Each tweened object gets one
// iTween component that runs its tweens on scaled time: after their delay, in the order they start, eased, once or
// looping, and then sends each one's oncomplete message to its oncompletetarget (the tweened object by default).
// A From tween puts the object at the value given at once and runs back to the value it had. Keys are matched without
// regard to case; numbers may be int, float or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class iTween : MonoBehaviour
{
	// easeOutExpo is the ease of a tween that names none.
	public enum EaseType { linear, easeInOutSine, easeOutSine, easeOutCubic, easeOutBounce, easeOutExpo }

	enum Kind { Move, Scale, ScaleAdd, Rotate, RotateAdd, Fade, Color, ShakePosition, ShakeScale }

	class Tween
	{
		public Kind kind;
		public bool from;
		public Hashtable args;
		public string name;
		public float time, delay, clock;
		public EaseType easeType;
		public string loopType;
		public bool isLocal;
		public int frame, order;
		public bool started, reverse, stopped;
		public Vector3 start, end;
		public bool[] axes;
		public Vector3[] path;
		public float applied;
		public Vector3 shake;
		public List<Object> targets;
		public List<Color> startColors, endColors;
	}

	static readonly List<iTween> runners = new List<iTween>();
	static GameObject cameraFade;
	static int launched;

	readonly List<Tween> tweens = new List<Tween>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void Init(GameObject target)
	{
		Runner(target);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleAdd, false); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd, false); }

	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false); }
	public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, true); }

	public static void ColorTo(GameObject target, Color color, float time)
	{
		ColorTo(target, Hash("color", color, "time", time));
	}
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, false); }
	public static void ColorFrom(GameObject target, Color color, float time)
	{
		Launch(target, Hash("color", color, "time", time), Kind.Color, true);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.ShakePosition, false);
	}
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeScale, false); }

	// A full-screen black overlay whose alpha the camera fades tween; a scene load removes it.
	public static GameObject CameraFadeAdd()
	{
		if (cameraFade != null) return cameraFade;
		cameraFade = new GameObject("iTween Camera Fade");
		cameraFade.transform.position = new Vector3(0.5f, 0.5f, 1000f);
		Texture2D black = new Texture2D(1, 1);
		black.name = "iTween Camera Fade";
		black.SetPixel(0, 0, Color.black);
		black.Apply();
		GUITexture overlay = cameraFade.AddComponent<GUITexture>();
		overlay.texture = black;
		overlay.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		return cameraFade;
	}
	public static void CameraFadeTo(Hashtable args) { CameraFade(args, false); }
	public static void CameraFadeFrom(Hashtable args) { CameraFade(args, true); }
	static void CameraFade(Hashtable args, bool from)
	{
		if (cameraFade == null)
		{
			Debug.LogError("iTween: there is no camera fade object; call CameraFadeAdd first.");
			return;
		}
		Hashtable fade = new Hashtable(args);
		foreach (DictionaryEntry e in args)
			if (e.Key.ToString().ToLowerInvariant() == "amount") fade["alpha"] = e.Value;
		Launch(cameraFade, fade, Kind.Fade, from);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween runner in target.GetComponents<iTween>()) runner.StopTweens(null);
	}

	public static void StopByName(string name)
	{
		foreach (iTween runner in runners.ToArray())
		{
			if (runner == null) runners.Remove(runner);
			else runner.StopTweens(name);
		}
	}

	static iTween Runner(GameObject target)
	{
		iTween runner = target.GetComponent<iTween>();
		if (runner == null) runner = target.AddComponent<iTween>();
		// A new tween does not stop a running one of the same kind on the object, as iTween's
		// conflict check does; both are applied each frame, and the one that started later is
		// applied last.
		if (!runners.Contains(runner)) runners.Add(runner);
		return runner;
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		Tween tw = new Tween();
		tw.kind = kind;
		tw.from = from;
		tw.args = new Hashtable();
		foreach (DictionaryEntry e in args) tw.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		tw.name = tw.args["name"] as string;
		// The speed key is not read, so a tween given a speed but no time lasts one second, where
		// iTween works its duration out from the speed.
		tw.time = tw.args.Contains("time") ? Float(tw.args["time"]) : 1f;
		tw.delay = tw.args.Contains("delay") ? Float(tw.args["delay"]) : 0f;
		tw.easeType = Ease(tw.args["easetype"]);
		tw.loopType = tw.args.Contains("looptype") ? tw.args["looptype"].ToString().ToLowerInvariant() : "none";
		tw.isLocal = true.Equals(tw.args["islocal"]);
		tw.frame = Time.frameCount;
		tw.order = launched++;
		iTween runner = Runner(target);
		runner.Prepare(tw);
		runner.tweens.Add(tw);
	}

	static float Float(object value)
	{
		return Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}

	static EaseType Ease(object value)
	{
		if (value is EaseType) return (EaseType)value;
		EaseType parsed;
		// Only these six of iTween's ease types exist here; any other name falls back to
		// easeOutExpo.
		if (value != null && Enum.TryParse<EaseType>(value.ToString(), true, out parsed)) return parsed;
		return EaseType.easeOutExpo;
	}

	static float Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.linear:
				return t;
			case EaseType.easeInOutSine:
				return 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
			case EaseType.easeOutSine:
				return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeOutCubic:
				return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}

	void StopTweens(string name)
	{
		foreach (Tween tw in tweens.ToArray())
		{
			if (name != null && tw.name != name) continue;
			tw.stopped = true;
			tweens.Remove(tw);
		}
	}

	// The tween that started first (or starts soonest) goes first; then the one launched first.
	static int ByStart(Tween a, Tween b)
	{
		float sa = a.clock - a.delay, sb = b.clock - b.delay;
		if (sa != sb) return sa > sb ? -1 : 1;
		return a.order.CompareTo(b.order);
	}

	void Update()
	{
		if (tweens.Count == 0) return;
		foreach (Tween tw in tweens)
			if (tw.frame != Time.frameCount) tw.clock += Time.deltaTime;
		tweens.Sort(ByStart);
		foreach (Tween tw in tweens.ToArray())
		{
			if (tw.stopped || tw.frame == Time.frameCount || tw.clock < tw.delay) continue;
			if (!tw.started)
			{
				tw.started = true;
				Begin(tw);
			}
			float p = tw.time > 0f ? (tw.clock - tw.delay) / tw.time : 1f;
			if (p < 1f)
			{
				Apply(tw, p);
				continue;
			}
			Apply(tw, 1f);
			if (tw.loopType == "pingpong" || tw.loopType == "loop")
			{
				if (tw.loopType == "pingpong") tw.reverse = !tw.reverse;
				tw.clock = tw.delay + Mathf.Min(tw.clock - tw.delay - tw.time, tw.time);
				continue;
			}
			tw.stopped = true;
			tweens.Remove(tw);
			Complete(tw);
		}
	}

	void Complete(Tween tw)
	{
		// Of the callbacks only oncomplete is sent; onstart and onupdate, which iTween also sends,
		// are ignored.
		object method = tw.args["oncomplete"];
		if (method == null) return;
		GameObject target = tw.args["oncompletetarget"] as GameObject;
		if ((object)target == null) target = gameObject;
		if (target == null) return;
		target.SendMessage(method.ToString(), tw.args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	// What a tween runs to: for a From tween, the object's value now, after which the object takes the value given.
	void Prepare(Tween tw)
	{
		Hashtable a = tw.args;
		switch (tw.kind)
		{
			case Kind.Move:
				// Path nodes and the position and scale values are read only as Vector3, where
				// iTween also takes Transforms.
				Vector3[] nodes = a["path"] as Vector3[];
				if (nodes != null && nodes.Length > 0)
				{
					tw.path = nodes;
					break;
				}
				Vector3 current = Position(tw);
				tw.end = Given(tw, current, a["position"]);
				if (!tw.from) break;
				SetPosition(tw, Mix(current, tw.end, tw.axes));
				tw.end = current;
				break;
			case Kind.Scale:
				tw.end = Given(tw, transform.localScale, a["scale"]);
				break;
			case Kind.Rotate:
				// The rotation key is ignored here: only x, y and z set the target angles, while
				// iTween's RotateTo also reads rotation.
				tw.end = Given(tw, tw.isLocal ? transform.localEulerAngles : transform.eulerAngles, null);
				break;
			case Kind.ScaleAdd:
			case Kind.RotateAdd:
			case Kind.ShakePosition:
			case Kind.ShakeScale:
				tw.end = a["amount"] is Vector3 ? (Vector3)a["amount"] : Axes(a, Vector3.zero);
				break;
			case Kind.Fade:
			case Kind.Color:
				tw.targets = new List<Object>();
				tw.startColors = new List<Color>();
				tw.endColors = new List<Color>();
				// Children are always included; iTween's includechildren key is not read.
				ColorTargets(transform, tw.targets);
				if (!tw.from) break;
				foreach (Object target in tw.targets)
				{
					tw.endColors.Add(GetColor(target));
					SetColor(target, GivenColor(tw, GetColor(target)));
				}
				break;
		}
	}

	// What a tween runs from: the object's value when the tween starts.
	void Begin(Tween tw)
	{
		switch (tw.kind)
		{
			case Kind.Move:
				if (tw.path == null)
				{
					tw.start = Position(tw);
					break;
				}
				List<Vector3> points = new List<Vector3>();
				if (!tw.args.Contains("movetopath") || true.Equals(tw.args["movetopath"])) points.Add(Position(tw));
				points.AddRange(tw.path);
				tw.path = points.ToArray();
				break;
			case Kind.Scale:
				tw.start = transform.localScale;
				break;
			case Kind.Rotate:
				tw.start = tw.isLocal ? transform.localEulerAngles : transform.eulerAngles;
				for (int i = 0; i < 3; i++) tw.end[i] = tw.start[i] + Mathf.DeltaAngle(tw.start[i], tw.end[i]);
				break;
			case Kind.Fade:
			case Kind.Color:
				foreach (Object target in tw.targets)
				{
					Color current = target != null ? GetColor(target) : Color.clear;
					tw.startColors.Add(current);
					if (!tw.from) tw.endColors.Add(GivenColor(tw, current));
				}
				break;
		}
	}

	Color GivenColor(Tween tw, Color current)
	{
		if (tw.kind == Kind.Color) return (Color)tw.args["color"];
		current.a = Float(tw.args["alpha"]);
		return current;
	}

	static Vector3 Axes(Hashtable a, Vector3 value)
	{
		if (a.Contains("x")) value.x = Float(a["x"]);
		if (a.Contains("y")) value.y = Float(a["y"]);
		if (a.Contains("z")) value.z = Float(a["z"]);
		return value;
	}

	// The value given whole or by axis; the axes given are the ones the tween changes.
	static Vector3 Given(Tween tw, Vector3 current, object whole)
	{
		Hashtable a = tw.args;
		tw.axes = new bool[] { whole is Vector3 || a.Contains("x"), whole is Vector3 || a.Contains("y"), whole is Vector3 || a.Contains("z") };
		return Axes(a, whole is Vector3 ? (Vector3)whole : current);
	}

	Vector3 Position(Tween tw)
	{
		return tw.isLocal ? transform.localPosition : transform.position;
	}

	void SetPosition(Tween tw, Vector3 value)
	{
		if (tw.isLocal) transform.localPosition = value;
		else transform.position = value;
	}

	static Vector3 Mix(Vector3 current, Vector3 value, bool[] axes)
	{
		for (int i = 0; i < 3; i++) if (axes[i]) current[i] = value[i];
		return current;
	}

	void Apply(Tween tw, float p)
	{
		float e = Ease(tw.easeType, tw.reverse ? 1f - p : p);
		switch (tw.kind)
		{
			case Kind.Move:
				// The object goes along straight lines between the nodes, where iTween moves it
				// through them on a curved spline.
				if (tw.path != null) SetPosition(tw, PointOnPath(tw.path, e));
				else SetPosition(tw, Mix(Position(tw), Vector3.LerpUnclamped(tw.start, tw.end, e), tw.axes));
				break;
			case Kind.Scale:
				transform.localScale = Mix(transform.localScale, Vector3.LerpUnclamped(tw.start, tw.end, e), tw.axes);
				break;
			case Kind.Rotate:
				if (tw.isLocal) transform.localEulerAngles = Mix(transform.localEulerAngles, Vector3.LerpUnclamped(tw.start, tw.end, e), tw.axes);
				else transform.eulerAngles = Mix(transform.eulerAngles, Vector3.LerpUnclamped(tw.start, tw.end, e), tw.axes);
				break;
			case Kind.ScaleAdd:
				transform.localScale += tw.end * (e - tw.applied);
				tw.applied = e;
				break;
			case Kind.RotateAdd:
				transform.Rotate(tw.end * (e - tw.applied));
				tw.applied = e;
				break;
			case Kind.ShakePosition:
			case Kind.ShakeScale:
				Vector3 offset = Vector3.zero;
				if (p < 1f)
					for (int i = 0; i < 3; i++) offset[i] = Random.Range(-1f, 1f) * tw.end[i] * (1f - p);
				if (tw.kind == Kind.ShakeScale) transform.localScale += offset - tw.shake;
				else SetPosition(tw, Position(tw) + offset - tw.shake);
				tw.shake = offset;
				break;
			case Kind.Fade:
			case Kind.Color:
				for (int i = 0; i < tw.targets.Count; i++)
					if (tw.targets[i] != null) SetColor(tw.targets[i], Color.Lerp(tw.startColors[i], tw.endColors[i], e));
				break;
		}
	}

	// Along the nodes, at a share of the path's length.
	static Vector3 PointOnPath(Vector3[] points, float t)
	{
		float total = 0f;
		for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
		float d = Mathf.Clamp01(t) * total;
		for (int i = 1; i < points.Length; i++)
		{
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (segment > 0f && d <= segment) return Vector3.LerpUnclamped(points[i - 1], points[i], d / segment);
			d -= segment;
		}
		return points[points.Length - 1];
	}

	// The object's and its children's colours: renderers' materials, GUI textures and GUI texts.
	static void ColorTargets(Transform t, List<Object> list)
	{
		Renderer r = t.renderer;
		if (r != null && r.sharedMaterial != null) list.Add(r);
		if (t.guiTexture != null) list.Add(t.guiTexture);
		if (t.guiText != null) list.Add(t.guiText);
		foreach (Transform child in t) ColorTargets(child, list);
	}

	static Color GetColor(Object target)
	{
		if (target is Renderer) return ((Renderer)target).material.color;
		if (target is GUITexture) return ((GUITexture)target).color;
		return ((GUIText)target).material.color;
	}

	static void SetColor(Object target, Color color)
	{
		if (target is Renderer) ((Renderer)target).material.color = color;
		else if (target is GUITexture) ((GUITexture)target).color = color;
		else ((GUIText)target).material.color = color;
	}
}
