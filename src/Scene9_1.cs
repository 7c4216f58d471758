/*
 * Moves a zoom camera along the PathZoom path over 12 s while a flag slides out and back. This
 * runs once at 1 s and again on each tap of Car_Zoom. buttonTouched holds off taps and touch
 * highlights until the path move's completion callback clears it.
 */
using UnityEngine;
using System.Collections;

public class Scene9_1 : StoryScene{
	
	public GameObject cameraZoomed;
	private bool buttonTouched;
    public GameObject zoomCars;	
	public GameObject flag;
	
	public override void Awake() {
		base.Awake();
		this.unlockIdx = 2;
	}
	
	public override void StartAnimations() {
		base.StartAnimations();
		StartCoroutine(zoom(1.0f));
		// Touch turns on at 8 s, while the first path move, started at 1 s, is still running until
		// 13 s; buttonTouched keeps taps idle until then.
		StartCoroutine(activateToucheable(8.0f));
	}
	
	public void Update() {
		if(toucheable) {
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if(CustomInput.GetTouch(0).phase==TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(CustomInput.GetTouch(0).position) ;
					LayerMask mask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, mask) && !buttonTouched) {
						if(hit.collider.gameObject.name=="Car_Zoom") {
							StartCoroutine(zoom(0.0f));
						}
					}
				}
			} else if(!buttonTouched) {
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	private IEnumerator zoom(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record)
			zoomCars.audio.Play();
        iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoom"),"time", 12.0f,
											  "easetype", iTween.EaseType.easeOutSine,
											  "oncomplete","completeButtonTouch", "oncompletetarget", gameObject));

		iTween.MoveTo(flag, iTween.Hash("z", -7.991179f,"time", 3.5f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
		// The return move waits 7 s, so it runs from 7 s to 11 s, after the outward 3.5 s move and
		// inside the 12 s camera move.
		iTween.MoveTo(flag, iTween.Hash("z", -1.267869f,"time", 4.0f, "delay", 7.0f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
}
