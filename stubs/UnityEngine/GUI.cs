// Stand-in for the Unity engine's API, written from this project's calls: immediate-mode GUI for OnGUI.
// Nothing is drawn; events come from touch 0, and buttons and scroll views answer them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's OnGUI types. RunFrame calls OnGUI once per event, after resetting skin,
	/// offset, clip, colour and enabled. BeginScrollView and EndScrollView push and pop the offset
	/// and clip that Button tests against, so within one event the two calls must pair.
	/// </summary>
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12, Ignore = 11 }
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public class Event
	{
		public static Event current;
		public EventType type;
		public Vector2 mousePosition;
		public Vector2 delta;
		public int button;
		public void Use() { type = EventType.Used; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public RectOffset margin = new RectOffset(), padding = new RectOffset(), border = new RectOffset();
		public float fixedWidth, fixedHeight;
		public bool wordWrap;
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
			margin = other.margin; padding = other.padding; border = other.border; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			font = other.font; fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap;
		}
		/// <summary>
		/// Each read gives a new empty style here, where Unity hands back one shared style.
		/// </summary>
		public static GUIStyle none { get { return new GUIStyle(); } }
		/// <summary>
		/// A string becomes a blank style that carries only that name; Unity instead looks the name
		/// up in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string str) { GUIStyle s = new GUIStyle(); s.name = str; return s; }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public sealed class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = Styled("box"), label = Styled("label"), button = Styled("button");
		public GUIStyle scrollView = Styled("scrollview");
		public GUIStyle verticalScrollbar = Styled("verticalscrollbar");
		public GUIStyle[] customStyles = new GUIStyle[0];
		static GUIStyle Styled(string name)
		{
			GUIStyle s = new GUIStyle();
			s.name = name;
			s.normal.background = new Texture2D(4, 4);
			return s;
		}
	}

	public static class GUI
	{
		static GUISkin defaultSkin;
		static GUISkin m_Skin;
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static Vector2 offset;
		// What a scroll view shows, on the screen: a button reacts only inside it.
		static readonly Stack<Rect> clips = new Stack<Rect>();
		static Rect clip = new Rect(-1e6f, -1e6f, 2e6f, 2e6f);
		static Vector2 downPosition = new Vector2(-1e6f, -1e6f);
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static string tooltip = "";

		public static GUISkin skin
		{
			get
			{
				if ((object)m_Skin != null) return m_Skin;
				if ((object)defaultSkin == null) { defaultSkin = new GUISkin(); defaultSkin.name = "GameSkin"; }
				return defaultSkin;
			}
			set { m_Skin = value; }
		}

		// Where a rect of the current group lies on the screen (GUI coordinates, from the top left).
		static Rect ToScreen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image), skin.button); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		// True on the mouse up inside the button when the press began inside it too.
		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Event e = Event.current;
			if (e == null || !enabled || e.type != EventType.MouseUp) return false;
			Rect r = ToScreen(position);
			// Content and style play no part, and the event is not used, so overlapping buttons
			// can all report the same release; Unity's button uses the event.
			if (!r.Contains(e.mousePosition) || !r.Contains(downPosition) || !clip.Contains(e.mousePosition)) return false;
			return true;
		}
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return BeginScrollView(position, scrollPosition, viewRect, false, false); }
		// The scroll position kept inside the content, and the content's offset for what follows.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			// The returned position changes only through this clamp, because no scrollbar input is
			// handled here.
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
			offsets.Push(offset);
			clips.Push(clip);
			Rect shown = ToScreen(position);
			float x = Mathf.Max(clip.xMin, shown.xMin), y = Mathf.Max(clip.yMin, shown.yMin);
			clip = new Rect(x, y, Mathf.Min(clip.xMax, shown.xMax) - x, Mathf.Min(clip.yMax, shown.yMax) - y);
			offset = new Vector2(offset.x + position.x + viewRect.x - scrollPosition.x, offset.y + position.y + viewRect.y - scrollPosition.y);
			return scrollPosition;
		}
		public static void EndScrollView()
		{
			if (offsets.Count > 0) offset = offsets.Pop();
			if (clips.Count > 0) clip = clips.Pop();
		}

		// The GUI events of a frame from touch 0: Layout and the touch's event, then Layout and Repaint.
		internal static void RunFrame()
		{
			List<EventType> events = new List<EventType>();
			Vector2 mouse = Vector2.zero, delta = Vector2.zero;
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if (t.fingerId != 0) continue;
				mouse = new Vector2(t.position.x, Screen.height - t.position.y);
				delta = new Vector2(t.deltaPosition.x, -t.deltaPosition.y);
				if (t.phase == TouchPhase.Began) { downPosition = mouse; events.Add(EventType.Layout); events.Add(EventType.MouseDown); }
				else if (t.phase == TouchPhase.Moved) { events.Add(EventType.Layout); events.Add(EventType.MouseDrag); }
				else if (t.phase == TouchPhase.Ended) { events.Add(EventType.Layout); events.Add(EventType.MouseUp); }
			}
			if (Input.touchCount == 0) mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			events.Add(EventType.Layout);
			events.Add(EventType.Repaint);
			foreach (EventType type in events)
			{
				Event e = new Event();
				e.type = type;
				e.mousePosition = mouse;
				e.delta = delta;
				Event.current = e;
				m_Skin = null;
				offsets.Clear();
				offset = Vector2.zero;
				clips.Clear();
				clip = new Rect(-1e6f, -1e6f, 2e6f, 2e6f);
				color = Color.white;
				enabled = true;
				Engine.RunPhase("OnGUI");
			}
			Event.current = null;
		}
	}

}
