/*
 * Drives a page with a camera zoom toward two cars and an activity button that leads to the myCar
 * level. castZoom runs one second after the page starts and again when either car is tapped. It
 * sets the buttonTouched lock, and iTween clears it through completeButtonTouch once the camera
 * has moved back. On idle frames Update shows the activity button or, with automatic page turning,
 * hides it. Tapping the button shakes it, and completeActivityTouch then picks a car and tries to
 * load the asset bundle.
 */
using UnityEngine;
using System.Collections;

public class Scene20_4 : StoryScene
{
	public GameObject cameraZoomed;
	public GameObject zoomLightning;
	public GameObject zoomMate;
	
	private bool buttonTouched;
	
	
	public GameObject activityButton;
	private Color activityButtonColor;
	private Vector3 activityButtonPosition;
	private Vector3 activityButtonScale;
	private bool activityTouched;
	private float timeUntilShakeActivity = 3.0f;
	private float accumTimeUntilShakeActivity;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 5;
		// The button's starting color, scale and position are cached so that each reveal in
		// castActivityButton can reset them before animating again.
		activityButtonColor = activityButton.renderer.material.color;
		activityButtonScale = activityButton.transform.localScale;
		activityButtonPosition = activityButton.transform.position;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		StartCoroutine(castZoom(1));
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
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value))
                        {
                            if (!buttonTouched)
                            {
                                if (hit.collider.gameObject.name == "Car_Zoom_Lightning" && !zoomLightning.audio.isPlaying)
                                {
                                    // Either car tap hides the activity button and replays the
                                    // same zoom. The isPlaying checks keep a tap from restarting a
                                    // sound that is still playing.
                                    StartCoroutine(castActivityButton(0, false));
                                    StartCoroutine(castZoom(0));
                                }
                                if (hit.collider.gameObject.name == "Car_Zoom_Mate" && !zoomMate.audio.isPlaying)
                                {
                                    StartCoroutine(castActivityButton(0, false));
                                    StartCoroutine(castZoom(0));
                                }
                            }
                            // This check is not gated by buttonTouched, so the button can still be
                            // tapped while a zoom is running.
                            if (!activityTouched)
                            {
                                if (hit.collider.gameObject == activityButton)
                                {
                                    activityTouched = true;
                                    StartCoroutine(shakeActivityButton(0));
                                }
                            }
                        }
                    }
				}
			}
			else if(!buttonTouched){
				treatTheTouchablesToSomeBiscuits();
				
				// This branch runs on every idle frame. With automatic page turning the button is
				// hidden; otherwise a reveal is started only while the button is inactive.
				if(eBookSystem.autoTurnPages){	
					StartCoroutine(castActivityButton(0, false));
				}else{
					if(!activityButton.active){
						StartCoroutine(castActivityButton(0, true));
					}
				}
			}
		}
	}
	
	IEnumerator castZoom(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record){
			zoomLightning.audio.Play();
		}
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.5f , "z" ,-59f , "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine) ) ;
		// The three second delay starts this return after the 2.5 s zoom-in has ended. When it
		// finishes, iTween calls completeButtonTouch by name on this object, so the lock lasts
		// about 3.5 s and renaming that method would leave the page locked.
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0, "y",1.378802f , "z" ,-75.49476f , "time", 0.5f, "delay", 3f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeButtonTouch", "oncompletetarget" ,  gameObject) ) ;
		yield return new WaitForSeconds(1.0f);
		if(!eBookSystem.record){
			zoomMate.audio.Play();
		}
	}
	
	IEnumerator castActivityButton(float delayTime, bool active){
		yield return new WaitForSeconds(delayTime);
		// A reveal started on an earlier idle frame has already shown the button.
		if(active && activityButton.active) yield break;
		activityButton.active = active;
		activityButton.renderer.material.color = activityButtonColor;
		if(active){
			activityButton.transform.position = activityButtonPosition;
			// MoveFrom places the button at x = 30 and bounces it back to the position restored
			// just above.
			iTween.MoveFrom( activityButton, iTween.Hash("x",30, "time", .5f, "easetype", iTween.EaseType.easeOutBounce) ) ;
			iTween.FadeFrom( activityButton, iTween.Hash("alpha",0, "time", .5f) ) ;
			activityButton.transform.localScale = activityButtonScale;
			// The named ping-pong scale loop keeps pulsing until a hide call stops it by the name
			// ActivityScale.
			iTween.ScaleAdd(activityButton, iTween.Hash("name", "ActivityScale", "x",0.05f, "z", 0.05f, "looptype", "pingpong", "time",0.5f, "easetype", iTween.EaseType.easeInOutSine)) ;				
		}else{
			iTween.StopByName("ActivityScale");
		}
	}
	
	IEnumerator shakeActivityButton(float delayTime){
		// The lock is set before the wait, so car taps are ignored from the moment the button is
		// tapped.
		buttonTouched = true;
		yield return new WaitForSeconds(delayTime);
		if(activityButton.active){
			if(activityTouched){
				// When the shake ends, iTween calls completeActivityTouch on this object; the
				// other branch only releases the lock.
				iTween.ShakeScale(activityButton, iTween.Hash("x",0.1f, "z",0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeActivityTouch", "oncompletetarget" ,  gameObject));
			}else{
				iTween.ShakeScale(activityButton, iTween.Hash("x",0.1f, "z",0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete" , "completeButtonTouch", "oncompletetarget" ,  gameObject));
			}
		}
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
	
	public void completeActivityTouch(){
		ModalDialogWindow loadDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
		// Render draws the dialog camera at once rather than at the frame's normal rendering.
		loadDialog.dialogCamera.Render();
		activityTouched = false;
		// Slot 4 of the menu's car slots is chosen. On this path buttonTouched stays set, so the
		// page takes no further taps.
		CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo[4];
		CustomCarManager.showStory = true;

        UnityEngine.Object bundle = ResourcesEx.TryLoadAssetBundle("MyCar",
				()=>{
						// Destroy the old Dontdestroyable menu objects, only when the level loads
						GameObject menuContainer = GameObject.Find("Menu Container");
						if (menuContainer)
						{
							Destroy(menuContainer);
						}
						GameObject menuCamera = GameObject.Find("Menu Camera");
						if (menuCamera)
						{
							Destroy(menuCamera);
						}
						Application.LoadLevel("myCar");
					});
		
		// The loading dialog goes at once, before the alarm is stacked over it, and the page
		// takes taps again.
		if(bundle == null){
			DestroyImmediate(loadDialog.parentContainer.gameObject, false);
			buttonTouched = false;
			Menu3D.AlarmAssetsUndownloaded(null);
		}
	}
}
