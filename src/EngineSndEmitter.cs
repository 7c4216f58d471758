/*
 * Limits how many cars play engine audio at once, using static counters that every emitter shares.
 * Each emitter finds the car controller on its root in Awake. After the first frame it stops and
 * then tries to start that car's audio, and from then on it polls visibility every 0.3 s. A start
 * takes a slot only while numActiveEngineSounds is below maxNumEngineSounds. Stops and destruction
 * give slots back, and a stop with notifyOthers offers the freed slot to the other registered
 * cars. Visibility also switches the car's shadow caster on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class EngineSndEmitter : MonoBehaviour {

	/// <summary>
	/// This is shared by every emitter: with the default of 2, a third visible car stays silent
	/// until a slot frees.
	/// </summary>
	public static int maxNumEngineSounds = 2;
	public static int numActiveEngineSounds = 0;
	public static List<GenericCarController> registeredCars;
	public bool engineEnabled = false;
    [System.NonSerialized]
    public GenericCarController parentCar;
	[System.NonSerialized]
	public QuadShadowCaster shadowCaster;
	Renderer thisRenderer;
	bool lastVisibleState = false;

	void Awake() {
		thisRenderer = renderer;

        if (registeredCars == null)
        {
            registeredCars = new List<GenericCarController>(10);
        }
        parentCar = transform.root.GetComponent<GenericCarController>();
	}

	IEnumerator Start() {
		shadowCaster = parentCar.GetComponent<QuadShadowCaster>();

		// This runs once the first frame has ended. Both calls skip fading, so the volume goes
		// straight to 1 or the audio stops at once.
		yield return new WaitForEndOfFrame();
		StopEngineSound(false, false);
		TryStartEngineSound(false);
		StartCoroutine("UpdateEngineState");
	}

	public static void UpdateEnginesState() {
		for (int i = 0; i < registeredCars.Count; i++) {
			if (registeredCars[i].thisRenderer.isVisible) {
				registeredCars[i].engineSndEmitter.TryStartEngineSound();
			}
			else {
				registeredCars[i].engineSndEmitter.StopEngineSound(false);	
			}
		}
	}

	public bool TryStartEngineSound(bool startWithFade = true) {
		// A source that is already playing, or a renderer that is not seen, returns false without
		// touching the count, so repeated calls on a playing car take no extra slot.
		if (parentCar.audioSrc.isPlaying || !thisRenderer.isVisible) {
			return false;
		}

		if (numActiveEngineSounds < maxNumEngineSounds) {
			engineEnabled = true;
			parentCar.audioSrc.enabled = true;
			parentCar.audioSrc.Play();
			if (!startWithFade) {
				parentCar.audioSrc.volume = 1;
			}
			else {
				// With a fade the source starts at volume 0, but it is playing and already holds
				// its slot.
				parentCar.audioSrc.volume = 0;
			}
			numActiveEngineSounds++;
			return true;
		}

		return false;
	}

	public void StopEngineSound(bool notifyOthers, bool stopWithFade = true) {
        // A silent source has nothing to free, so a slot comes back here only when this is called
        // while audio plays.
        if (parentCar.audioSrc.isPlaying == false) {
			return;
		}
		bool heldSlot = engineEnabled;
		engineEnabled = false;

		// With a fade the audio keeps playing and stays enabled; only engineEnabled changes here.
		if (!stopWithFade) {
			parentCar.audioSrc.Stop();
			parentCar.audioSrc.enabled = false;
		}

        // Frees the slot that this sound held, once, even when a fade-out keeps the audio
        // playing; the count is kept at zero or above.
        if (heldSlot) {
            numActiveEngineSounds--;
        }

		if (numActiveEngineSounds < 0) {
			numActiveEngineSounds = 0;
		}

		if (numActiveEngineSounds < maxNumEngineSounds && notifyOthers) {
            if (registeredCars != null)
            {
                for (int i = 0; i < registeredCars.Count; i++)
                {
                    // Each registered car is offered a faded start in list order. Cars that are
                    // already playing or not seen decline, and the loop stops once the limit is
                    // reached again.
                    if (registeredCars[i].engineSndEmitter.TryStartEngineSound(true) && numActiveEngineSounds >= maxNumEngineSounds)
                    {
                        break;
                    }
                }
            }
		}
	}

	IEnumerator UpdateEngineState() {
		WaitForSeconds waitTime = new WaitForSeconds(0.3f);

		while (true) {
			yield return waitTime;

			if (thisRenderer.isVisible) {
				TryStartEngineSound(false);
			}
			else if (!thisRenderer.isVisible) {
				StopEngineSound(false, false);
			}
		}
	}

	void OnBecameVisible() {
		if (shadowCaster != null) {
			shadowCaster.enabled = true;
		}
	}

	void OnBecameInvisible() {
		if (shadowCaster != null) {
			shadowCaster.enabled = false;
			shadowCaster.SetVisibleState(false);
		}
	}

    /// <summary>
    /// Frees this car's slot and takes it off the shared list; the last emitter destroyed resets
    /// the shared count and list.
    /// </summary>
    void OnDestroy() {
        // Only an emitter that still held a slot gives it back.
        if (engineEnabled) {
            numActiveEngineSounds--;
        }
        if (registeredCars != null)
        {
            registeredCars.Remove(parentCar);
            if (registeredCars.Count == 0) {
                numActiveEngineSounds = 0;
                registeredCars.TrimExcess();
                registeredCars = null;
            }
        }
	}

}
