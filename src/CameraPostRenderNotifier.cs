using UnityEngine;
using System;

/// <summary>
/// Tells listeners each time the camera on this object has finished rendering.
/// </summary>
public class CameraPostRenderNotifier : MonoBehaviour
{
	public event Action eventPostRender;
	
	void OnPostRender()
	{
		if (eventPostRender != null)
			eventPostRender();
	}
}
