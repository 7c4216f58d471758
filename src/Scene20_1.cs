/*
 * Moves a camera in and back out 1 s after the page starts, then on each tap of Car_Zoom once 9 s
 * has been passed to activateToucheable. buttonTouched blocks taps and the idle call in Update
 * until the return move completes.
 */
using UnityEngine;
using System.Collections;

public class Scene20_1 : StoryScene
{
    public GameObject cameraZoomed;
    private bool buttonTouched = false;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(castZoom(1f));
        StartCoroutine(activateToucheable(9f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value )){	
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom"){
		                   StartCoroutine(castZoom(0f));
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
	
	IEnumerator castZoom(float delayTime){
		yield return new WaitForSeconds(delayTime);
        buttonTouched = true;
		// The zoom-in takes 2.5 s. The return starts at 3 s and ends at 3.5 s, when
		// completeButtonTouch clears the flag. No sound plays on this page.
		iTween.MoveTo(cameraZoomed,iTween.Hash("x",0,"y",0f,"z",-59f, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.MoveTo(cameraZoomed, iTween.Hash("x", 0, "y", 1.378802f, "z", -75.49476f, "time", .5f, "delay", 3f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
