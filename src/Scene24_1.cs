using UnityEngine;
using System.Collections;

public class Scene24_1 : StoryScene
{
	public GameObject cameraZoomed;
	private float timeUntilShakeActivity = 3f;

	public GameObject	zoomCars;
	public TextMesh 	theEndText;
	private Color 		theEndColorBackup;

	public GameObject 	shine; 
	private Color 		tempColor;
	private bool 		buttonTouched = false;

	public GameObject 	activityButton;
	private Color 		activityButtonColor;
	private Vector3 	activityButtonPosition;
	private Vector3 	activityButtonScale;
	private bool 		activityTouched = false;
	private float		accumTimeUntilShakeActivity = 0f;

	private bool		prepareForRawesomeness = false;
	private bool 		activityTouchDone = false;


	public override void Awake()
	{
		base.Awake();
		unlockIdx = 6;

		tempColor = shine.renderer.material.color;

		theEndColorBackup = theEndText.renderer.material.color;
		theEndText.renderer.material.color = Color.white;


		activityButtonColor = activityButton.renderer.material.color;
		activityButtonScale = activityButton.transform.localScale;
		activityButtonPosition = activityButton.transform.position;
	}

	public override void StartAnimations()
	{
		base.StartAnimations();

		if(!eBookSystem.record)
		{
			StartCoroutine(activateToucheable(6f));
			StartCoroutine(zoom(1f));
		}
		else
		{
			completeActivityTouch();
		}
	}


	// Update is called once per frame
	public void Update () 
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
					if (toucheable && !buttonTouched && hit.collider.gameObject.name == "Zoom_Cars") 
					{
						StartCoroutine(castActivityButton(0f, false));
						StartCoroutine(zoom(0f));
					}

					if (!activityTouched && hit.collider.gameObject == activityButton) 
					{
						activityTouched = true;
						StartCoroutine(shakeActivityButton(0f));
					}
				}
			}
		}
		else if(toucheable && !buttonTouched)
		{
			treatTheTouchablesToSomeBiscuits();
		}

		if (prepareForRawesomeness && (!eBookSystem.readToMe || locutionFinished)) 
		{
			StartCoroutine(Rawesome());
		}
	}

	IEnumerator zoom(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		buttonTouched = true;

		if(!eBookSystem.record)
		{
			zoomCars.audio.Play();
		}

		iTween.MoveTo (cameraZoomed, iTween.Hash ("x", -2f, "y", 0f, "z", -60f, "time", 4f, "easetype", iTween.EaseType.easeInOutSine));
		iTween.MoveTo (cameraZoomed, iTween.Hash ("x", 0, "y", 1.378802f, "z", -75.49476f, "time", 1.7f, "delay", 4.3f, 
#if UNITY_WINRT_8_1
			"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else
			"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif

		shine.active = true;
		iTween.FadeFrom (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 1.3f));
		iTween.FadeTo (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 1.4f));
		shine.active = false;
		shine.renderer.material.color = tempColor;

		shine.active = true;
		iTween.FadeFrom (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 3f));
		iTween.FadeTo (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 3.1f));
		shine.active = false;
		shine.renderer.material.color = tempColor;
		
		shine.active = true;
		iTween.FadeFrom (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 3.3f));
		iTween.FadeTo (shine, iTween.Hash ("alpha", 0, "time", 0.03f, "delay", 3.4f));

		StartCoroutine(castActivityButton(5f, true));
	}

	IEnumerator castActivityButton(float delayTime, bool active)
	{
		yield return new WaitForSeconds(delayTime);

		activityButton.active = active;
		
		activityButton.renderer.material.color = activityButtonColor;
		if(active)
		{
			activityButton.transform.position = activityButtonPosition;
			iTween.MoveFrom (activityButton, iTween.Hash ("x", 30, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
			iTween.FadeFrom (activityButton, iTween.Hash ("alpha", 0, "time", 0.5f));
			activityButton.transform.localScale = activityButtonScale;
			iTween.ScaleAdd(activityButton, iTween.Hash ("name", "ActivityScale", "x", 0.05f, "z", 0.05f, "looptype", "pingpong", "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
		}
		else
		{
			iTween.StopByName("ActivityScale");
		}
	}

	IEnumerator shakeActivityButton(float delayTime)
	{
		buttonTouched = true;

		yield return new WaitForSeconds(delayTime);

		if(activityButton.active)
		{
			if(activityTouched)
			{
				iTween.ShakeScale (activityButton, iTween.Hash ("x", 0.1f, "z", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, 
#if UNITY_WINRT_8_1
					"onCompleteName", "completeActivityTouch", "onCompleteTarget", this.gameObject));
#else
					"oncomplete", "completeActivityTouch", "oncompletetarget", this.gameObject));
#endif
			}
			else
			{
				iTween.ShakeScale (activityButton, iTween.Hash ("x", 0.1f, "z", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, 
#if UNITY_WINRT_8_1
					"onCompleteName", "completeButtonTouch", "onCompleteTarget", this.gameObject));
#else				                    
					"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
#endif
			}
		}
	}

	public void completeButtonTouch()
	{
		buttonTouched = false;

		shine.active = false;
		shine.renderer.material.color = tempColor;
	}

	IEnumerator prepareRecordRace()
	{
		yield return new WaitForSeconds(0.001f);

		completeActivityTouch();
	}
	
	public void completeActivityTouch()
	{
		if(activityTouchDone)
		{
			return;
		}

		theEndText.renderer.material.color = theEndColorBackup;

		activityTouchDone = true;

		activityTouched = false;
		prepareForRawesomeness = true;

		activityButton.active = false;

		Vector3 theEndPos = texts[0].transform.position;
		theEndPos.x = texts[1].transform.position.x;
		texts[0].transform.position = theEndPos;
		texts[0].GetComponent<TextMesh>().alignment = TextAlignment.Left;
		texts[0].GetComponent<TextMesh>().anchor = TextAnchor.UpperLeft;
		
		GameObject theText = texts[0].transform.parent.gameObject;
		TextParagraph textParagraph = theText.GetComponent<TextParagraph>();
		theText.transform.position = new Vector3(theText.transform.position.x, theText.transform.position.y + 0.1f + 0.65f*(5-LocalizationManager.GetTextLines(textParagraph.sceneText)), theText.transform.position.z);

		for(int i=0;i<texts.Length;i++)
		{
			LocalizableText localizableText = texts[i].GetComponent<LocalizableText>();
			localizableText.keyText = "SCENE_25_2"; 
			localizableText.updateText();
		}
		
		textParagraph.sceneText = "SCENE_25_2";
		textParagraph.Start();

		if(LocalizationManager.getLanguageLoaded() == "Japanese" || LocalizationManager.getLanguageLoaded() == "Chinese" || LocalizationManager.getLanguageLoaded() == "Korean")
		{
			locutionNames = new string[] {"Race A"};
		}
		else
		{
			locutionNames = new string[] {"Race A", "Race B"};
		}

		locutionFinished = false;
		locutionCounter = 0;
	}

	IEnumerator Rawesome()
	{
		prepareForRawesomeness = false;
		yield return new WaitForSeconds(1f);

		GameObject menuObject = GameObject.Find("Menu Container");
		if(menuObject)
		{
			Menu3D menu = menuObject.GetComponent<Menu3D>();
			if(menu)
			{
				if(menu.menuHidden)
				{
					menu.onTouchUpInsideLogoButton();
					Vector3 pos = menu.raceTrackSubwindow.transform.position;
					pos.y += 50.3f;
					menu.raceTrackSubwindow.transform.position = pos;
				}

				menu.raceFromStory = true;
				menu.raceLocution = locution;
				menu.onTouchUpInsideRaceButton();
			}
		}
	}
}
