/*
 * Zooms the camera toward the cars with their sound one second after the page starts, and again
 * when the Zoom_Cars collider is tapped. Taps are ignored while the buttonTouched lock is set.
 */
using UnityEngine;
using System.Collections;

public class Scene22_1 : StoryScene
{	
	public GameObject cameraZoomed;
	public GameObject zoomCars;
	
	private bool buttonTouched;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 5;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		StartCoroutine(zoom(1));
		StartCoroutine(activateToucheable(5));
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
                        // The !buttonTouched test drops any tap made while a zoom is still
                        // running.
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched)
                        {
                            if (hit.collider.gameObject.name == "Zoom_Cars")
                            {
                                StartCoroutine(zoom(0));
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
			zoomCars.audio.Play();
		}
		// The zoom-in takes 6.5 s and the return below waits 7 s, so the camera holds briefly
		// before easing back over 0.5 s.
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.5f , "z" ,-59f , "time", 6.5f, "easetype", iTween.EaseType.easeInOutSine) ) ;
		// iTween calls completeButtonTouch by name on this object when the return ends, so the
		// lock lasts about 7.5 s from the zoom's start.
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.378802f , "z" ,-75.49476f , "time", 0.5f, "delay", 7f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeButtonTouch", "oncompletetarget" ,  gameObject) ) ;
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
