using UnityEngine;
using System.Collections;

public class Scene2_1 : StoryScene
{
	public GameObject 	camino;
	public GameObject 	clutchgoneski;
	public GameObject 	schnell;

	private bool		buttonTouched = false;

	private float		timeTweenFix = 0.8f;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 0;

		camino.renderer.enabled 		= false;
		clutchgoneski.renderer.enabled 	= false;
		schnell.renderer.enabled 	= false;
	}

	public override void StartAnimations()
	{
		base.StartAnimations();

		camino.renderer.enabled 		= true;
		clutchgoneski.renderer.enabled 	= true;
		schnell.renderer.enabled 	= true;

		// Font
		iTween.MoveFrom(camino, iTween.Hash ("x", -52, "delay", 0.8f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(camino, iTween.Hash ("alpha", 0, "delay", 1f-timeTweenFix, "time", 1f));

		// Back
		iTween.MoveFrom(clutchgoneski, iTween.Hash ("x", -52, "delay", 1.8f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(clutchgoneski, iTween.Hash ("alpha", 0, "delay", 2f-timeTweenFix, "time", 1f));
		
		iTween.MoveFrom(schnell, iTween.Hash ("x", -52, "delay", 2.8f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(schnell, iTween.Hash ("alpha", 0, "delay", 3f -timeTweenFix, "time", 1f));

		StartCoroutine(carCamino(4.5f));
		StartCoroutine(carClutchgoneski(7f));
		StartCoroutine(carSchnell(9.5f));

		StartCoroutine(activateToucheable(11.5f));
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
						if (!buttonTouched && hit.collider.gameObject.name == "Car_Camino")
						{
							if(handSwipe)
							{
								handSwipe.SetActiveRecursively(false);
							}
							
							StartCoroutine(carCamino(0f));
						}

						if (!buttonTouched && hit.collider.gameObject.name == "Car_Clutchgoneski") 
						{
							if(handSwipe)
							{
								handSwipe.SetActiveRecursively(false);
							}

							StartCoroutine(carClutchgoneski(0f));
						}

						if (!buttonTouched && hit.collider.gameObject.name == "Car_Schnell") 
						{
							if(handSwipe)
							{
								handSwipe.SetActiveRecursively(false);
							}

							StartCoroutine(carSchnell(0f));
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
		
		if(handSwipe && toucheable)
		{
			if(locutionFinished || !eBookSystem.readToMe)
			{
				if(!eBookSystem.youngReader && !eBookSystem.autoTurnPages)
				{
					handSwipe.SetActiveRecursively(true);
				}
			}
		}
	}

	IEnumerator carSchnell(float delayTime)
	{
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);
		
		if(!eBookSystem.record)
		{
			schnell.audio.Play();
		}

		if(!locution.isPlaying)
		{
			if(!eBookSystem.record)
			{
				locution.clip = LocalizationManager.GetLocution("Scene2_1 Schnell");
				locution.Play();
			}
		}

		iTween.MoveTo (schnell, iTween.Hash ("z", -9f, "time", 0.5f));
		iTween.MoveTo (schnell, iTween.Hash ("z", -0.25f, "delay", 1.5f, "time", 0.5f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif

	}

	IEnumerator carClutchgoneski(float delayTime)
	{
		buttonTouched = true;

		yield return new WaitForSeconds(delayTime);

		if(!eBookSystem.record)
		{
			clutchgoneski.audio.Play();
		}

		if(!locution.isPlaying)
		{
			if(!eBookSystem.record)
			{
				locution.clip = LocalizationManager.GetLocution("Scene2_1 Clutchgoneski");
				locution.Play();
			}
		}

		iTween.MoveTo (clutchgoneski, iTween.Hash ("z", -9f, "time", 0.5f));
		iTween.MoveTo (clutchgoneski, iTween.Hash ("z", -0.25f, "delay", 1.5f, "time", 0.5f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif
	}

	IEnumerator carCamino(float delayTime)
	{
		buttonTouched = true;

		yield return new WaitForSeconds(delayTime);

		if(!eBookSystem.record)
		{
			camino.audio.Play();
		}

		if(!locution.isPlaying)
		{
			if(!eBookSystem.record)
			{
				locution.clip = LocalizationManager.GetLocution("Scene2_1 Camino");
				locution.Play();
			}
		}

		iTween.MoveTo (camino, iTween.Hash ("z", -9f, "time", 0.5f));
		iTween.MoveTo (camino, iTween.Hash ("z", -0.25f, "delay", 1.5f, "time", 0.5f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif

	}
}
