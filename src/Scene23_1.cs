/*
 * Zooms the camera toward Francesco one second after the page starts and toward Lightning at four
 * seconds, each with its own sound. Tapping either car replays its zoom. Both zooms share the
 * buttonTouched lock, which iTween clears through completeButtonTouch once the camera is back at
 * its resting position.
 */
using UnityEngine;
using System.Collections;

public class Scene23_1 : StoryScene
{
	public GameObject cameraZoomed;
	public GameObject zoomLightning;
	public GameObject zoomFrancesco;
	
	private bool buttonTouched;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 5;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		StartCoroutine(castZoomFrancesco(1));
		// The Francesco zoom ends its lock at about 1 + 1.5 + 0.4 = 2.9 s, so the lock is free
		// before this one begins.
		StartCoroutine(castZoomLightning(4));
		
		StartCoroutine(activateToucheable(6));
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
                        LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched)
                        {
                            // The isPlaying checks keep a tap from restarting a car's sound while
                            // it is still playing.
                            if (hit.collider.gameObject.name == "Car_Zoom_Lightning" && !zoomLightning.audio.isPlaying)
                            {
                                StartCoroutine(castZoomLightning(0));
                            }
                            if (hit.collider.gameObject.name == "Car_Zoom_Francesco" && !zoomFrancesco.audio.isPlaying)
                            {
                                StartCoroutine(castZoomFrancesco(0));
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
	
	IEnumerator castZoomLightning(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record){
			zoomLightning.audio.Play();
		}
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",-3.851509f, "y",3f , "z" ,-59f , "time", 1.5f) ) ;
		// This return waits for the 1.5 s move toward the car, takes 0.4 s, and then calls
		// completeButtonTouch by name on this object, so the lock lasts about 1.9 s.
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.378802f , "z" ,-75.49476f , "time", 0.4f, "delay", 1.5f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeButtonTouch", "oncompletetarget" ,  gameObject) ) ;
	}
	
	IEnumerator castZoomFrancesco(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record){
			zoomFrancesco.audio.Play();
		}
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",4.078902f, "y",-0.4405112f , "z" ,-59f , "time", 1.5f) ) ;
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.378802f , "z" ,-75.49476f , "time", 0.4f, "delay", 1.5f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeButtonTouch", "oncompletetarget" ,  gameObject) ) ;
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
