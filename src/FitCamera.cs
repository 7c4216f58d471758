/*
 * When FitScreen is set, Awake picks the camera's orthographic size or field of view from the
 * screen aspect, smaller for wider screens. It then moves the camera up or down so the chosen edge
 * stays where it is at the default. The chosen orthographic size is also stored in the static
 * currentOrthoSize.
 */
using UnityEngine;

public class FitCamera : MonoBehaviour
{
	public GameObject currentSheet;
	
	public bool FitScreen = false;

	public static float defaultOrthoSize = 15.0f;
	
	public static float currentOrthoSize;

	public enum VerticalAlign { Top, Center, Bottom };
	public VerticalAlign vAlign = VerticalAlign.Center;
	
	public enum HorizontalAlign { Left, Center, Right };
	public HorizontalAlign hAlign = HorizontalAlign.Center;
	
	public bool Perspective;

	// Use this for initialization
	void Awake ()
	{   
		if(FitScreen)
		{
			if(!Perspective)
			{
				// Each size serves the aspects nearest its own: 3:2 from halfway to 4:3 (the default
				// size) up to halfway to 16:10, and 16:10 up to 1.7.
				if(camera.aspect >= 1.42f && camera.aspect < 1.55f)
				{
					setCurrentOrthoSize(13.35f);
					camera.orthographicSize = currentOrthoSize;
				}
				else if(camera.aspect >= 1.55f && camera.aspect < 1.7f) 
				{
					setCurrentOrthoSize(12.5f);
					camera.orthographicSize = currentOrthoSize;
				}
				else if (camera.aspect >= 1.7f)
				{
					setCurrentOrthoSize(11.2f);
					camera.orthographicSize = currentOrthoSize;
				}
				else
				{
					setCurrentOrthoSize(defaultOrthoSize);
					camera.orthographicSize = currentOrthoSize;
				}
				
				switch(vAlign)
				{
				// Rising by the size lost keeps the top edge in place: at 11.2 the camera moves up
				// 3.8, so its top stays 15 above the old centre.
				case VerticalAlign.Top:	transform.Translate(0,defaultOrthoSize-camera.orthographicSize,0);
					break;
					
				case VerticalAlign.Bottom: transform.Translate(0,-(defaultOrthoSize-camera.orthographicSize),0);
					break;
				}
			}
			else
			{
				if(camera.aspect >= 1.42f && camera.aspect < 1.55f)
				{
					camera.fieldOfView = 16.8f;
				}
				else if(camera.aspect >= 1.55f && camera.aspect < 1.7f) 
				{
					camera.fieldOfView = 15.8f;
				}
				else if (camera.aspect >= 1.7f)
				{
					camera.fieldOfView = 14.2f;
				}
				else
				{
					camera.fieldOfView = 18.9f;
				}
				
				switch(vAlign)
				{
				// Shifts by the field-of-view difference from 18.9, read as world units: 14.2
				// moves it 4.7.
				case VerticalAlign.Top:	transform.Translate(0,18.9f-camera.fieldOfView,0);
					break;
					
				case VerticalAlign.Bottom: transform.Translate(0,-(18.9f-camera.fieldOfView),0);
					break;
				}
			}
			
		}
	}
		
	/// <summary>
	/// Greatest common divisor by Euclid's method: (16, 10) goes to (10, 6), (6, 4), (4, 2), (2, 0)
	/// and returns 2.
	/// </summary>
	public static int solveMcd(int a, int b) {
	    if (b == 0) return a;
	    return solveMcd(b, a % b);
	}

	private static void setCurrentOrthoSize(float orthoSize)
	{
		currentOrthoSize = orthoSize;
	}
}
