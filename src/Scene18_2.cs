/*
 * A story page that moves cameraZoomed along the path named PathZoom for seven seconds: once, a
 * second after StartAnimations, and again for each touch that ends on the object named Car_Zoom on
 * the StoryTouchable layer while toucheable is set, no menu is open and no zoom is running.
 * buttonTouched is set when a zoom's delay ends and cleared by completeButtonTouch, which the
 * move's oncomplete calls.
 */
using UnityEngine;
using System.Collections;

public class Scene18_2 : StoryScene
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
        StartCoroutine(activateToucheable(7f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value)){	
						// A touch that ends while a zoom is running starts no second one.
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
        iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoom"), "time", 7f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
