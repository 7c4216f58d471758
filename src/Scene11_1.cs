/*
 * Plays two camera zooms with narration in turn, along PathZoomLightning at 1 s and then
 * PathZoomFrancesco at 7 s, and lets taps on either car replay its zoom. Each zoom sets
 * buttonTouched until iTween calls completeButtonTouch at the end of its 6 s path.
 */
using UnityEngine;
using System.Collections;

public class Scene11_1 : StoryScene {
	
	public GameObject cameraZoomed;
	public GameObject zoomLightning;
	public GameObject zoomFrancesco;
	private bool buttonTouched;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 2;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		StartCoroutine(castZoomLightning(1));
		StartCoroutine(castZoomFrancesco(7));
		// 13 s is 7 + 6, when the second zoom ends.
		StartCoroutine(activateToucheable(13));
	}
	
	public void Update () {
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened ) {
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched) {
						// Taps are ignored while narration plays, so one clip cannot be cut off by
						// another.
						if(hit.collider.gameObject.name == "Car_Zoom_Lightning" && !locution.isPlaying) {
							StartCoroutine(castZoomLightning(0));
						}
						if(hit.collider.gameObject.name == "Car_Zoom_Francesco"  && !locution.isPlaying) {
							StartCoroutine(castZoomFrancesco(0));
						}
					}
				}
			}
			else if (!buttonTouched) { 
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	IEnumerator castZoomLightning(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		// The clip is only swapped and played when no narration is running, and never in record
		// mode; the camera moves either way.
		if(!locution.isPlaying && !eBookSystem.record){
			locution.clip = LocalizationManager.GetLocution("Scene11_1 Lightning");
			locution.Play();
		}
		iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoomLightning"), "time", 6f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	IEnumerator castZoomFrancesco(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!locution.isPlaying && !eBookSystem.record){
			locution.clip = LocalizationManager.GetLocution("Scene11_1 Francesco");
			locution.Play();
		}
		iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoomFrancesco"), "time", 6f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
}
