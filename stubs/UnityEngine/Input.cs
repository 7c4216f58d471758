// Stand-in for the Unity engine's API, written from this project's calls: input that the host injects frame by frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// BeginFrame makes the queued touches and key changes current and empties the queue, so
	/// touches last one frame unless they are set again. A key stays held from its press to its
	/// release. Mouse queries read the touch with fingerId 0, and mousePosition keeps the first
	/// touch's position after that touch ends.
	/// </summary>
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] frameTouches = new Touch[0];
		static Touch[] nextTouches = new Touch[0];
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> nextDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> nextUp = new HashSet<KeyCode>();
		static Vector3 lastMouse;

		/// <summary>
		/// Stays at (0, 0, -1) unless code assigns it; Unity's is read-only and comes from the
		/// device.
		/// </summary>
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

		// The host sets the touches of the next frame; keys pressed and released.
		public static void SetTouches(params Touch[] touches) { nextTouches = touches; }
		public static void PressKey(KeyCode key) { nextDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { nextUp.Add(key); }

		internal static void BeginFrame()
		{
			frameTouches = nextTouches;
			nextTouches = new Touch[0];
			down.Clear(); up.Clear();
			foreach (KeyCode k in nextDown) { down.Add(k); held.Add(k); }
			foreach (KeyCode k in nextUp) { up.Add(k); held.Remove(k); }
			nextDown.Clear(); nextUp.Clear();
			if (frameTouches.Length > 0) lastMouse = frameTouches[0].position;
		}

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }

		static bool MouseTouch(out Touch t)
		{
			foreach (Touch x in frameTouches) if (x.fingerId == 0) { t = x; return true; }
			t = new Touch();
			return false;
		}
		public static Vector3 mousePosition { get { return lastMouse; } }
		/// <summary>
		/// Only button 0 can be true here; Unity's mouse buttons 1 and 2 have no source in this
		/// stub.
		/// </summary>
		public static bool GetMouseButton(int button)
		{
			Touch t;
			return button == 0 && MouseTouch(out t) && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
		}
		public static bool GetMouseButtonDown(int button)
		{
			Touch t;
			return button == 0 && MouseTouch(out t) && t.phase == TouchPhase.Began;
		}
		public static bool GetMouseButtonUp(int button)
		{
			Touch t;
			return button == 0 && MouseTouch(out t) && t.phase == TouchPhase.Ended;
		}
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
	}

	public enum iPhoneKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class iPhoneKeyboard
	{
		static iPhoneKeyboard current;
		public string text;
		public bool done;
		public bool active;
		public static bool visible { get { return current != null && current.active; } }
		public static Rect area { get { return visible ? new Rect(0f, 0f, Screen.width, Screen.height / 2f) : new Rect(); } }

		public static iPhoneKeyboard Open(string text) { return Open(text, iPhoneKeyboardType.Default, true, false, false, false, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection) { return Open(text, keyboardType, autocorrection, false, false, false, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text, keyboardType, autocorrection, multiline, false, false, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text, keyboardType, autocorrection, multiline, secure, false, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text, keyboardType, autocorrection, multiline, secure, alert, ""); }
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			current = new iPhoneKeyboard();
			current.text = text ?? "";
			current.active = true;
			Engine.Log("[keyboard] open");
			return current;
		}
		// The host's `type` command: the text typed into the open keyboard, then done.
		public static bool Type(string typed)
		{
			if (current == null || !current.active) return false;
			current.text = typed;
			current.done = true;
			current.active = false;
			return true;
		}
	}
}
