/*
 * Captures screenshots. One coroutine reads the finished screen into the static result and rotates
 * it with PortraitToLandscape. Another renders each given camera, or a clone of it, into a
 * caller's RenderTexture for one or more frames per camera. textureRenderTo2D copies a
 * RenderTexture into a new Texture2D. GetScreenShotController adds the component to a new object,
 * and Awake deactivates that object straight away.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class ScreenShotController : MonoBehaviour
{
	public static Texture2D result = null;
	bool postRenderFinished;
	
	void Awake()
	{
		gameObject.active = false;
	}

	
	public static Texture2D textureRenderTo2D(RenderTexture texture, TextureFormat texFormat = TextureFormat.RGB24)
	{
		// ReadPixels reads from the active render texture, so it is set here and cleared
		// afterwards.
		RenderTexture.active = texture;
		Texture2D tex2D = new Texture2D(texture.width, texture.height, texFormat, false);
		tex2D.ReadPixels(new Rect(0,0, texture.width, texture.height), 0, 0);
		tex2D.Apply();
		RenderTexture.active = null;
		return tex2D;
	}
	
	public IEnumerator WaitForScreenShot()
	{
		// Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
		yield return new WaitForEndOfFrame();
		
		result = new Texture2D(Globals.ScreenWidth, Globals.ScreenHeight, TextureFormat.RGB24, false);
		result.ReadPixels(new Rect(0, 0, Globals.ScreenWidth, Globals.ScreenHeight), 0, 0);
        result.Apply();
		
		
		Texture2D newTexture = PortraitToLandscape(result);
		
	    // The unrotated capture is freed; the static result now holds only the rotated texture.
	    Destroy(result);
	    result = newTexture;
	}
	
	/// <summary>
	/// Cameras are handled one after another. With clones, the originals are left untouched.
	/// Without clones, each original is left disabled with no target texture afterwards.
	/// </summary>
	public IEnumerator WaitForScreenShot(RenderTexture result, Camera[] cameras, bool useCameraClones = true, bool waitForPostRenderEvent = false)
	{
		Camera[] tempCameras = new Camera[cameras.Length];
		if (!useCameraClones)
			System.Array.Copy(cameras, tempCameras, cameras.Length);
		
		for (int i=0; i<cameras.Length; i++)
		{
			if (useCameraClones)
			{
				GameObject temp = new GameObject("tempCamera" + i, typeof(Camera));
				tempCameras[i] = temp.camera;
				tempCameras[i].CopyFrom(cameras[i]);
				//disable main tag and audio listener, especially necessary for MobileMovieTexture
				tempCameras[i].tag = string.Empty;
				AudioListener audioListener = tempCameras[i].GetComponent<AudioListener>();
				if (audioListener != null) audioListener.enabled = false;
			}
			if (waitForPostRenderEvent)
			{ 	//the camera, clone or original, must receive a postrender event
				tempCameras[i].gameObject.AddComponent<CameraPostRenderNotifier>().eventPostRender += OnPostRenderEvent;
			}
				
			tempCameras[i].targetTexture = result;
			
			tempCameras[i].enabled = true;
			
			if (waitForPostRenderEvent)
			{
				while (!postRenderFinished) yield return new WaitForEndOfFrame();
				// The shared flag is reset so that the next camera waits for its own post-render
				// event.
				postRenderFinished = false;
			}
			else yield return new WaitForEndOfFrame();
			
            tempCameras[i].enabled = false;
			
			tempCameras[i].targetTexture = null;
			
			if (useCameraClones) Destroy(tempCameras[i].gameObject);
			else if (waitForPostRenderEvent) Destroy(tempCameras[i].GetComponent<CameraPostRenderNotifier>());
			
		}
	}
	
	void OnPostRenderEvent()
	{
		postRenderFinished = true;
	}

		
	/// <summary>
	/// Maps pixel (x, y) to (y, width-1-x) in a texture that is height wide and width tall. For
	/// example, with width 4 and height 2, pixel (0, 0) moves to index 3*2 + 0 = 6.
	/// </summary>
	public static Texture2D PortraitToLandscape(Texture2D origTex)
	{

	    Color[] origPixes=origTex.GetPixels();
	    Color[] newPixes=new Color[origPixes.Length];
	    int newX;
	    int newY;
	    for(int x=0;x<origTex.width;x++){
	        for(int y=0;y<origTex.height;y++){
	            newX=y;
	            newY=origTex.width-x-1;
	            newPixes[newY*origTex.height+newX]=origPixes[y*origTex.width+x];
	        }
	    }
	    Texture2D newTexture=new Texture2D(origTex.height,origTex.width);
	    newTexture.SetPixels(newPixes);
	    newTexture.Apply();
	    return newTexture;
	} 

	public void DestroyMe()
	{
		Destroy(gameObject);
	}
	
	public static ScreenShotController GetScreenShotController()
	{
		return new GameObject().AddComponent<ScreenShotController>();
	}
	
}
