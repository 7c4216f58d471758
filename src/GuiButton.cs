using UnityEngine;

/// <summary>
/// A button made of a collider seen through a GUI camera. Touches are hit-tested against the
/// collider's screen rectangle, which UpdateBounds works out again whenever the button has moved.
/// A touch that began on the button and ends on it fires EventTouchEnded; one that leaves it or
/// ends elsewhere fires EventTouchCanceled.
/// </summary>
public class GuiButton : MonoBehaviour
{
	public delegate void OnTouchEnded(GuiButton sender);
	
	public OnTouchEnded EventTouchBegan;
	public OnTouchEnded EventTouchEnded;
	public OnTouchEnded EventTouchCanceled;
	
	public string btnName;
	public Camera guiCamera;
	public BoxCollider targetCollider;
	public bool isEnabled = true;
	public bool AutoUpdateBounds = false;
	
	[System.NonSerialized]
	public Transform xForm;
	
	/// <summary>
	/// Screen rectangle in pixels, x from the left and y from the top of the screen.
	/// </summary>
	[System.NonSerialized]
	public Rect boundsRect;
	
	private bool touchDown = false;
	
	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			if (!isEnabled)
				touchDown = false;
		}
	}
	
	void Awake()
	{
		xForm = transform;
		if (string.IsNullOrEmpty(btnName))
			btnName = gameObject.name;
		if (targetCollider == null)
			targetCollider = collider as BoxCollider;
	}
	
	void Start()
	{
		UpdateBounds();
	}
	
	public void UpdateBounds()
	{
		if (guiCamera == null || targetCollider == null)
			return;
		
		Bounds bounds = targetCollider.bounds;
		Vector3 min = bounds.min;
		Vector3 max = bounds.max;
		float xMin = float.MaxValue, yMin = float.MaxValue;
		float xMax = float.MinValue, yMax = float.MinValue;
		for (int i = 0; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
			Vector3 screenPos = guiCamera.WorldToScreenPoint(corner);
			xMin = Mathf.Min(xMin, screenPos.x);
			xMax = Mathf.Max(xMax, screenPos.x);
			yMin = Mathf.Min(yMin, screenPos.y);
			yMax = Mathf.Max(yMax, screenPos.y);
		}
		// Screen points count y from the bottom; the rectangle counts it from the top.
		boundsRect = new Rect(xMin, Globals.ScreenHeight - yMax, xMax - xMin, yMax - yMin);
	}
	
	/// <summary>
	/// Forgets a touch that began on the button, so its end fires nothing.
	/// </summary>
	public void ResetState()
	{
		touchDown = false;
	}
	
	/// <summary>
	/// Returns whether the touch is on the button. While the button is enabled, it also fires the
	/// event for the touch's phase.
	/// </summary>
	public bool CheckTouch(CustomInput.TouchInfo touch)
	{
		if (touch == null || !gameObject.active)
			return false;
		
		if (AutoUpdateBounds)
			UpdateBounds();
		
		bool inside = boundsRect.Contains(new Vector2(touch.position.x, Globals.ScreenHeight - touch.position.y));
		
		if (!isEnabled)
		{
			touchDown = false;
			return inside;
		}
		
		switch (touch.phase)
		{
		case TouchPhase.Began:
			touchDown = inside;
			if (inside && EventTouchBegan != null)
				EventTouchBegan(this);
			break;
		case TouchPhase.Moved:
		case TouchPhase.Stationary:
			if (touchDown && !inside)
			{
				touchDown = false;
				if (EventTouchCanceled != null)
					EventTouchCanceled(this);
			}
			break;
		case TouchPhase.Ended:
			if (touchDown)
			{
				touchDown = false;
				if (inside)
				{
					if (EventTouchEnded != null)
						EventTouchEnded(this);
				}
				else if (EventTouchCanceled != null)
				{
					EventTouchCanceled(this);
				}
			}
			break;
		case TouchPhase.Canceled:
			if (touchDown)
			{
				touchDown = false;
				if (EventTouchCanceled != null)
					EventTouchCanceled(this);
			}
			break;
		}
		return inside;
	}
}
