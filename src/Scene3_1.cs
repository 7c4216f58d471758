using UnityEngine;
using System.Collections;

public class Scene3_1 : StoryScene
{
	public GameObject italy;
	public GameObject italyDirt;
	public GameObject italyCurves;
	public GameObject italyStraight;

	public GameObject japan;
	public GameObject japanDirt;
	public GameObject japanCurves;
	public GameObject japanStraight;

	public GameObject london;
	public GameObject londonDirt;
	public GameObject londonCurves;
	public GameObject londonStraight;

	public AudioSource touchTrack;

	private bool circuitsVisible = false;
	private bool buttonTouched = false;
	private Color tempColor;
	private float timeTweenFix = 0.8f;

	public override void Awake()
	{
		base.Awake();
		unlockIdx = 0;
		
		tempColor = japanCurves.renderer.material.color;
		
		italy.renderer.enabled = false;
		japan.renderer.enabled = false;
		london.renderer.enabled = false;

		circuitsVisible = false;

		// Trick: awake all at the beginning
		italyDirt.active = true;
		italyCurves.active = true;
		italyStraight.active = true;
		japanDirt.active = true;
		japanCurves.active = true;
		japanStraight.active = true;
		londonDirt.active = true;
		londonCurves.active = true;
		londonStraight.active = true;

		// Desactivate
		italyDirt.active = false;
		italyCurves.active = false;
		italyStraight.active = false;
		japanDirt.active = false;
		japanCurves.active = false;
		japanStraight.active = false;
		londonDirt.active = false;
		londonCurves.active = false;
		londonStraight.active = false;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		italy.renderer.enabled = true;
		japan.renderer.enabled = true;
		london.renderer.enabled = true;

		iTween.MoveFrom(japan, iTween.Hash ("x", -52, "delay", 1f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(japan, iTween.Hash ("alpha", 0, "delay", 1f-timeTweenFix, "time", 1f));
		
		iTween.MoveFrom(italy, iTween.Hash ("x", -52, "delay", 2f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(italy, iTween.Hash ("alpha", 0, "delay", 2f-timeTweenFix, "time", 1f));
		
		iTween.MoveFrom(london, iTween.Hash ("x", -52, "delay", 3f-timeTweenFix, "time", 1f));
		iTween.FadeFrom(london, iTween.Hash ("alpha", 0, "delay", 3f-timeTweenFix, "time", 1f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeFadeIn", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeFadeIn", "oncompletetarget", this.gameObject));
#endif

		if(eBookSystem.readToMe)
		{
			StartCoroutine(highlightTrackStraight(11f));
			StartCoroutine(highlightTrackCurves(12.1f));
			StartCoroutine(highlightTrackDirt(13.2f));
			StartCoroutine(activateToucheable(14.5f));
		}
		else
		{
			StartCoroutine(highlightTrackStraight(5f));
			StartCoroutine(highlightTrackCurves(7f));
			StartCoroutine(highlightTrackDirt(9f));
			StartCoroutine(activateToucheable(11f));
		}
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
					accumTimeUntilTouchHighlight = 0f;
					
					RaycastHit hit;
					
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast (ray, out hit, Mathf.Infinity, touchable)) 
					{
						if (!buttonTouched && circuitsVisible)
						{
							if (hit.collider.gameObject.name == "Japan_Curve" || hit.collider.gameObject.name == "Italy_Curve" || hit.collider.gameObject.name == "London_Curve") 
							{
								touchTrack.Play();
								StartCoroutine(highlightTrackCurves(0f));
							}
							
							if (hit.collider.gameObject.name == "Japan_Dirty" || hit.collider.gameObject.name == "Italy_Dirty" || hit.collider.gameObject.name == "London_Dirty") 
							{
								touchTrack.Play();
								StartCoroutine(highlightTrackDirt(0f));
							}
							
							if (hit.collider.gameObject.name == "Japan_Straight" || hit.collider.gameObject.name == "Italy_Straight" || hit.collider.gameObject.name == "London_Straight") 
							{
								touchTrack.Play();
								StartCoroutine(highlightTrackStraight(0f));
							}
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
	
	public void completeButtonTouch(GameObject fadeObject)
	{
		buttonTouched = false;

		fadeObject.renderer.material.color = tempColor;
		fadeObject.active = false;
	}

	public void completeFadeIn()
	{
		circuitsVisible = true;
	}

	IEnumerator highlightTrackCurves(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		buttonTouched = true;
		
		japanCurves.active = true;
		italyCurves.active = true;
		londonCurves.active = true;
		
		if(!locution.isPlaying)
		{
			if(!eBookSystem.readToMe || delayTime == 0)
			{
				if(!eBookSystem.record)
				{
					locution.clip = LocalizationManager.GetLocution("Scene3_1 Curves");
					locution.Play();
				}
			}
		}

		iTween.FadeFrom(japanCurves, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(japanCurves, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch" ,"onCompleteParams", (object)japanCurves, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", japanCurves));
#endif

		iTween.FadeFrom(italyCurves, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(italyCurves, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)italyCurves, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", italyCurves));
#endif

		iTween.FadeFrom(londonCurves, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(londonCurves, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)londonCurves, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", londonCurves));
#endif
	}

	IEnumerator highlightTrackDirt(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		buttonTouched = true;
		
		japanDirt.active = true;
		italyDirt.active = true;
		londonDirt.active = true;
		
		if(!locution.isPlaying)
		{
			if(!eBookSystem.readToMe || delayTime == 0)
			{
				if(!eBookSystem.record)
				{
					locution.clip = LocalizationManager.GetLocution("Scene3_1 Dirt");
					locution.Play();
				}
			}
		}

		iTween.FadeFrom(japanDirt, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(japanDirt, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)japanDirt, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", japanDirt));
#endif
		
		iTween.FadeFrom(italyDirt, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(italyDirt, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)italyDirt, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", italyDirt));
#endif
		
		iTween.FadeFrom(londonDirt, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(londonDirt, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)londonDirt, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", londonDirt));
#endif
	}

	IEnumerator highlightTrackStraight(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		buttonTouched = true;
		
		japanStraight.active = true;
		italyStraight.active = true;
		londonStraight.active = true;
		
		if(!locution.isPlaying)
		{
			if(!eBookSystem.readToMe || delayTime == 0)
			{
				if(!eBookSystem.record)
				{
					locution.clip = LocalizationManager.GetLocution("Scene3_1 Straight");
					locution.Play();
				}
			}
		}

		iTween.FadeFrom(japanStraight, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(japanStraight, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)japanStraight, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", japanStraight));
#endif

		iTween.FadeFrom(italyStraight, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(italyStraight, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)italyStraight, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", italyStraight));
#endif

		iTween.FadeFrom(londonStraight, iTween.Hash ("alpha", 0, "time", 0.5f));
		iTween.FadeTo(londonStraight, iTween.Hash ("alpha", 0, "time", 0.5f, "delay", 0.6f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteParams", (object)londonStraight, "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", londonStraight));
#endif
	}
}
