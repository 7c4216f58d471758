/*
 * Plays two blowout effects, each a sound and a particle instance spawned at a marker, at 1 s and
 * 9 s after the page starts. A tap on Blowout_1 or Blowout_2 replays that effect. The spawned
 * instances are kept in fields and stand for an effect still running, so taps and the idle branch
 * of Update wait until they are null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Scene6_1 : StoryScene
{
	public GameObject blowoutPrefab;
	public GameObject engine;

	public GameObject blowout1;
	GameObject blowout1Particles;
	
	public GameObject blowout2;
	GameObject blowout2Particles;
	
    public override void Awake()
	{
		base.Awake();
		
		unlockIdx = 1;
	}

	public override void StartAnimations()
	{
		base.StartAnimations();
		
		this.StartCoroutine(castAccident1(1));
		this.StartCoroutine(castAccident2(9));
		this.StartCoroutine(activateToucheable(11));
	}
	
	public void Update ()
	{
		if (toucheable)
		{
			if (CustomInput.touchCount <= 0 || Menu3D.isMenuOpened)
			{
				// Unity's == null also holds for a destroyed object, so this check passes once
				// both spawned instances are gone.
				if (blowout1Particles == null && blowout2Particles == null)
				{
					treatTheTouchablesToSomeBiscuits();
				}
			}
			else if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
			{
				Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);

				LayerMask touchInputMask = 1 << LayerMask.NameToLayer("StoryTouchable");
				
				RaycastHit hitInfo;
		        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, touchInputMask.value))
				{
					// Each marker can be replayed only while its own previous instance is null.
					if (hitInfo.collider.gameObject.name == "Blowout_1" && blowout1Particles == null)
					{
						this.StartCoroutine(castAccident1(0));
					}

					if (hitInfo.collider.gameObject.name == "Blowout_2" && blowout2Particles == null)
					{
						this.StartCoroutine(castAccident2(0));
					}
				}
			}
		}
		return;
	}
	
	IEnumerator castAccident1(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if (!eBookSystem.record)
		{
		    blowout1.audio.Play();
		}

		blowout1Particles = (GameObject) Instantiate(blowoutPrefab, blowout1.transform.position, Quaternion.identity);

		// Two seconds after the first blowout, blowout2's sound plays as well.
		yield return new WaitForSeconds(2);

		if (!eBookSystem.record)
        {
		    blowout2.audio.Play();
        }
	}
	
	IEnumerator castAccident2(float delayTime)
	{	
		yield return new WaitForSeconds(delayTime);

		if (!eBookSystem.record)
        {
		    engine.audio.Play();
		    // The engine and blowout sounds start together.
		    blowout2.audio.Play();
        }
		
		blowout2Particles = (GameObject) Instantiate(blowoutPrefab, blowout2.transform.position, Quaternion.identity);
	}
}
