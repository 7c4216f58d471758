using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touches of the current frame, with where each one began. When the device reports no touch, the
/// mouse's left button stands for touch 0.
/// </summary>
public class CustomInput
{
	public class TouchInfo
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
		public Vector2 beginPosition;
		public int fingerId;
		public int beginFingerId;
	}
	
	private static List<TouchInfo> touches = new List<TouchInfo>();
	private static List<Vector2> beginPositions = new List<Vector2>();
	private static List<int> beginFingerIds = new List<int>();
	private static int lastUpdateFrame = -1;
	private static Vector2 lastMousePosition;
	
	public static int touchCount
	{
		get
		{
			UpdateTouches();
			return touches.Count;
		}
	}
	
	public static TouchInfo GetTouch(int index)
	{
		UpdateTouches();
		return touches[index];
	}
	
	// Touches are read once per frame, so every caller in a frame gets the same objects.
	private static void UpdateTouches()
	{
		if (lastUpdateFrame == Time.frameCount)
			return;
		lastUpdateFrame = Time.frameCount;
		
		touches.Clear();
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				AddTouch(i, touch.phase, touch.position, touch.deltaPosition, touch.fingerId);
			}
		}
		else
		{
			Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if (Input.GetMouseButtonDown(0))
			{
				AddTouch(0, TouchPhase.Began, mousePosition, Vector2.zero, 0);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				AddTouch(0, TouchPhase.Ended, mousePosition, mousePosition - lastMousePosition, 0);
			}
			else if (Input.GetMouseButton(0))
			{
				Vector2 delta = mousePosition - lastMousePosition;
				AddTouch(0, delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved, mousePosition, delta, 0);
			}
			lastMousePosition = mousePosition;
		}
	}
	
	private static void AddTouch(int index, TouchPhase phase, Vector2 position, Vector2 deltaPosition, int fingerId)
	{
		while (beginPositions.Count <= index)
		{
			beginPositions.Add(Vector2.zero);
			beginFingerIds.Add(-1);
		}
		// The begin position and finger are kept per touch index until a new touch begins there.
		if (phase == TouchPhase.Began)
		{
			beginPositions[index] = position;
			beginFingerIds[index] = fingerId;
		}
		
		TouchInfo info = new TouchInfo();
		info.phase = phase;
		info.position = position;
		info.deltaPosition = deltaPosition;
		info.fingerId = fingerId;
		info.beginPosition = beginPositions[index];
		info.beginFingerId = beginFingerIds[index];
		touches.Add(info);
	}
}
