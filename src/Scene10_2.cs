/*
 * Zooms a camera along the PathZoom path with a sound, once 1 s into the page and again on each
 * tap of Car_Zoom when no zoom is running.
 */
using UnityEngine;
using System.Collections;

public class Scene10_2 : StoryScene {
	
	public GameObject cameraZoomed;
	public GameObject zoomCars;
	private bool buttonTouched;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 2;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		StartCoroutine(zoom(1f));
		// 8 s is the 1 s delay plus the 7 s zoom.
		StartCoroutine(activateToucheable(8));
	}
	
	public void Update () {
	
		
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched) {
						if(hit.collider.gameObject.name == "Car_Zoom") {
							StartCoroutine(zoom(0));
						}
					}
				}
			}
			else if (!buttonTouched) { 
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	IEnumerator zoom(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record) zoomCars.audio.Play();
		// iTween calls completeButtonTouch on this object by name when the path ends, so renaming
		// that method would leave taps blocked after the first zoom.
		iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoom"), "time", 7f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
}
