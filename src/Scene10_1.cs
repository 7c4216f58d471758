/*
 * Stages a five-car intro. The cars stay hidden until StartAnimations, then slide and fade in from
 * the left one by one. Each car then flashes a colour with its sound, and the first car ends the
 * intro in green. Taps replay a car's flash through the same coroutines, and buttonTouched keeps a
 * new flash from starting while one runs.
 */
using UnityEngine;
using System.Collections;

public class Scene10_1 : StoryScene {
	
	public GameObject carPosition1;
	public GameObject carPosition2;
	public GameObject carPosition3;
	public GameObject carPosition4;
	public GameObject carPosition5;
	
	private bool buttonTouched;
	/// <summary>
	/// Colour of carPosition1 before any tint; every car is reset to it after its flash.
	/// </summary>
	private Color tempColor;
	
	/// <summary>
	/// Pulls every intro delay earlier; carPosition5 slides at 0.8 - 0.8 = 0 s and fades in at 0.2
	/// s.
	/// </summary>
	private float timeTweenFix = 0.8f;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 2;
		
		// Hidden until StartAnimations so the cars are not seen at their final places before the
		// tweens start.
		carPosition1.renderer.enabled = false;
		carPosition2.renderer.enabled = false;
		carPosition3.renderer.enabled = false;
		carPosition4.renderer.enabled = false;
		carPosition5.renderer.enabled = false;
		tempColor = carPosition1.renderer.material.color;
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		
		carPosition1.renderer.enabled = true;
		carPosition2.renderer.enabled = true;
		carPosition3.renderer.enabled = true;
		carPosition4.renderer.enabled = true;
		carPosition5.renderer.enabled = true;
		
		// MoveFrom puts the car at x = -52 and slides it back in 1 s, with each fade 0.2 s behind
		// its slide; cars enter in the order 5, 4, 3, 2, 1, one second apart.
		iTween.MoveFrom(carPosition1, iTween.Hash("x" , -52, "delay", 4.8f - timeTweenFix, "time", 1.0f));
		iTween.FadeFrom(carPosition1, iTween.Hash("alpha" , 0, "delay", 5.0f - timeTweenFix, "time", 1.0f));
		
		iTween.MoveFrom(carPosition2, iTween.Hash("x" , -52, "delay", 3.8f - timeTweenFix, "time", 1.0f));
		iTween.FadeFrom(carPosition2, iTween.Hash("alpha" , 0, "delay", 4.0f - timeTweenFix, "time", 1.0f));
		
		iTween.MoveFrom(carPosition3, iTween.Hash("x" , -52, "delay", 2.8f - timeTweenFix, "time", 1.0f));
		iTween.FadeFrom(carPosition3, iTween.Hash("alpha" , 0, "delay", 3.0f - timeTweenFix, "time", 1.0f));
		
		iTween.MoveFrom(carPosition4, iTween.Hash("x" , -52, "delay", 1.8f - timeTweenFix, "time", 1.0f));
		iTween.FadeFrom(carPosition4, iTween.Hash("alpha" , 0, "delay", 2.0f - timeTweenFix, "time", 1.0f));
		
		iTween.MoveFrom(carPosition5, iTween.Hash("x" , -52, "delay", 0.8f -timeTweenFix , "time", 1.0f));
		iTween.FadeFrom(carPosition5, iTween.Hash("alpha" , 0, "delay", 1.0f - timeTweenFix, "time", 1.0f));
		
		
		// Flashes start 2 s apart and each holds taps off for 2 s, so carPosition2 ends at 13.5 s,
		// before the green flash at 14 s.
		StartCoroutine(otherPosition(5.5f, carPosition5, Color.magenta, true));
		StartCoroutine(otherPosition(7.5f, carPosition4, Color.blue, true));
		StartCoroutine(otherPosition(9.5f, carPosition3, Color.yellow, true));
		StartCoroutine(otherPosition(11.5f, carPosition2, Color.red, true));
		StartCoroutine(firstPosition(14f));
		
		StartCoroutine(activateToucheable(15.5f));
	}
	
	public void Update () {
	
		
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened ) {
				// Only the end of the first touch counts, and the ray only hits colliders on the
				// StoryTouchable layer, built as a bit mask from the layer index.
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value)) {
						Debug.DrawRay(ray.origin, ray.direction * hit.distance, Color.yellow);
						
						if(!buttonTouched) {
							// Cars are matched by name; while the first car's sound plays no car
							// can be retriggered, and each other car also waits for its own sound.
							if(hit.collider.gameObject.name == "Car_Pos1" && !carPosition1.audio.isPlaying) {
								StartCoroutine(firstPosition(0));
							}
							if(hit.collider.gameObject.name == "Car_Pos2" && !carPosition1.audio.isPlaying && !carPosition2.audio.isPlaying){
								StartCoroutine(otherPosition(0, carPosition2, Color.red, true));
							}
							if(hit.collider.gameObject.name == "Car_Pos3" && !carPosition1.audio.isPlaying &&  !carPosition3.audio.isPlaying){
								StartCoroutine(otherPosition(0, carPosition3, Color.yellow, true));
							}
							if(hit.collider.gameObject.name == "Car_Pos4" && !carPosition1.audio.isPlaying &&  !carPosition4.audio.isPlaying){
								StartCoroutine(otherPosition(0, carPosition4, Color.blue, true));
							}
							if(hit.collider.gameObject.name == "Car_Pos5" && !carPosition1.audio.isPlaying &&  !carPosition5.audio.isPlaying){
								StartCoroutine(otherPosition(0, carPosition5, Color.magenta, true));
							}
						}
					}
				}
			}
			else if (!buttonTouched) { 
				// Runs on frames with no touch or with the menu open, while no flash runs.
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	public void completeButtonTouch(GameObject fadeObject) {
		buttonTouched = false;
		fadeObject.renderer.material.color = tempColor;
	}
	
	/// <summary>
	/// Tints in 0.5 s, tweens back from 0.7 s to 1.2 s, then at 2 s reopens taps; with
	/// completeTouch false only the colour is reset and buttonTouched stays set.
	/// </summary>
	IEnumerator otherPosition(float delayTime, GameObject carPosition, Color tintColor, bool completeTouch) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if (!eBookSystem.record) carPosition.audio.Play();
		iTween.ColorTo(carPosition, iTween.Hash("color", tintColor, "time", 0.5f));
		iTween.ColorTo(carPosition, iTween.Hash("color", tempColor, "time", 0.5f, "delay", 0.7f));
		yield return new WaitForSeconds(2f);
		if(completeTouch)
			completeButtonTouch(carPosition);
		else
			carPosition.renderer.material.color = tempColor;
	}
	
	/// <summary>
	/// The green flash for carPosition1, holding taps off for 3 s instead of 2.
	/// </summary>
	IEnumerator firstPosition(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record) carPosition1.audio.Play();
		iTween.ColorTo(carPosition1, iTween.Hash("color", Color.green, "time", 0.5f));
		iTween.ColorTo(carPosition1, iTween.Hash("color", tempColor, "time", 0.5f, "delay", 0.7f));
		yield return new WaitForSeconds(3f);
		completeButtonTouch(carPosition1);
	}
}
