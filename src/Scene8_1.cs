/*
 * Runs the fireworks page. Fireworks go off at set points on a timer and wherever the player taps
 * the Fireworks collider. Once tapped and shaken, an activity button opens the car scene behind a
 * loading dialog. The class also holds a static purchase prompt, shown from Start when
 * alarmPurchase was set beforehand; it begins an in-app purchase and moves to Scene9_1 when the
 * purchase succeeds. Update drives the fireworks, highlights and button, and lastFirework holds
 * back the idle branch until the newest firework is gone.
 */
using UnityEngine;
using System.Collections;

public class Scene8_1 : StoryScene {
	
	public GameObject[] fireworksParticles;
	public Transform[] initialFireworks;
	/// <summary>
	/// Start delay in seconds for each entry of initialFireworks, read by the same index, so it
	/// needs at least as many entries.
	/// </summary>
	public float[] delayTimeInitialFrameworks;
	private GameObject lastFirework;
	public GameObject activityButton;
    private Color activityButtonColor;
    private Vector3 activityButtonPosition;
    private Vector3 activityButtonScale;
    private bool activityTouched;
    private float accumTimeUntilShakeActivity;
    private float timeUntilShakeActivity = 3.0f;
	
	/// <summary>
	/// Only one purchase dialog exists at a time: AlarmPurchase does nothing while this is set, and
	/// both dialog buttons clear it.
	/// </summary>
	static ModalDialogWindow alarmDialogue;
	public static bool alarmPurchase = false;
	
	public override void Awake() {
		base.Awake();
		this.unlockIdx = 6;
        // The button's colour, scale and position are stored once as its resting pose, so each
        // reveal can put it back before tweening.
        activityButtonColor = activityButton.renderer.material.color;
        activityButtonScale = activityButton.transform.localScale;
        activityButtonPosition = activityButton.transform.position;
    }
	
	
	private void Start() {
		
		if(alarmPurchase)
			AlarmPurchase();
		
	}
	
	
	public override void StartAnimations() {
		base.StartAnimations();
        float maxDelayTime = 0.0f;
		for(int i=0;i<initialFireworks.Length;i++) {
            StartCoroutine(castFireworks(delayTimeInitialFrameworks[i], initialFireworks[i].position));
            maxDelayTime = Mathf.Max(maxDelayTime, delayTimeInitialFrameworks[i]);
		}
		
		// Touch waits until half a second after the latest initial firework; with delays of 0, 1
		// and 2.5 s it turns on at 3 s.
		StartCoroutine(activateToucheable(0.5f+maxDelayTime));
    }
	
	public void Update() {
		
		if(toucheable) {
			if(CustomInput.touchCount > 0 && !Menu3D.isMenuOpened) {
				if(CustomInput.GetTouch(0).phase==TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(CustomInput.GetTouch(0).position) ;
					LayerMask mask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if(Physics.Raycast(ray, out hit, Mathf.Infinity, mask)) {
						if(hit.collider.gameObject.name=="Fireworks") {
                            StartCoroutine(castFireworks(0.0f, new Vector3(hit.point.x, hit.point.y, -0.5f)));
						}
                        // activityTouched stops a second shake and scene load from starting while
                        // one is already under way; completeActivityTouch clears it.
                        if(!activityTouched && hit.collider.gameObject==activityButton) {
                            activityTouched = true;
                            StartCoroutine(shakeActivityButton(0.0f));
                        }
					}
				}
			} else if(lastFirework == null) {
				// Unity reports a destroyed object as null, so this idle work starts only once the
				// last firework cast has been removed. With auto page turning the button is
				// hidden; otherwise it is revealed, and later frames skip the reveal while the
				// button is active.
				treatTheTouchablesToSomeBiscuits();
                if (eBookSystem.autoTurnPages)
                    StartCoroutine(castActivityButton(0.0f, false));
                else if (!activityButton.active)
                    StartCoroutine(castActivityButton(0.0f, true));
			}
		}
	}
	
	private IEnumerator castFireworks(float delayTime, Vector3 position) {
		yield return new WaitForSeconds(delayTime);
		lastFirework = (GameObject)Instantiate(fireworksParticles[Random.Range(0, fireworksParticles.Length)], position, Quaternion.identity);
		if(eBookSystem.record) {
			lastFirework.audio.playOnAwake = false;
			lastFirework.audio.Stop();
		}
		if(eBookSystem.useRecording)
			lastFirework.audio.volume *= 0.5f;
	}
	
	private IEnumerator castActivityButton(float delayTime, bool active)  {
		yield return new WaitForSeconds(delayTime);
		// A reveal started on an earlier idle frame has already shown the button.
		if(active && activityButton.active) yield break;
		activityButton.active = active;
        activityButton.renderer.material.color = activityButtonColor;
        if(active) {
            // Position and scale are reset before the tweens, so a button shown again starts from
            // its resting pose rather than wherever an earlier slide or pingpong scale left it.
            activityButton.transform.position = activityButtonPosition;
            iTween.MoveFrom(activityButton, iTween.Hash("x", 30, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
            iTween.FadeFrom(activityButton, iTween.Hash("alpha", 0, "time", 0.5f));  
            activityButton.transform.localScale = activityButtonScale;
            iTween.ScaleAdd(activityButton, iTween.Hash("name", "ActivityScale", "x", 0.05f, "z", 0.05f, "looptype", "pingpong", "time", 0.5f, 
                                                        "easetype", iTween.EaseType.easeInOutSine));
        }
        else {
            // Hiding stops the looping scale by the name it was started with.
            iTween.StopByName("ActivityScale");
        }
    }
    
    private IEnumerator shakeActivityButton(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        if (activityButton.active)
        {
            if (activityTouched)
            {
                // activityTouched is already true when a tap starts this coroutine, so the shake
                // ends by calling completeActivityTouch.
                iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine, 
                                          "oncomplete", "completeActivityTouch", "oncompletetarget", gameObject));
            }
            else
            {
                iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine, 
                                          "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
            }
        }
	}
    
    public void completeActivityTouch() {
		ModalDialogWindow loadDialog = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
		// Rendering the dialog camera at once puts the loading dialog on screen before the work
		// below runs.
		loadDialog.dialogCamera.Render();
		activityTouched = false;
		CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo[1];
		// LockBook defaults to 1, so showStory stays false unless that preference was set to some
		// other value.
		if(PlayerPrefs.GetInt("LockBook", 1)==1)
            CustomCarManager.showStory = false;
        else
            CustomCarManager.showStory = true;
		
		// A null result means the bundle is not available, and the user is told the assets are not
		// downloaded; the loading dialog goes at once, before the alarm is stacked over it.
		if (ResourcesEx.TryLoadAssetBundle("MyCar", delegate {
			// The menu objects are destroyed just before the level load so they do not carry over
			// into the car scene, and stay on a page that does not load it.
			GameObject toDestroy = GameObject.Find("Menu Container");
			if(toDestroy) {
				Destroy(toDestroy);
			}
			toDestroy = GameObject.Find("Menu Camera");
			if(toDestroy) {
				Destroy(toDestroy);
			}
			Application.LoadLevel("myCar");
		}, null) == null) {
			DestroyImmediate(loadDialog.parentContainer.gameObject, false);
			Menu3D.AlarmAssetsUndownloaded(null);
		}
    }
	
	
	
	public static void AlarmPurchase() {
		
		if(!alarmDialogue)
		{
			alarmDialogue = ModalDialogWindow.CreateDialog(Menu3D.Instance.menuCamera, LocalizationManager.GetText("PURCHASE_BOOK_ALARM"),
				//cancel
				delegate(GuiButton sender){
					
					Destroy(ModalDialogWindow.modalWindowStack.Peek().gameObject);
					alarmDialogue = null;
					
					// Game time and menu touches are given back only when no more than one modal
					// window remains on the stack.
					if(ModalDialogWindow.modalWindowStack.Count<=1)
					{
						Time.timeScale = 1;
						Menu3D.Instance.buttonTouched = false;
					}
				},
				//continue
				delegate(GuiButton sender){
					
					Destroy(ModalDialogWindow.modalWindowStack.Peek().gameObject);
					alarmDialogue = null;
					
					if(ModalDialogWindow.modalWindowStack.Count<=1)
					{
						Time.timeScale = 1;
						Menu3D.Instance.buttonTouched = false;
						
						ThreeIAP.purchaseProduct(Menu3D.BookPurchaseCode);
						ThreeIAPManager.purchaseSuccessfulEvent += HandlepurchaseSuccessfulEvent;
					}
				});
			
			alarmDialogue.btnCancelText.GetComponent<LocalizableText>().keyText = "CANCEL";
			alarmDialogue.btnContinueText.GetComponent<LocalizableText>().keyText = "BUTTON_OK";
			
			alarmPurchase = false;
			
			//Story changes
			alarmDialogue.xForm.parent = GameObject.Find("SceneContainer").transform;
			Vector3 position = alarmDialogue.xForm.position;
			position.z -= 6.5f;
			alarmDialogue.xForm.position = position;
			
			// The slide-in takes 0.5 s multiplied by the current time scale, and when it ends
			// AlarmDialogueAnimFinished is sent to the scene container.
			iTween.MoveFrom(alarmDialogue.gameObject, iTween.Hash( "x", 500f, "time", 0.5f * Time.timeScale,
				"oncomplete", "AlarmDialogueAnimFinished", "oncompletetarget", GameObject.Find("SceneContainer")));
		}
	}
	
	private static void HandlepurchaseSuccessfulEvent (string obj) {
	JNIProxy.Print("handle purchase success event");
	ThreeIAPManager.purchaseSuccessfulEvent -= HandlepurchaseSuccessfulEvent;
	Application.LoadLevel("Scene9_1");
	Resources.UnloadUnusedAssets();
}
	
	public void AlarmDialogueAnimFinished()
	{
		// Button hit areas are recomputed after the slide so they match where the dialog came to
		// rest.
		alarmDialogue.UpdateButtonsBounds();
	}
	
}
