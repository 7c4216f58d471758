/*
 * Runs a story page whose car lights pulse during an interview and which offers an activity button
 * that opens a car screen. StartAnimations plays the interview once. Afterwards a tap on
 * Move_Pupils replays it, and a tap on the activity button shakes the button and then loads the
 * "myCar" level through an asset bundle. buttonTouched marks a running interview or shake and
 * gates the idle branch of Update. activityTouched blocks a second shake until
 * completeActivityTouch resets it. On idle frames Update shows or hides the button through
 * castActivityButton, which also starts and stops the button's looping pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene4_2 : StoryScene
{
	public GameObject carLightRight;
	public GameObject carLightLeft;
	private Color colorLight;
	
	public GameObject cameraZoomed;
	public GameObject movePupils;
	
	private bool buttonTouched = false;
	
	public GameObject activityButton;
	private Color activityButtonColor;
	private Vector3 activityButtonPosition;
	private Vector3 activityButtonScale;
	
	private bool activityTouched = false;
	
	private float timeUntilShakeActivity = 3f;
	private float timeTweenFix = 0.8f;
	
	private float accumTimeUntilShakeActivity = 0f;
	
	private int counterScaleTween = 0;

    public override void Awake()
	{
		base.Awake();

		unlockIdx = 1;

        // Colour, scale and position are recorded once so that each reveal can restore them after
        // tweens have changed them.
        this.activityButtonColor = activityButton.renderer.material.color;
        this.activityButtonScale = activityButton.transform.localScale;
        this.activityButtonPosition = activityButton.transform.position;
		
		colorLight = carLightRight.renderer.material.color;
		// Both lights start fully transparent; flickerLights fades them up and back down.
		colorLight.a = 0;
		
		carLightLeft.renderer.material.color = colorLight;
		carLightRight.renderer.material.color = colorLight;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();

		// Worked: the interview's light pulses start at 1 s, and buttonTouched is cleared at 5 s.
		this.StartCoroutine(interview(1));
		this.StartCoroutine(activateToucheable(4.5f));
	}
	
	public void Update ()
	{ 
		if (toucheable)
		{
			if (CustomInput.touchCount <= 0 || Menu3D.isMenuOpened)
			{
				if (!buttonTouched)
				{
					treatTheTouchablesToSomeBiscuits();
					
					// These branches run on every idle frame while nothing is busy. With
					// autoTurnPages the button is kept hidden; otherwise it is revealed if it is
					// not yet shown.
					if (eBookSystem.autoTurnPages)
					{
						this.StartCoroutine(castActivityButton(0, false));
					}
                    else if (!this.activityButton.active)
                    {
                        this.StartCoroutine(castActivityButton(0, true));
                    }

					return;
				}
			}
			else if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);

				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value))
				{
					if (!buttonTouched && hitInfo.collider.gameObject.name == "Move_Pupils")
					{
						// Hides the activity button and stops its pulse while the interview
						// replays.
						this.StartCoroutine(castActivityButton(0, false));
						this.StartCoroutine(interview(0));
					}
					
					// The button is matched as an object, not by name.
					if (!activityTouched && hitInfo.collider.gameObject == this.activityButton)
					{
						activityTouched = true;
		
						this.StartCoroutine(shakeActivityButton(0));
					}
				}
			}
		}
		return;
	}
	
	IEnumerator flickerLights(float delayTime)
	{
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);

		this.carLightRight.active = true;

		// Each pulse fades alpha up over 0.25 s and back to 0 over the next 0.25 s. The second
		// pulse starts 0.55 s later, just after the first one ends.
		iTween.FadeTo(carLightRight, iTween.Hash("alpha", 1.5f, "time", 0.25f));
		iTween.FadeTo(carLightRight, iTween.Hash("alpha", 0, "time", 0.25f, "delay", 0.25f));
		
		iTween.FadeTo(carLightLeft, iTween.Hash("alpha", 1.5f, "time", 0.25f));
		iTween.FadeTo(carLightLeft, iTween.Hash("alpha", 0, "time", 0.25f, "delay", 0.25f));

		yield return new WaitForSeconds(0.55f);
		
		iTween.FadeTo(carLightRight, iTween.Hash("alpha", 1.5f, "time", 0.25f));
		iTween.FadeTo(carLightRight, iTween.Hash("alpha", 0, "time", 0.25f, "delay", 0.25f));

		iTween.FadeTo(carLightLeft, iTween.Hash("alpha", 1.5f, "time", 0.25f));
		iTween.FadeTo(carLightLeft, iTween.Hash("alpha", 0, "time", 0.25f, "delay", 0.25f));
	}
	
	IEnumerator interview(float delayTime)
	{
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);
	
		this.StartCoroutine(flickerLights(0));
		
		// Four seconds covers both pulses, which end about 1.05 s in.
		yield return new WaitForSeconds(4);
		
		completeButtonTouch();
	}
	
	public void completeButtonTouch()
	{
		buttonTouched = false;
	}

	IEnumerator castActivityButton(float delayTime, bool active)
	{
		yield return new WaitForSeconds(delayTime);
		// A reveal started on an earlier idle frame has already shown the button.
		if (active && this.activityButton.active) yield break;

		this.activityButton.active = active;
		// Resetting the colour undoes any alpha left by an earlier fade.
		this.activityButton.renderer.material.color = activityButtonColor;
		
		if (active)
		{
		    // The position is reset first because MoveFrom slides the button from x = 30 to where
		    // it stands now. The reset makes every reveal end at the recorded spot.
		    this.activityButton.transform.position = activityButtonPosition;
		    iTween.MoveFrom(activityButton, iTween.Hash("x", 30, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
		    iTween.FadeFrom(activityButton, iTween.Hash("alpha", 0, "time", 0.5f));
		    
		    // The scale is reset before ScaleAdd so that the looping pulse grows by 0.05 on x and
		    // z from the recorded size, not from a size left by an interrupted pulse.
		    this.activityButton.transform.localScale = activityButtonScale;
		    // The tween is named so that the hide branch can stop it by name.
		    iTween.ScaleAdd(activityButton, iTween.Hash("name", "ActivityScale", "x", 0.05f, "z", 0.05f, "looptype", "pingpong", "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
		}
		else
		{
			iTween.StopByName("ActivityScale");
		}
	}
	
	IEnumerator shakeActivityButton(float delayTime)
	{
		// Raising buttonTouched keeps the idle branch from hiding or re-revealing the button
		// during the shake.
		buttonTouched = true;
		
		yield return new WaitForSeconds(delayTime);
		
		// If the button is hidden, there is no shake and no callback.
		if (this.activityButton.active)
		{
			if (activityTouched)
			{
				// After the one-second shake, iTween calls completeActivityTouch on this object.
				iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine,
				                                             "oncomplete", "completeActivityTouch", "oncompletetarget", this.gameObject));
			}
			else
			{
				iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine,
				                                             "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
			}
		}	
	}
	
	public void completeActivityTouch()
	{
		ModalDialogWindow loadDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
		// Rendering the dialog camera at once draws the loading dialog before the bundle and level
		// loading begins.
		loadDialog.dialogCamera.Render();
		
		activityTouched = false;

		// The first of the menu's car slots is chosen as the car to show.
		CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo[0];
		CustomCarManager.showStory = true;

		// A null result means the bundle could not be loaded, so the user is told the assets are
		// not downloaded, and the page takes taps again; the menu objects go only with a level
		// load, and the loading dialog at once, before the alarm is stacked over it.
		if (ResourcesEx.TryLoadAssetBundle("MyCar", delegate
		{
			GameObject menuContainer = GameObject.Find("Menu Container");
			
			if (menuContainer)
			{
				Destroy(menuContainer);
			}
			
			GameObject menuCamera = GameObject.Find("Menu Camera");

			if (menuCamera)
			{
				Destroy(menuCamera);
			}

			Application.LoadLevel("myCar");
		}, null) == null)
		{
			DestroyImmediate(loadDialog.parentContainer.gameObject, false);
			buttonTouched = false;
			Menu3D.AlarmAssetsUndownloaded(null);
		}
	}
}
