/*
 * Times an intro in which Francesco follows FrancescoPath while shrinking to nothing, the street
 * mask is hidden, and McQueen drops into place. The background is then zoomed with a sound, and
 * tapping Zoom_Cars replays the zoom once the previous one has ended.
 */
using UnityEngine;
using System.Collections;

public class Scene13_1 : StoryScene {
	
	public GameObject cameraZoomed;
	public GameObject zoomCars;
	public GameObject francesco;
	public GameObject mcqueen;
	public GameObject bgSheet;
	public GameObject streetMask;
	private bool buttonTouched;
	private bool firstRun = true;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 3;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		iTween.MoveTo(francesco, iTween.Hash("path", iTweenPath.GetPath("FrancescoPath"), "time", 6f, 
											 "easetype", iTween.EaseType.easeOutSine, "moveToPath", false, "delay", 3.5f));
		// Both tweens start at 3.5 s; the shrink ends at 8.9 s, before the 6 s path ends at 9.5 s.
		iTween.ScaleTo(francesco, iTween.Hash("x", 0, "y", 0, "z", 0f, "time", 5.4f, "easetype", iTween.EaseType.easeOutSine,  "isLocal", true, "delay", 3.5f));
		
		iTween.MoveTo(mcqueen, iTween.Hash("y" , -7.580817f, "z" , -11.77814f, "time", 0.4f, "delay", 7, "easetype", iTween.EaseType.easeOutSine,  "isLocal", true));
		
		StartCoroutine(hideStreetMask(6.25f));
		// The mask goes at 6.25 s, McQueen moves at 7 s for 0.4 s, and the zoom starts at 7.2 s.
		StartCoroutine(zoom(7.2f));
	}
	
	public System.Collections.IEnumerator hideStreetMask(float delay){
		yield return new WaitForSeconds(delay);
		streetMask.active = false;
	}
	
	public void Update () {
	
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched) {
						if(hit.collider.gameObject.name == "Zoom_Cars") {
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
		// The tweens go to fixed values, so a repeated zoom leaves the sheet where the first one
		// put it and only the sound replays.
		iTween.MoveTo(bgSheet, iTween.Hash("y" , -2.567726f, "z" , -9.875196f, "time", 5f, "easetype", iTween.EaseType.easeInOutSine));
		iTween.ScaleTo(bgSheet, iTween.Hash("x" , 5.299497f, "z" , 2.458362f, "time", 5f, "easetype", iTween.EaseType.easeInOutSine));
		// Waits the clip length plus 0.1 s even in record mode, where nothing plays, so timing
		// stays the same; the clip must be set.
		yield return new WaitForSeconds(zoomCars.audio.clip.length + 0.1f);
		completeButtonTouch();
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
		activateVasilicaTouch();
	}
}
