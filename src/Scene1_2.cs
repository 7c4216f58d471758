/*
 * Flashes a highlights overlay with two commentator sounds 1 s after the page starts, then on each
 * tap of Background_Higlights once 2.5 s has been passed to activateToucheable.
 * background_highlights sets buttonTouched and schedules the fades. The last fade calls
 * completeButtonTouch, which clears the flag, hides the overlay and may show the swipe hint. A tap
 * hides the hint, so the hint comes back only if the checks in completeButtonTouch pass.
 */
using UnityEngine;
using System.Collections;

public class Scene1_2 : StoryScene
{
    public GameObject highlights;
    public GameObject CommentatorA;
    public GameObject CommentatorB;
    public GameObject CommentatorC;

    private bool buttonTouched = false;
    private  Color tempColor;
    public override void Awake()
    {
        base.Awake();
        unlockIdx = 0;
        
        tempColor = highlights.renderer.material.color;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(background_highlights(1f));
        StartCoroutine(activateToucheable(2.5f));
    }


	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value )){	
						if(!buttonTouched && hit.collider.gameObject.name == "Background_Higlights"){
		                   StartCoroutine(background_highlights(0f));

                           //AUTOTURN
                           if (handSwipe)
                           {
                               handSwipe.SetActiveRecursively(false);
                           }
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
	
	IEnumerator background_highlights(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
        //SOMENTE GRAVA
        if (!eBookSystem.record)
        {
		    // Commentator A is started through the Play overload that takes a delay argument, here
		    // 20000, while B starts at once.
		    CommentatorA.audio.Play(20000);
		    CommentatorB.audio.Play();
        }
		// No yield separates these lines, so every activation toggle and color reset runs in this
		// same frame. The tween delays alone create the flashes: the overlay is visible at 0, 0.3
		// and 0.9 s and hidden at 0.1, 0.4 and 1.0 s.
		highlights.active = true;
		iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.03f));
	   	iTween.FadeTo(highlights,iTween.Hash("alpha", 0,"time",0.03f,"delay",0.1f));
	   	highlights.active = false;
	   	highlights.renderer.material.color = tempColor;
	   	highlights.active = true;
	   	iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.03f, "delay", 0.3f));
	   	iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.03f, "delay", 0.4f));
	   	highlights.active = false;
	   	highlights.renderer.material.color = tempColor;
	   	highlights.active = true;
	   	iTween.FadeFrom(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 0.9f));
	   	// Only this last fade calls back, and it passes the overlay as the object to reset.
	   	iTween.FadeTo(highlights, iTween.Hash("alpha", 0, "time", 0.1f, "delay", 1f, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject, "oncompleteparams", highlights));
	}

	public void completeButtonTouch(GameObject fadeObject){
		buttonTouched = false;
		fadeObject.renderer.material.color = tempColor;
		// Deactivated after the color reset, so the next background_highlights reactivates the
		// overlay with its cached color.
		fadeObject.active = false;

		//AUTOTURN
        if (handSwipe && toucheable)
        {
            // Together with the check above, this lets the hint return only while the page takes
            // taps, for a reader not marked young, without automatic turning, and once narration
            // has finished or when read-to-me is off.
            if (!eBookSystem.youngReader)
            {
                if (!eBookSystem.autoTurnPages)
                {
                    if (locutionFinished || !eBookSystem.readToMe)
                    {
                        handSwipe.SetActiveRecursively(true);
                    }
                }
			}
		}
	}
}
