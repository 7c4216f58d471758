/*
 * Plays a zoom sound and a suspension sound for a car one second after the page starts its
 * animations, and again each time the Car_KneelDown collider is tapped. The zoom coroutine sets
 * the buttonTouched lock and clears it through completeButtonTouch three seconds later. Update
 * ignores taps while that lock is set.
 */
using UnityEngine;
using System.Collections;

public class Scene20_2 : StoryScene
{
	public GameObject cameraZoomed;
	public GameObject zoomCar;
	public GameObject suspensionCar;
	
	private bool buttonTouched;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 4;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		StartCoroutine(zoom(1.0f));
		StartCoroutine(activateToucheable(4));
	}
	
	public void Update()
	{
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){
				{
                    if (CustomInput.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(CustomInput.GetTouch(0).position);
                        // Shifting 1 by the layer index gives a mask with only that layer's bit
                        // set, so the ray ignores colliders on every other layer.
                        LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched)
                        {
                            if (hit.collider.gameObject.name == "Car_KneelDown")
                            {
                                StartCoroutine(zoom(0.0f));
                            }
                        }
                    }
				}
			}
			else if(!buttonTouched){
				treatTheTouchablesToSomeBiscuits();
			}
		}
	}
	
	IEnumerator zoom(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record){
			zoomCar.audio.Play();
			// The argument delays this source by that many audio samples, so the suspension sound
			// starts a moment after the zoom sound.
			suspensionCar.audio.Play(12000);
		}
		// The lock lasts three seconds after the sounds start, and any tap in that window is
		// dropped by Update.
		yield return new WaitForSeconds(3.0f);
		completeButtonTouch();
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
