/*
 * Activates this object and its children on Awake and plays every listed animation on each enable;
 * in LateUpdate it deactivates the object once the first one stops.
 */
using UnityEngine;

public class TimedAnimations : MonoBehaviour {
	
	public Animation[] animations;

	void Awake(){
		gameObject.SetActiveRecursively(true);
	}

	void OnEnable () {
		for(int i=0; i<animations.Length;i++){
			animations[i].Play();		
		}
	}
	
	void LateUpdate () {
		for(int i=0; i<animations.Length;i++){
			if(animations[i].isPlaying == false) gameObject.active = false;
			break;
		}	
	}
}
