using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.35f;
	 
	private float accum = 0.0F; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start()
	{
		if( guiText == null )
		{
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale, so the shown value is a mean of per-frame
		// rates: frames of 0.02s and 0.04s give 37.5, not 2/0.06 = 33.3.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			guiText.text = format;
			if( fps < 15 )
				guiText.material.color =  Color.red;
			else if( fps < 20 )
				guiText.material.color =  Color.yellow;
			else
				guiText.material.color =  Color.green;

			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
