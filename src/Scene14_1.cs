/*
 * Plays a crash sound with a new smoke effect at 1 s and again on each tap of Car_Collision,
 * blocking further taps for 11 s after each.
 */
using UnityEngine;
using System.Collections;

public class Scene14_1 : StoryScene {
	
	public GameObject carCollision;
	public GameObject smokeParticles;
	private bool buttonTouched;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 3;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		StartCoroutine(collision(1));
		// 12 s is the 1 s delay plus the 11 s hold.
		StartCoroutine(activateToucheable(12));
	}
	
	public void Update () {
	
		
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened ) {
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched) {
						if(hit.collider.gameObject.name == "Car_Collision" && !carCollision.audio.isPlaying) {
							StartCoroutine(collision(0));
						}
					}
				}
			}
			else if (!buttonTouched) { 
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
	
	IEnumerator collision(float delayTime) {
		// Set before the wait so taps are blocked during the delay too.
		buttonTouched = true;
		yield return new WaitForSeconds(delayTime);
		if(!eBookSystem.record) carCollision.audio.Play();
		// Each run instantiates a new copy of smokeParticles; nothing here removes the earlier
		// ones.
		Instantiate(smokeParticles);
		yield return new WaitForSeconds(11);
		completeButtonTouch();
	}
}
