/*
 * Toggles a camera between a zoomed-in and a zoomed-out pose over a group of cars on a story page.
 * StartAnimations plays one zoom in and one zoom out on its own, then Update lets a tap on the
 * Zoom_Cars collider flip between the two poses. buttonTouched is raised when a move starts and
 * lowered by the iTween completion callback, so taps and touch highlights wait until each 2-second
 * move has finished.
 */
using UnityEngine;
using System.Collections;

public class Scene7_1 : StoryScene {
	
	public GameObject cameraZoomed;
	private bool zoomed;
    public GameObject zoomCars;
	private bool buttonTouched;
	
	public override void Awake() {
		base.Awake();
		this.unlockIdx = 1;
	}
	
	public override void StartAnimations() {
		base.StartAnimations();
		// Zoom in runs from 1 s to 3 s and zoom out from 4 s to 6 s, so taps open just as the
		// camera settles.
		StartCoroutine(zoomIn(1.0f));
        StartCoroutine(zoomOut(4.0f));
        StartCoroutine(activateToucheable(6.0f));
    
	}
	
	public void Update() {
		if(toucheable) {
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if(CustomInput.GetTouch(0).phase==TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(CustomInput.GetTouch(0).position) ;
					LayerMask mask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, mask) && !buttonTouched) {
						if(hit.collider.gameObject.name=="Zoom_Cars") {
                            if (!zoomed)
                            {
                                // A new zoom in is skipped while the car sound from the previous
                                // zoom in is still playing.
                                if (!zoomCars.audio.isPlaying) 
                                    StartCoroutine(zoomIn(0.0f));
                            }
                            else
                                StartCoroutine(zoomOut(0.0f));
						}
					}
				}
			} else if(!buttonTouched) {
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	private IEnumerator zoomIn(float delayTime) {
		yield return new WaitForSeconds(delayTime);
        buttonTouched = true;
		zoomed = true;
		if(!eBookSystem.record)
			zoomCars.audio.Play();
		iTween.MoveTo(cameraZoomed, iTween.Hash("x", 2.88002f, "y", -0.3701835f, "z", -59.7456f, "time", 2.0f,
												  "oncomplete","completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	private IEnumerator zoomOut(float delayTime) {
		yield return new WaitForSeconds(delayTime);
        buttonTouched = true;
        zoomed = false;
		iTween.MoveTo(cameraZoomed, iTween.Hash("x", 0f, "y", 1.378802f, "z", -75.49476f, "time", 2.0f,
												  "oncomplete","completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
}
