/*
 * Plays a braking-car page: two cars slide and stretch into place, and the camera sweeps in over
 * two stages. A braking sound and a second clip play at 1 s and again on each tap of the Braking
 * collider. Touch highlights run only while the braking sound is silent, and taps that land while
 * it plays are ignored.
 */
using UnityEngine;
using System.Collections;

public class Scene7_2 : StoryScene{
	
	
	public GameObject braking;
	public GameObject francescoZoom;
	public GameObject mcqueen;
	public GameObject francesco;
	public GameObject mainCamera;
	
	public override void Awake() {
		base.Awake();
		this.unlockIdx = 1;
	}
	
	public override void StartAnimations() {
		base.StartAnimations();
		StartCoroutine(brakingCar(1.0f));
		StartCoroutine(activateToucheable(5.0f));
		StartCoroutine(moveCamera());
		iTween.MoveTo(mcqueen, iTween.Hash("x", 14.68128f,"y", -4.770966f, "z", -4.307205f, "time", 3.0f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
		iTween.ScaleTo(mcqueen, iTween.Hash("x", 3.447348f, "y",1.500086f, "z", 1.500086f,"time", 3.0f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
		// Francesco moves only in x and y, and with its 1 s delay it finishes at 2.5 s, before
		// McQueen's 3 s tween ends.
		iTween.MoveTo(francesco, iTween.Hash("x", 55.0f, "y", -8.0f,"time", 1.5f, "delay", 1.0f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
		iTween.ScaleTo(francesco, iTween.Hash("x", 2.853462f, "y",1.283228f, "z", 1.283228f, "time", 1.5f, "delay", 1.0f,
												  "easetype", iTween.EaseType.easeInOutSine, "isLocal", true));
	}
	
	public void Update() {
		if(toucheable) {
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if(CustomInput.GetTouch(0).phase==TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(CustomInput.GetTouch(0).position) ;
					LayerMask mask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
						if(hit.collider.gameObject.name=="Braking" && !braking.audio.isPlaying) {
							StartCoroutine(brakingCar(0.0f));
						} 
					}
				}
			} else if (!braking.audio.isPlaying) {
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	private IEnumerator moveCamera() {
		Vector3 endPosition = new Vector3(0f, 1.378802f, -75.49476f);
		Vector3 startPosition = new Vector3(-7.837044f, 5.016649f, -36.30213f);
		Vector3 middlePosition = new Vector3(1.868305f, 2.130779f, -36.30213f);
		iTween.MoveTo(mainCamera, iTween.Hash("position", middlePosition, "time", 1.5f, "easetype", iTween.EaseType.easeOutSine,
										"delay", 1.5f));
		// The first move is timed to end at 3 s (1.5 s delay plus 1.5 s travel), so stopping it at
		// 2.75 s cuts it short and hands over to the final move without a pause.
		yield return new WaitForSeconds(2.75f);
		iTween.Stop(mainCamera);
		iTween.MoveTo(mainCamera, iTween.Hash("position", endPosition, "time", 2f, "easetype", iTween.EaseType.easeOutSine));
		yield return null;
	}
	
	private IEnumerator brakingCar(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		if(!eBookSystem.record)
			braking.audio.Play();
		// Stopping first makes the second clip restart from its beginning if it is still playing
		// from an earlier tap.
		francescoZoom.audio.Stop();
		if(!eBookSystem.record)
			francescoZoom.audio.Play();
	}
}
