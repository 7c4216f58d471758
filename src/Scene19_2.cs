/*
 * Zooms a camera in and out while a car sound plays, 1 s after the page starts and then on each
 * tap of Zoom_Cars once 8.5 s has been passed to activateToucheable. buttonTouched holds from the
 * start of the zoom until the second camera tween completes.
 */
using UnityEngine;
using System.Collections;

public class Scene19_2 : StoryScene
{
    public GameObject cameraZoomed;
    public GameObject zoomCars;
    private bool buttonTouched = false;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 3;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(zoom(1f));
        StartCoroutine(activateToucheable(8.5f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value)){	
						// Only buttonTouched gates this tap; unlike the other zoom pages, the
						// sound's play state is not checked.
						if(!buttonTouched && hit.collider.gameObject.name == "Zoom_Cars"){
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
        // The two moves do not overlap. The first ends at 4 s, and the second starts at 4.1 s and
        // ends at 7.6 s, when completeButtonTouch clears the flag.
        iTween.MoveTo(cameraZoomed, iTween.Hash("z",-50f, "time", 4f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.MoveTo(cameraZoomed, iTween.Hash("z", -75.49476f, "time", 3.5f, "delay", 4.1f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
