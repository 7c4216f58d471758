// The host's input commands as touches and keys, frame by frame.
using System;
using UnityEngine;

namespace Host
{
	public static class Gestures
	{
		static Touch T(Vector2 pos, Vector2 delta, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = 0;
			t.position = pos;
			t.deltaPosition = delta;
			t.deltaTime = Engine.FrameTime;
			t.tapCount = 1;
			t.phase = phase;
			return t;
		}
		static void Frame(Touch t)
		{
			Input.SetTouches(t);
			Engine.Step();
		}

		// "tap NAME" or "tap X Y": down, held a frame, up two frames after the down, then a frame without touch.
		public static void Tap(string target)
		{
			Vector2 pos;
			string[] xy = target.Split(' ');
			float x, y;
			if (xy.Length == 2 && float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
				&& float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
				pos = new Vector2(x, y);
			else pos = Inspect.ScreenPointOf(target);
			Frame(T(pos, Vector2.zero, TouchPhase.Began));
			Frame(T(pos, Vector2.zero, TouchPhase.Stationary));
			Frame(T(pos, Vector2.zero, TouchPhase.Ended));
			Engine.Step();
		}

		// A touch that moves by dx,dy over ten frames from the screen centre or an object, then ends.
		public static void Swipe(string from, float dx, float dy)
		{
			Vector2 start = from == null ? new Vector2(Screen.width / 2f, Screen.height / 2f) : Inspect.ScreenPointOf(from);
			Vector2 step = new Vector2(dx / 10f, dy / 10f);
			Frame(T(start, Vector2.zero, TouchPhase.Began));
			Vector2 pos = start;
			for (int i = 0; i < 10; i++)
			{
				pos += step;
				Frame(T(pos, step, TouchPhase.Moved));
			}
			Frame(T(pos, Vector2.zero, TouchPhase.Ended));
			Engine.Step();
		}

		public static void Hold(string target, float seconds)
		{
			Vector2 pos = Inspect.ScreenPointOf(target);
			Frame(T(pos, Vector2.zero, TouchPhase.Began));
			int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
			for (int i = 0; i < frames; i++) Frame(T(pos, Vector2.zero, TouchPhase.Stationary));
			Frame(T(pos, Vector2.zero, TouchPhase.Ended));
			Engine.Step();
		}

		// A key pressed for a frame and released (Escape is Android's back button).
		public static void Key(KeyCode key)
		{
			Input.PressKey(key);
			Engine.Step();
			Input.ReleaseKey(key);
			Engine.Step();
		}
	}
}
