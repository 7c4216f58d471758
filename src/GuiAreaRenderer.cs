/*
 * Renders this object's camera into an offscreen texture of renderWidth by renderHeight, which is
 * shown on outputRenderer and on a scene object named "GuiAreaDebugOutput" if one exists. It also
 * scrolls myContent vertically between minScrollLimit and maxScrollLimit.
 */
using UnityEngine;

public class GuiAreaRenderer : MonoBehaviour 
{
	public int renderWidth;
	public int renderHeight;
	public RenderTexture renderResult;
	public Renderer outputRenderer;
	
	private Camera cam;
	
	public GameObject myContent; // note: assumes this content is scene-wise, and not a parented child of this script's gameObject
	public float minScrollLimit;
	public float maxScrollLimit;
	
	private void Start()
    {
		cam = camera;
		renderResult = new RenderTexture(renderWidth,renderHeight,16);
		renderResult.Create();
		cam.targetTexture = renderResult;
		
		GameObject debug = GameObject.Find("GuiAreaDebugOutput");
		if(debug)
		{
			debug.renderer.material.mainTexture = renderResult;
		}
		
		// A zero height would make the aspect ratio divide by zero, so in that case the camera
		// keeps its own aspect.
		if(renderHeight > 0)
		{
			cam.aspect = ((float)renderWidth/(float)renderHeight);
		}
		
		// init positioning
		scrollMeBabyOneMoreTime(-50000.0f);
		
		if(outputRenderer)
		{
			outputRenderer.material.mainTexture = renderResult;
		}
	}
	
	public void scrollMeBabyOneMoreTime(float amount)
	{
		if(myContent)
		{
			// The raw amount is scaled to the screen height. With Globals.ScreenHeight 960 the
			// factor is 2 × 960/480 = 4, so an amount of 10 moves the content 40 units before
			// clamping.
			amount *= 2.0f * (Globals.ScreenHeight / 480.0f);
			Vector3 nextPos = myContent.transform.localPosition;
			nextPos.y = Mathf.Clamp(nextPos.y + amount,minScrollLimit,maxScrollLimit);
			myContent.transform.localPosition = nextPos;
		}
	}
	
	public void OnDestroy()
	{
		// The texture was created in Start, so it is released here.
		if(renderResult != null) 
		{ 
			Destroy(renderResult); 
			renderResult = null; 
		} 	
	}
}
