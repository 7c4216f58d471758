/*
 * Runs a story page with a camera-flash effect and an activity button that leads to a separate car
 * level. StartAnimations plays the flash sequence after 1 s and passes 6.5 s to
 * activateToucheable. After that, Update raycasts each ended touch against the StoryTouchable
 * layer and either replays the flash or shakes the button. The private buttonTouched flag is
 * shared by every routine here: a flash or shake sets it, and the iTween completion callbacks
 * clear it. While the flag is clear and no touch is read, the idle branch reveals or hides the
 * activity button. A shake on a touched button ends in completeActivityTouch, which loads the car
 * level through an asset bundle.
 */
using UnityEngine;
using System.Collections;

public class Scene16_1 : StoryScene
{
    public GameObject photoflashes;
    public GameObject storySheet;
    private bool buttonTouched = false;
    public GameObject activityButton;
    private Color activityButtonColor;
    private Vector3 activityButtonPosition;
    private Vector3 activityButtonScale;
    private bool activityTouched = false;
	
	private float timeUntilShakeActivity = 3.0f;
	private float accumTimeUntilShakeActivity;
	
    private  Color tempColor;
    public override void Awake()
    {
        base.Awake();
        unlockIdx = 4; 
        // Cached so each flash returns the sheet to the color it had in Awake, and so
        // completeButtonTouch can restore that color afterwards.
        tempColor = storySheet.renderer.material.color;
        
        // Color, scale and position are captured once, before any tween moves them, so
        // castActivityButton can reset the button to them before each reveal.
        activityButtonColor = activityButton.renderer.material.color;
        activityButtonScale = activityButton.transform.localScale;
        activityButtonPosition = activityButton.transform.position;
    }

    public override void StartAnimations()
    {
        base.StartAnimations();
        StartCoroutine(interview(1f));
        StartCoroutine(activateToucheable(6.5f));
    }

	public void Update(){
		if(toucheable){
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened){  
				if(CustomInput.GetTouch(0).phase == TouchPhase.Ended){
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask touchable = 1 << LayerMask.NameToLayer("StoryTouchable");
										
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, touchable.value )){	
						// A flash tap is ignored while its sound still plays or another
						// interaction runs. When it is accepted, it hides the activity button and
						// replays the flash at once.
						if(!buttonTouched && hit.collider.gameObject.name == "Photoflashes" && !photoflashes.audio.isPlaying){
		                            StartCoroutine(castActivityButton(0f, false));
		                            StartCoroutine(interview(0f));	
						}
						// Activity Button
						if(!activityTouched && hit.collider.gameObject == activityButton){
							// Raising the flag before the shake makes shakeActivityButton hand its
							// completion to completeActivityTouch, and it ignores further taps on
							// the button until then.
							activityTouched = true;
							StartCoroutine(shakeActivityButton(0f));
						}
					}
				}
			}else{
				// Runs on every frame with no touch, or while the menu is open, as long as no
				// interaction is running. With automatic page turning the button is kept hidden;
				// otherwise a reveal starts whenever the button is inactive.
				if(!buttonTouched){	
					treatTheTouchablesToSomeBiscuits();
	                if(eBookSystem.autoTurnPages)
	                {
	                   StartCoroutine(castActivityButton(0f, false));
	                }
	                else
	                {
	                    if(!activityButton.active)
	                    {
	                        StartCoroutine(castActivityButton(0f, true));
	                    }
	                }
				}
			}
		}
    }
	
	IEnumerator interview(float delayTime){
		yield return new WaitForSeconds(delayTime);
		// Somente Grava
        if (!eBookSystem.record)
        {
		    photoflashes.audio.Play();
        }
		// Set only after the delay, so the idle branch in Update keeps running during the wait.
		// From here until completeButtonTouch, that branch neither reveals nor hides the button.
		buttonTouched = true;
		// These eight tweens are all scheduled in one frame and make four flashes: white at 0,
		// 0.9, 1.2 and 1.9 s, and back to the cached color at 0.1, 1.0, 1.3 and 2.0 s. Only the
		// last one calls completeButtonTouch, about 2.1 s after this line.
		iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",.1f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f,"delay",.9f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",1f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.03f,"delay",1.2f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .03f,"delay",1.3f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", Color.white,"time",.1f,"delay",1.9f));
	   	iTween.ColorTo(storySheet, iTween.Hash("color", tempColor, "time", .1f,"delay",2f,"oncomplete", "completeButtonTouch", "oncompletetarget", gameObject, "oncompleteparams", storySheet));
	}

    IEnumerator castActivityButton(float delayTime, bool active)
    {
        yield return new WaitForSeconds(delayTime);
        // A reveal started on an earlier idle frame has already shown the button.
        if (active && activityButton.active) yield break;

        // Restoring the cached color undoes any fade left on the material, so a reveal fades in
        // from alpha 0 up to the full original color.
        activityButton.active = active;
        activityButton.renderer.material.color = activityButtonColor;
        if (active)
        {
            // Position and scale are reset first, so a reveal that interrupts an earlier bounce or
            // pulse starts from the cached values and not from wherever that tween stopped.
            activityButton.transform.position = activityButtonPosition;
            iTween.MoveFrom(activityButton,iTween.Hash("x",30, "time", 0.5f,"easetype",iTween.EaseType.easeOutBounce));
            iTween.FadeFrom(activityButton, iTween.Hash("alpha", 0, "time", 0.5f));

			activityButton.transform.localScale = activityButtonScale;
			// The pulse is named so the hide branch can stop it by name. With pingpong it grows by
			// 0.05 on x and z and shrinks back, each half taking 0.5 s, with no end.
			iTween.ScaleAdd(activityButton, iTween.Hash("name","ActivityScale","x", 0.05f, "z", 0.05f,"looptype","pingpong", "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
        }
        else
        {
            iTween.StopByName("ActivityScale");
        }
    }

    IEnumerator shakeActivityButton(float delayTime)
    {
        // Raised before the delay, so the idle branch in Update cannot reveal or hide the button
        // while the shake is pending.
        buttonTouched = true;
        yield return new WaitForSeconds(delayTime);
        if(activityButton.active)
        {
            if (activityTouched)
            {
                iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeActivityTouch", "oncompletetarget", gameObject));
            }
            else
            {
                iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
            }
        }
    }

    public void completeButtonTouch(GameObject fadeObject){
		buttonTouched = false;
		fadeObject.renderer.material.color = tempColor;
	}

    public void completeActivityTouch()
    {
        // Rendering the dialog camera at once puts the loading message on screen before the bundle
        // load starts in this same frame.
        ModalDialogWindow loadDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
        loadDialog.dialogCamera.Render();
        activityTouched = false;
        // Both values are static, so the level loaded by the callback below can read them.
        CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo[3];
        CustomCarManager.showStory = true;        

        // A null result means the MyCar bundle is unavailable; the user is alerted instead of
        // loading the level, and the page takes taps again. The loading dialog goes at once,
        // before the alarm is stacked over it.
        if (ResourcesEx.TryLoadAssetBundle("MyCar", delegate()
        {
            // The menu objects are destroyed just before the level switch, so a page that does not
            // load it keeps them; each is skipped if not found.
            GameObject toDestroy = GameObject.Find("Menu Container");
            if (toDestroy)
            {
                Destroy(toDestroy);
            }
            
            toDestroy = GameObject.Find("Menu Camera");
            if (toDestroy)
            {
                Destroy(toDestroy);
            }

            Application.LoadLevel("myCar");
        }, null) == null)
        {
            DestroyImmediate(loadDialog.parentContainer.gameObject, false);
            buttonTouched = false;
            Menu3D.AlarmAssetsUndownloaded(null);
        }
    }
}
