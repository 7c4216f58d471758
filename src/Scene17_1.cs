/*
 * Plays a car-zoom sound 1 s after the page starts and passes 8 s to activateToucheable. After
 * that, a tap on Car_Zoom replays the sound. While a replay runs, buttonTouched blocks new taps
 * and the idle call in Update.
 */
using UnityEngine;
using System.Collections;

public class Scene17_1 : StoryScene
{
    public GameObject cameraZoomed;
    public GameObject zoomCars;
    private bool buttonTouched = false;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4;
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
						// A tap is ignored while the sound still plays or while an earlier replay
						// is still waiting out its 10 s timer.
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom" && !zoomCars.audio.isPlaying){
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
        //PARA FINALIZAR A CENA ASSIM QUE O SOM TERMINAR
        yield return new WaitForSeconds(10f);

        // The flag is cleared on a fixed 10 s timer and not when the clip ends, so taps stay
        // blocked for the full 10 s.
        completeButtonTouch();

	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
