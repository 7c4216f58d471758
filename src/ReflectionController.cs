/*
 * Renders a live reflection cubemap into srcRenderer's shared material from a hidden camera at
 * this object's position plus cameraOffset. The camera and cube render texture are made on first
 * use and destroyed in OnDisable, and the next update recreates them. Each LateUpdate refreshes
 * either one face, chosen by frame count, or all six.
 */
using UnityEngine;

public class ReflectionController : MonoBehaviour
{
	
	public Renderer srcRenderer;
	public LayerMask cameraCullMask;

	public int cubemapSize=64;
	public bool oneFacePerFrame=true;
	public Vector3 cameraOffset=new Vector3(0,1,0);
	public float farClipPlane=32f;
	
	private Transform camTransform;
	private Transform parentTransform;
	private Camera cam;

	private RenderTexture renderTex;
	
	void Start()
	{
		parentTransform = transform;
		// 63 is binary 111111, which sets all six face bits, so the cubemap is complete before
		// face-by-face updates begin.
		UpdateCubemap(63);
	}

	void LateUpdate()
	{
		if (oneFacePerFrame)
		{
			// For example, frame 7 gives 7 % 6 = 1 and mask 2, the second face; six consecutive
			// frames cover every face.
			int faceToRender=Time.frameCount%6;
			int faceMask=1<<faceToRender;
			UpdateCubemap(faceMask);
		}
		else
		{
			UpdateCubemap(63);
		}
	}
	

	void UpdateCubemap(int faceMask)
	{
		if (!cam)
		{
			GameObject go=new GameObject("CubemapCamera", typeof(Camera));
			go.hideFlags=HideFlags.DontSave;
			go.transform.position=transform.position;
			go.transform.rotation=Quaternion.identity;
			cam=go.camera;
			camTransform = cam.transform;
			cam.farClipPlane = farClipPlane; // don't render very far into cubemap
			cam.nearClipPlane = 1.0f;
			cam.fieldOfView = 40f;			
			// Disabled so that it renders only through RenderToCubemap.
			cam.enabled=false;
			cam.cullingMask=cameraCullMask.value;
			cam.clearFlags = CameraClearFlags.SolidColor;
			cam.backgroundColor=new Color(0.3f,0.3f,0.3f,1.0f);
		}
		if (!renderTex)
		{
			renderTex=new RenderTexture(cubemapSize,cubemapSize,0);
			renderTex.isPowerOfTwo=true;
			renderTex.isCubemap=true;
			renderTex.hideFlags=HideFlags.DontSave;
			// Set on the shared material, so every renderer using that material shows this
			// cubemap.
			srcRenderer.sharedMaterial.SetTexture("_Cube",renderTex);
		}
		
		camTransform.position = parentTransform.position + cameraOffset;
		cam.RenderToCubemap(renderTex, faceMask);
	}
	
	void OnDisable()
	{
		if (cam) DestroyImmediate(cam.gameObject, false);
		DestroyImmediate (renderTex, false);
	}
	
}
