/*
 * Replays this object's animation after random waits between minRandomTime and maxRandomTime
 * seconds; both timers start at zero, so the first play is on the first frame.
 */
using UnityEngine;

public class TimedPlayAnim : MonoBehaviour {
	
 	public float minRandomTime = 0.0f;
 	public float maxRandomTime = 0.0f;

	private float accumTime = 0.0f;
	private float randomTime = 0.0f;
	
	// Update is called once per frame
	void LateUpdate () {
		if(accumTime>=randomTime){
			randomTime = Random.Range(minRandomTime,maxRandomTime);
			gameObject.animation.Play();
			accumTime = 0;
		}
		accumTime = accumTime + Time.deltaTime; 	
	}
}
