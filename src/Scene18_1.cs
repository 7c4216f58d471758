/*
 * Plays a camera-flash sequence on a story sheet 1 s after the page starts, then again on each tap
 * of Photoflashes once 6 s has been passed to activateToucheable. interview sets buttonTouched and
 * schedules the flash tweens. The last tween calls completeButtonTouch, which clears the flag and
 * restores the sheet's cached color. While the flag is set, Update skips taps and the idle call.
 */
using UnityEngine;
using System.Collections;

public class Scene18_1 : StoryScene
{
    public GameObject photoflashes;
    public GameObject storySheet;
    private bool buttonTouched = false;
    private  Color tempColor;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4; 
        // Cached before any tween runs, so every flash returns the sheet to the color it had in
        // Awake.
        tempColor = storySheet.renderer.material.color;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(interview(1f));
        StartCoroutine(activateToucheable(6f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value )){	
						if(!buttonTouched && hit.collider.gameObject.name == "Photoflashes" && !photoflashes.audio.isPlaying){
		                   StartCoroutine(interview(0f));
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
	
	IEnumerator interview(float delayTime){
		yield return new WaitForSeconds(delayTime);
		// Somente Grava
        if (!eBookSystem.record)
        {
		    photoflashes.audio.Play();
        }
		// Set after the optional delay, so taps are still accepted during the initial 1 s wait.
		buttonTouched = true;
		// All eight tweens are scheduled in this frame. Their delays give white flashes at 0, 0.9,
		// 1.2 and 1.9 s, the first three lasting 0.1 s and the last about 0.2 s, and
		// completeButtonTouch fires at about 2.1 s.
		iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",.1f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f,"delay",.9f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",1f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f,"delay",1.2f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",1.3f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.1f,"delay",1.9f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .1f,"delay",2f,"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject, "oncompleteparams", storySheet));
	}
	
	public void completeButtonTouch(GameObject fadeObject){
		buttonTouched = false;
		fadeObject.renderer.material.color = tempColor;
	}
}
