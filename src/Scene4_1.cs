/*
 * Runs a story page in which three cars glide into place, a car's eyes blink at random, and a
 * gas-filling sequence plays sounds and flashes a highlight overlay. StartAnimations launches the
 * timed coroutines once, and Update then lets a tap on the Gas_Filling object replay the sequence.
 * The flags buttonTouched and fillingGasTank are shared by Update, flickerLights and the iTween
 * completion callbacks. flickerLights raises buttonTouched, and completeButtonTouch, which iTween
 * calls when the last fade ends, clears both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene4_1 : StoryScene
{
	public GameObject highlights;

	public GameObject gasFilling;
	public GameObject gasBell;
	public GameObject accelerate;

	public GameObject movingCar;
	public GameObject maxCar;
	public GameObject francescoCar;
	public GameObject carEyes;

	private bool buttonTouched = false;
	private Color tempColor;

	private bool fillingGasTank = false;
	
	private float timeBetweenSpawns = 5;
	private float nextSpawnTime = 2;
	
	public override void Awake()
	{
		base.Awake();

		unlockIdx = 0;
		
		// The overlay's starting colour is kept so that each fade, which changes the material's
		// alpha, can be undone by writing this colour back.
		this.tempColor = highlights.renderer.material.color;
	}

    public void Start()
    {
        // The eyes stay hidden until BlinkCarEyes first shows them.
        this.carEyes.active = false;
    }
	
	public override void StartAnimations()
	{
		base.StartAnimations();
	
		// The three cars start 1 s and then 0.5 s apart, each on an 8-second linear local tween
		// that moves it and scales its x and z.
		this.StartCoroutine(StartMovingCars());
		// The coroutine is started by name, which is the form that StopCoroutine with a string can
		// stop.
		this.StartCoroutine("BlinkCarEyes");
	
		// The flag is set before the coroutine starts so that its later checks pass on this first
		// run. Worked: the gas sound starts at 3.5 s, the first flashes at about 5 s, and the bell
		// and engine at 8.2 s.
		this.fillingGasTank = true;
		this.StartCoroutine(flickerLights(3.5f));
		this.StartCoroutine(activateToucheable(7));
		
		return;	
	}
	
	public IEnumerator StartMovingCars()
	{
		iTween.MoveTo(this.movingCar, iTween.Hash("x", 33.01406f, "y", -6.88903f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
		iTween.ScaleTo(this.movingCar, iTween.Hash("x", 1.375687f, "z", 0.9260766f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
		
		yield return new WaitForSeconds(1);
		
		iTween.MoveTo(this.maxCar, iTween.Hash("x", 33.12536f, "y", -2.349171f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
		iTween.ScaleTo(this.maxCar, iTween.Hash("x", 0.9008821f, "z", 0.7784344f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
		
		yield return new WaitForSeconds(0.5f);
		
		iTween.MoveTo(this.francescoCar, iTween.Hash("x", 33.32348f, "y", -0.7786443f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
		iTween.ScaleTo(this.francescoCar, iTween.Hash("x", 0.7643169f, "z", 0.486392f, "time", 8, "easetype", iTween.EaseType.linear, "isLocal", true));
	}
	
	public IEnumerator BlinkCarEyes()
	{
		// One wait object is reused for every blink, since it holds only the 0.25 s length.
		WaitForSeconds blinkDelay = new WaitForSeconds(0.25f);
		
		while (true)
		{
			// Random.Range with floats includes both ends, so the eyes stay shut for 2.5 to 5 s
			// between blinks.
			yield return new WaitForSeconds(Random.Range(2.5f, 5));
			
			this.carEyes.active = true;
			
			yield return blinkDelay;
			
			this.carEyes.active = false;
		}
	}
	
	public void Update ()
	{ 
		if (toucheable)
		{
			// With no touch, or with the menu open, treatTheTouchablesToSomeBiscuits is called
			// only while no gas sequence is running.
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

				// The raycast hits only colliders on the StoryTouchable layer.
				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value) && !buttonTouched)
				{
					// Taps are ignored while the engine sound from the previous run is still
					// playing.
					if (hitInfo.collider.gameObject.name == "Gas_Filling" && !accelerate.audio.isPlaying)
					{
						if (!fillingGasTank)
						{
							fillingGasTank = true;
							
							this.StartCoroutine(flickerLights(0));
						}
						else
						{
							fillingGasTank = false;
							
							gasFilling.audio.Stop();
						}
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
		
		// In record mode the sound is skipped, but the flashes still run.
		if (!eBookSystem.record)
        {
		    gasFilling.audio.Play();
        }

		yield return new WaitForSeconds(1.5f);

		// If filling was cancelled during the waits, no flashes are shown.
		if (fillingGasTank == true)
		{
			highlights.active = true;
	
			// Each pair fades the overlay in from alpha 0 and back out again. The four fades start
			// 0.3, 0.5, 0.7 and 0.9 s from here, and each lasts 0.1 s.
			iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.3f));
			iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.5f));
			
			// These three steps run in the same frame, before any delayed fade begins, so the
			// second pair starts from the stored colour.
			highlights.active = false;
			highlights.renderer.material.color = tempColor;
			
			highlights.active = true;
			
			iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.7f));
			// When the last fade of this pair ends, the overlay is handed to
			// partialCompleteFillGas, which hides it.
			iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.9f, 
				"oncomplete", "partialCompleteFillGas", "oncompletetarget", this.gameObject, "oncompleteparams", highlights));
		}

		// This 3.2 s plus the 1.5 s before it puts the bell 4.7 s after the gas sound.
		yield return new WaitForSeconds(3.2f);

		if (fillingGasTank == true)
		{
			if (!eBookSystem.record)
            {
			    gasBell.audio.Play();
			    accelerate.audio.Play();
            }

			highlights.active = true;
			
			iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.3f));
			iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.5f));

			highlights.active = false;
			highlights.renderer.material.color = tempColor;

			highlights.active = true;

			iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.7f));
			// Only this final fade ends the run: completeButtonTouch clears both flags so that a
			// tap can start the sequence again.
			iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.9f, 
				"oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject, "oncompleteparams", highlights));
		}
	}

	/// <summary>
	/// Restores the stored colour, which the last fade left at alpha 0, and then hides the overlay.
	/// </summary>
	public void partialCompleteFillGas(GameObject fadeObject)
	{
		fadeObject.renderer.material.color = tempColor;
		
		fadeObject.active = false;
	}
	
	public void completeButtonTouch(GameObject fadeObject)
	{
		buttonTouched = false;
		fillingGasTank = false;
		
		fadeObject.renderer.material.color = tempColor;
		
		fadeObject.active = false;
	}
}
