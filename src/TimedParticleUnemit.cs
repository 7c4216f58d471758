/*
 * timeOut seconds after Awake, this stops the particle emitter, first detaching the children if
 * detachChildren is set.
 */
using UnityEngine;

public class TimedParticleUnemit : MonoBehaviour {

	public float timeOut = 1.0f;
	public bool detachChildren;
	
	// Use this for initialization
	void Awake () {
		Invoke("unemitNow",timeOut);
	}
	
	
	void unemitNow () {
		if(detachChildren){
			transform.DetachChildren();
		}
		particleEmitter.emit = false;
	}
}
