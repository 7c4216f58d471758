using UnityEngine;
using System.Collections;

public class Scene2_2 : StoryScene
{
	public GameObject lightning;
	public GameObject francesco;
	public GameObject starParticles;
	
	private bool buttonTouched = false;
	private float timeTweenFix = 0.8f;
	
	public override void Awake()
	{
		base.Awake();
		
		unlockIdx = 0;
		lightning.renderer.enabled = false;
		francesco.renderer.enabled = false;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		lightning.renderer.enabled = true;
		francesco.renderer.enabled = true;
		
		// Font
		iTween.MoveFrom(francesco, iTween.Hash ("x", -32, "delay", 1.8f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(francesco, iTween.Hash ("alpha", 0, "delay", 2f-timeTweenFix, "time", 1f));
		
		// Back
		iTween.MoveFrom(lightning, iTween.Hash ("x", -32, "delay", 0.8f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(lightning, iTween.Hash ("alpha", 0, "delay", 1f-timeTweenFix, "time", 1f));
		
		StartCoroutine(carLighting(3.5f));
		StartCoroutine(carFrancesco(6f));
		
		StartCoroutine(activateToucheable(8f));
	}
	
	
	// Update is called once per frame
	public void Update () 
	{
		if (toucheable)
		{
			if (CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) 
			{
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) 
				{
					RaycastHit hit;
					
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast (ray, out hit, Mathf.Infinity, touchable)) 
					{
						if (!buttonTouched && hit.collider.gameObject.name == "Car_Lighting")
						{
							StartCoroutine(carLighting(0f));
						}
						
						if (!buttonTouched && hit.collider.gameObject.name == "Car_Francesco") 
						{
							StartCoroutine(carFrancesco(0f));
						}
					} 
				}
			} 
			else if(!buttonTouched)
			{
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	public void completeButtonTouch()
	{
		buttonTouched = false;
	}
	
	IEnumerator carLighting(float delayTime)
	{
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);
		
		if(!eBookSystem.record)
		{
			lightning.audio.Play();
		}

		if(!locution.isPlaying)
		{
			if(!eBookSystem.record)
			{
				locution.clip = LocalizationManager.GetLocution("Scene2_2 Lightning");
				locution.Play();
			}
		}
		
		iTween.MoveTo (lightning, iTween.Hash ("z", -9f, "time", 0.5f));
		iTween.MoveTo (lightning, iTween.Hash ("z", -0.25f, "delay", 1.5f, "time", 0.5f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif
	}
	
	IEnumerator carFrancesco(float delayTime)
	{
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);
		
		if(!eBookSystem.record)
		{
			francesco.audio.Play();
		}

		if(!locution.isPlaying)
		{
			if(!eBookSystem.record)
			{
				locution.clip = LocalizationManager.GetLocution("Scene2_2 Francesco");
				locution.Play();
			}
		}
		
		iTween.MoveTo (francesco, iTween.Hash ("z", -9f, "time", 0.5f));
		iTween.MoveTo (francesco, iTween.Hash ("z", -0.25f, "delay", 1.5f, "time", 0.5f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif
	}	
}
