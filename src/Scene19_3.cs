/*
 * Plays a car sound together with a rocket that fades in and out, 1 s after the page starts and
 * then on each tap of Car_Zoom once 8 s has been passed to activateToucheable. Awake caches the
 * rocket's color so that completeButtonTouch can hide the rocket and restore its color after the
 * fade-out has left it transparent.
 */
using UnityEngine;
using System.Collections;

public class Scene19_3 : StoryScene
{
    public GameObject cameraZoomed;
    public GameObject zoomCars;
    public GameObject rocket;
    private Color tempColor;
    private bool buttonTouched = false;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4;
        tempColor = rocket.renderer.material.color;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(zoom(1f));
        StartCoroutine(activateToucheable(8f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value)){	
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom"){
		                   StartCoroutine(zoom(0f));
						}
					}
				}	
			}else{
				if(!buttonTouched){
					treatTheTouchablesToSomeBiscuits();
				}
			}
		}
    }

	IEnumerator zoom(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
        //SOMENTE GRAVA
        if (!eBookSystem.record)
        {
		    zoomCars.audio.Play();
        }
		rocket.active = true;
        //SOMENTE GRAVA
        if (!eBookSystem.record)
        {
		    rocket.audio.Play();
        }
		// The fade-in runs from 0.5 to 3.0 s and the fade-out from 3.5 to 6.0 s, so both have
		// finished before the 7 s wait below ends.
		iTween.FadeFrom(rocket, iTween.Hash("alpha", 0, "time", 2.5f, "delay", 0.5f));
		iTween.FadeTo(rocket, iTween.Hash("alpha", 0, "time", 2.5f, "delay", 3.5f));
        //AJUSTE PARA QUE A CENA FAÇA AS TRES INTERAÇÕES DO FOGUETINHO
        yield return new WaitForSeconds(7f);
        completeButtonTouch();
	}
	public void completeButtonTouch(){
		buttonTouched = false;
		rocket.active = false;
		// The fade-out leaves alpha at 0. Restoring the cached color lets the next FadeFrom fade
		// the rocket back up to full opacity.
		rocket.renderer.material.color = tempColor;
	}	
}
