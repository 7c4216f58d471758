/*
 * Plays a car-skid effect: a sound, a copy of the dust particle object, and a camera shake a
 * quarter second later. The effect runs 1 s after the page starts and again on each tap on
 * Car_Skidding. Whether the skid sound is playing gates both replays and the idle branch of
 * Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene5_3 : StoryScene
{
	public GameObject carSkidding;
	public GameObject dustParticles;
	public Camera mainCamera;
	
	private bool buttonTouched = false;

    public override void Awake()
	{
		base.Awake();
		
		unlockIdx = 1;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		this.StartCoroutine(skidding(1));
		this.StartCoroutine(activateToucheable(5));
	}
	
	public void Update ()
	{ 
		if (toucheable)
		{
			if (CustomInput.touchCount <= 0 || Menu3D.isMenuOpened)
			{
				if (!carSkidding.audio.isPlaying)
				{
					treatTheTouchablesToSomeBiscuits();
				}
			}
			else if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);

				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value))
				{
					if (hitInfo.collider.gameObject.name == "Car_Skidding" && !carSkidding.audio.isPlaying)
					{
						this.StartCoroutine(skidding(0));
					}
				}
			}
		}
		return;
	}
	
	IEnumerator skidding(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		if (!eBookSystem.record)
        {
		    carSkidding.audio.Play();
        }	

		// Instantiate with one argument keeps the source object's position and rotation.
		Instantiate(dustParticles);

		yield return new WaitForSeconds(0.25f);
		
		ShakeCamera();
	}

	private void ShakeCamera()
	{
		// Shakes the camera by up to 0.75 on x and 0.25 on y for 1.5 s.
		iTween.ShakePosition(mainCamera.gameObject, new Vector3(0.75f, 0.25f, 0), 1.5f);
	}
}
