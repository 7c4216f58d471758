/*
 * Runs a camera zoom toward two cars with their sounds, then keeps an activity button on screen
 * while the page is idle. Tapping the button shakes it and then loads the myCar level through an
 * asset bundle. Random revving sounds play throughout, whatever the touch state.
 */
using UnityEngine;
using System.Collections;

public class Scene12_1 : StoryScene {
	
	public GameObject cameraZoomed;
	public GameObject zoomLightning;
	public GameObject zoomFrancesco;
	
	/// <summary>
	/// Each revving pick indexes this array, so it needs at least one entry.
	/// </summary>
	public AudioSource[] carsRevving;
	
	/// <summary>
	/// Seconds since the last rev and the wait before the next; both start at 2, so the first rev
	/// plays on the first frame.
	/// </summary>
	private float accumTimeRevving = 2f;
	private float randomTimeRevving = 2f;
	public float maxRandomTimeRevving;
	public float minRandomTimeRevving;
	private int randomIndexRevving;
	
	public GameObject activityButton;
	private Color activityButtonColor;
	private Vector3 activityButtonPosition;
	private Vector3 activityButtonScale;
	private bool buttonTouched;
	private bool activityTouched;
	
	private float timeUntilShakeActivity = 3;
	private float accumTimeUntilShakeActivity;
	
	public override void Awake () {
		base.Awake();
		unlockIdx = 3;
		// Saved at load so each reveal starts the button from its scene colour, place and size.
		activityButtonColor = activityButton.renderer.material.color; 
		activityButtonScale = activityButton.transform.localScale;
		activityButtonPosition = activityButton.transform.position; 
	}
	
	public override void StartAnimations () {
		base.StartAnimations ();
		StartCoroutine(castZoomFrancesco(1));
		StartCoroutine(activateToucheable(9));
	}
	
	public void Update () {
	
		if (toucheable) {
			if( CustomInput.touchCount > 0 && !Menu3D.isMenuOpened ) {
				if (CustomInput.GetTouch(0).phase == TouchPhase.Ended) {
					RaycastHit hit;
					Ray ray = Camera.mainCamera.ScreenPointToRay(CustomInput.GetTouch(0).position);
					LayerMask layerMask = 1 << LayerMask.NameToLayer("StoryTouchable");
					if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value)) {
						// Retriggering the zoom hides the activity button first; it is blocked
						// while the lightning car's sound plays.
						if(!buttonTouched && hit.collider.gameObject.name == "Car_Zoom_Francesco" && !zoomLightning.audio.isPlaying){
							StartCoroutine(castActivityButton(0f, false));
							StartCoroutine(castZoomFrancesco(0));
						}
						// Compared by object, not name; activityTouched is set here and cleared in
						// completeActivityTouch.
						if(!activityTouched && hit.collider.gameObject == activityButton){
							activityTouched = true;
							StartCoroutine(shakeActivityButton(0));
						}
					}
				}
			}
			else if (!buttonTouched) { 
				treatTheTouchablesToSomeBiscuits();
				// With automatic page turning the button is hidden; otherwise it is shown when
				// inactive, and this runs on every idle frame.
				if(eBookSystem.autoTurnPages){
					StartCoroutine(castActivityButton(0f, false));
				}
				else if(!activityButton.active){
					StartCoroutine(castActivityButton(0f, true));
				}
			}
		}
		
		//cars revving
		if(accumTimeRevving >= randomTimeRevving){
			// The next wait is drawn from the inspector range; for example, with 3 to 6 a rev
			// follows the previous one after 3 to 6 s.
			randomTimeRevving = Random.Range(minRandomTimeRevving, maxRandomTimeRevving);
			randomIndexRevving = Random.Range(0, carsRevving.Length);
			if(!carsRevving[randomIndexRevving].isPlaying && !eBookSystem.record) carsRevving[randomIndexRevving].Play();
			accumTimeRevving = 0;
		}
		accumTimeRevving += Time.deltaTime;
	}
	
	IEnumerator castZoomFrancesco(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		iTween.MoveTo(cameraZoomed, iTween.Hash("path", iTweenPath.GetPath("PathZoom"), "time", 8f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
		// Francesco's sound plays 1.2 s into the 8 s path and the lightning car's 1.7 s later, at
		// 2.9 s.
		yield return new WaitForSeconds(1.2f);
		if(!eBookSystem.record) zoomFrancesco.audio.Play();
		yield return new WaitForSeconds(1.7f);
		if(!eBookSystem.record) zoomLightning.audio.Play();
	}
	
	IEnumerator castActivityButton(float delayTime, bool active) {
		yield return new WaitForSeconds(delayTime);
		// A reveal started on an earlier idle frame has already shown the button.
		if(active && activityButton.active) yield break;
		activityButton.active = active;
		// The colour is reset on both show and hide, undoing any fade left on the material.
		activityButton.renderer.material.color = activityButtonColor; 
		if(active){
			activityButton.transform.position = activityButtonPosition; 
			iTween.MoveFrom(activityButton, iTween.Hash("x", 30, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
			iTween.FadeFrom(activityButton, iTween.Hash("alpha", 0, "time", 0.5f));
			// The scale is reset before the pulse so a loop stopped mid-swing does not add to the
			// next one; the name lets the hide branch stop it.
			activityButton.transform.localScale = activityButtonScale;
			iTween.ScaleAdd(activityButton, iTween.Hash("name", "ActivityScale", "x", 0.05f, "z", 0.05f,
													 "looptype", "pingpong", "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
		}
		else{
			iTween.StopByName("ActivityScale");
		}
	}
	
	IEnumerator shakeActivityButton(float delayTime) {
		buttonTouched = true;
		yield return new WaitForSeconds(delayTime);
		// The oncomplete target picks the next step: completeActivityTouch after a button tap,
		// completeButtonTouch otherwise.
		if(activityButton.active){
			if(activityTouched)
				iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeActivityTouch", "oncompletetarget", this.gameObject));
			else
				iTween.ShakeScale(activityButton, iTween.Hash("x", 0.1f, "z", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "completeButtonTouch", "oncompletetarget", this.gameObject));
		}
	}
	
	
	public void completeButtonTouch() {
		buttonTouched = false;
	}
	
	public void completeActivityTouch() {
		// The dialog camera is rendered at once so the loading dialog is on screen before the work
		// below.
		var myLoadPop = ModalDialogWindow.CreateLoadDialog(LocalizationManager.GetText("DIALOG_LOADING"));
		myLoadPop.dialogCamera.Render();
		
		activityTouched = false;
		// Slot 2 of the menu's car list becomes the selected car, and showStory is set, before the
		// bundle load.
		CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo[2];
		CustomCarManager.showStory = true;
		
		// A null return is treated as the bundle being unavailable: the loading dialog goes at once,
		// before the alarm is stacked over it, the page takes taps again, and the user is told the
		// assets are not downloaded.
		if (ResourcesEx.TryLoadAssetBundle("MyCar", () => {
			GameObject menuContainer = GameObject.Find("Menu Container");
			// The menu objects are removed just before the level load so they do not carry over
			// into the next scene, and stay on a page that does not load it.
			if(menuContainer) Destroy(menuContainer);
			
			GameObject menuCamera = GameObject.Find("Menu Camera");
			if(menuCamera) Destroy(menuCamera);
			
			Application.LoadLevel("myCar");
		}, null) == null)
		{
			DestroyImmediate(myLoadPop.parentContainer.gameObject, false);
			buttonTouched = false;
			Menu3D.AlarmAssetsUndownloaded(null);			
		}
	}
}
