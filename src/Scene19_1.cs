/*
 * Plays two car-zoom sounds in turn, Mater at 1 s and Lightning at 5 s, and passes 9 s to
 * activateToucheable so both have finished before taps are read. After that, tapping
 * Car_Zoom_Mater or Car_Zoom_Lightning replays that car's sound. The two routines share
 * buttonTouched, so only one replay runs at a time and the idle call in Update waits for it.
 */
using UnityEngine;
using System.Collections;

public class Scene19_1 : StoryScene
{
    public GameObject cameraZoomed;
	public GameObject zoomLightning; 
	public GameObject zoomMater;
    private bool buttonTouched = false;

    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(castZoomMater(1f));
        StartCoroutine(castZoomLightning(5f));
        StartCoroutine(activateToucheable(9f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value )){
						
						// A raycast hit carries a single name, so at most one of these two checks
						// passes for each tap.
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom_Lightning" && !zoomLightning.audio.isPlaying){
							StartCoroutine(castZoomLightning(0f));
						}
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom_Mater" && !zoomMater.audio.isPlaying){	                    
                            StartCoroutine(castZoomMater(0f));
						}
					}
				}	
			}else{
				if(!buttonTouched){
					treatTheTouchablesToSomeBiscuits();
				}
			}
		}
    }
	
	IEnumerator castZoomLightning(float delayTime){
		yield return new WaitForSeconds(delayTime);
		// Each sound holds the flag for 3 s. At startup Mater holds it from 1 to 4 s and Lightning
		// from 5 to 8 s.
		buttonTouched = true;
        //SOMENTE GRAVA
        if (!eBookSystem.record)
        {
		    zoomLightning.audio.Play();
        }
        //PARA FINALIZAR A CENA ASSIM QUE O SOM TERMINAR
        yield return new WaitForSeconds(3f);
        completeButtonTouch();
	}
	
	IEnumerator castZoomMater(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
        //SOMENTE GRAVA
        if (!eBookSystem.record)
        {
		    zoomMater.audio.Play();
        }
        //PARA FINALIZAR A CENA ASSIM QUE O SOM TERMINAR
        yield return new WaitForSeconds(3f);
        completeButtonTouch();
	}

	public void completeButtonTouch(){
		buttonTouched = false;
	}	
}
