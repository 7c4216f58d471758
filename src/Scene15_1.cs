/*
 * Runs a pass-by sound at 1 s, zooms the camera in on a car at 2.5 s and back out with a victory
 * sound at 6.5 s, then lets taps replay the pass-by or toggle the zoom. zoomed records which end
 * the camera is heading to, so a Car_Zoom tap picks the opposite move.
 */
using UnityEngine;
using System.Collections;

public class Scene15_1 : StoryScene {
	
	public GameObject cameraZoomed;
	public GameObject zoomCar;
	public AudioSource victory;
	private bool zoomed;
	public GameObject passedCar;
	private bool buttonTouched;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 3;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		StartCoroutine(passed(1));
		StartCoroutine(zoomIn(2.5f));
		// The zoom-in lasts 4 s and ends at 6.5 s when the zoom-out starts; the zoom-out's 2 s
		// ends at 8.5 s.
		StartCoroutine(zoomOut(6.5f));
		StartCoroutine(activateToucheable(8.5f));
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
							if(!zoomed){
								if(!zoomCar.audio.isPlaying) {
									StartCoroutine(zoomIn(0));
								}
							}
							else{
								StartCoroutine(zoomOut(0));
							}
						}
						// The pass-by is only started while no zoom runs, but it does not set
						// buttonTouched, so a zoom tap can follow during its sound.
						if(hit.collider.gameObject.name == "Car_Passed" && !passedCar.audio.isPlaying) {
							StartCoroutine(passed(0));
						}
					}
				}
			}
			else if (!buttonTouched) { 
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	IEnumerator passed(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		if(!eBookSystem.record) passedCar.audio.Play();
	}
	
	IEnumerator zoomIn(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		zoomed = true;
		// The victory sound is stopped so it does not play over the zoom-in sound.
		victory.audio.Stop();
		if(!eBookSystem.record) zoomCar.audio.Play();
		iTween.MoveTo(cameraZoomed, iTween.Hash("x", 2.88002f, "y", -0.3701835f, "z", -59.74561f, 
												"time", 4f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	IEnumerator zoomOut(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		zoomed = false;
		if(!eBookSystem.record) victory.audio.Play();
		iTween.MoveTo(cameraZoomed, iTween.Hash("x", 0f, "y", 1.378802f, "z", -75.49476f, 
												"time", 2f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
}
