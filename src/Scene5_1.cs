/*
 * Runs a race-start page. Red lights come on one by one, cars drive to marker positions, the
 * camera moves in, and then the start lights switch on with a peel-out sound. zoomOut and
 * ReactivateButton swap between the red-light and start-light states. The buttonTouched and zoomed
 * flags are shared by the coroutines and by Update, which replays the start on a tap on Zoom_Cars
 * while the page is neither zoomed nor busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene5_1 : StoryScene
{
	public GameObject[] redLights;
	public GameObject startLights;
	public GameObject[] carLights;
	
	public GameObject cameraZoomed;
	public AudioSource peelOut;
	
	private bool zoomed = false;
	/// <summary>
	/// Worked: zoomOut runs at 5.5 s, and activateToucheable is started with an 16 s delay.
	/// </summary>
	private static float introTime = 5f;
	
	public GameObject[] cars;
	public GameObject[] dummyCars;
	
	private bool buttonTouched = false;
	private bool firstStart = true;

    public override void Awake()
	{
		base.Awake();
		
		unlockIdx = 1;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();

		this.StartCoroutine(turnOnRedLights(1, 0.35f));
		this.StartCoroutine(moveCars());

		this.StartCoroutine(zoomOut(introTime + 0.5f));
		this.StartCoroutine(activateToucheable(11 + introTime));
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
				}
			}
			else if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);

				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value) && !buttonTouched && hitInfo.collider.gameObject.name == "Zoom_Cars")
				{
					if (!zoomed)
					{
						this.StartCoroutine(zoomOut(0));
					}
				}
			}
		}
		return;
	}

	IEnumerator turnOnRedLights(float delayBeforeStart, float delayForEachLight)
	{
		yield return new WaitForSeconds(delayBeforeStart);
		
		for (int i = 0; i < redLights.Length; i++)
		{
			redLights[i].active = true;
			
			// Only the first run waits between lights; later runs switch every light on in the
			// same frame. Worked: with a 1 s start and 0.35 s per light, light i comes on at 1 +
			// 0.35·i s.
			if (firstStart)
			{
				yield return new WaitForSeconds(delayForEachLight);
			}
		}
		
		firstStart = false;
	}

	IEnumerator moveCars()
	{
		for (int i = 0; i < cars.Length; i++)
		{
			// Each car moves and scales to its matching dummy over 1 s, so dummyCars needs at
			// least as many entries as cars.
			iTween.MoveTo(cars[i], dummyCars[i].transform.position, 1);
			iTween.ScaleTo(cars[i], dummyCars[i].transform.localScale, 1);

			// The car's "CarLights" child comes on 1.25 s after its move starts, once the car has
			// arrived.
			this.StartCoroutine(TurnCarLightsOn(cars[i]));
	
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return new WaitForSeconds(1);
		
		// One second after the last car starts, the camera moves to z −75.49476 over 2.5 s.
		iTween.MoveTo(cameraZoomed, iTween.Hash("z", -75.49476f, "time", 2.5f));
		this.StartCoroutine(zoomIn(0));
	}

	IEnumerator TurnCarLightsOn (GameObject car)
	{
		yield return new WaitForSeconds(1.25f);
		
		car.transform.Find("CarLights").gameObject.SetActiveRecursively(true);
	}

	IEnumerator zoomIn(float delayTime)
	{
		buttonTouched = true;
		zoomed = true;

		this.peelOut.audio.Stop();

		// A delay of 0 takes the else branch, which waits one frame and leaves buttonTouched
		// raised.
		if (delayTime > 0)
		{
			yield return this.StartCoroutine(turnOnRedLights(0, delayTime / redLights.Length));

			buttonTouched = false;
		}
		else
		{
			yield return new WaitForSeconds(delayTime);
		}
	}
	
	IEnumerator zoomOut(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		
		for (int i = 0; i < redLights.Length; i++)
		{
			redLights[i].active = false;
		}

		this.startLights.SetActiveRecursively(true);
		
		for (int i = 0; i < carLights.Length; i++)
		{
			carLights[i].SetActiveRecursively(false);
		}

		buttonTouched = true;
		zoomed = false;
		
		yield return new WaitForSeconds(1);
		
		if (!eBookSystem.record)
        {
		    this.peelOut.audio.Play();
        }

		// The wait is 2.5 s shorter than the clip, and ReactivateButton adds 1 s, so the reset
		// comes 1.5 s before the clip would end. This timing holds in record mode too, when the
		// sound does not play. A clip under 2.5 s gives a non-positive wait, which ends on the
		// next frame.
		yield return new WaitForSeconds(this.peelOut.audio.clip.length - 2.5f);
	
		completeButtonTouch();
	}
	
	public void completeButtonTouch()
	{
		StartCoroutine(ReactivateButton(1));
	}

	IEnumerator ReactivateButton(float delay)
	{
		yield return new WaitForSeconds(delay);

		// Undoes zoomOut: the start lights go off, the red lights and car lights come back on, and
		// taps are allowed again.
		this.startLights.SetActiveRecursively(false);
		
		for (int i = 0; i < redLights.Length; i++)
		{
			redLights[i].active = true;
		}

		for (int i = 0; i < carLights.Length; i++)
		{
			carLights[i].SetActiveRecursively(true);
		}

		buttonTouched = false;
	}
}
