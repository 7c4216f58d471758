/*
 * Runs a desert page. The camera, background and billboard glide into place, then the lights
 * flicker in random bursts for as long as the object lives. Each dust reaction spawns a particle
 * effect and sends two tumbleweeds across. dustParticles runs one second after the page starts and
 * again on each tap on the Zoom_Cars collider, holding the buttonTouched lock for eight seconds.
 * completeButtonTouch releases the lock and deactivates the tumbleweeds so the next reaction can
 * start them again.
 */
using UnityEngine;
using System.Collections;

public class Scene21_1 : StoryScene
{
	public GameObject lights;
	public GameObject billboard;
	public GameObject sceneBg;
	public GameObject cameraZoomed;
	public GameObject zoomCars;
	
	public GameObject desertParticles;
	public GameObject tumbleWeedSmall;
	public GameObject tumbleWeedBig;
	
	private bool buttonTouched;
	
	
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 5;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		StartCoroutine(introZoomOut());
		
		StartCoroutine(dustParticles(1));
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
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && !buttonTouched)
                        {
                            if (hit.collider.gameObject.name == "Zoom_Cars")
                            {
                                StartCoroutine(dustParticles(0));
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
	
	IEnumerator introZoomOut()
	{
		// The camera tween's oncomplete calls onCompleteIntroZoom by name on this object, so the
		// lights start only when the 4.5 s move ends.
		iTween.MoveTo( cameraZoomed, iTween.Hash("x",0f, "y",1.378802f , "z" ,-75.49476f , "time", 4.5f, "easetype", iTween.EaseType.easeInOutSine ,"oncomplete" , "onCompleteIntroZoom", "oncompletetarget" ,  gameObject) ) ;
		iTween.MoveTo( sceneBg, iTween.Hash("x",21.34769f , "y",-1.851391f , "z",0f, "time", 4f, "easetype", iTween.EaseType.easeInOutSine , "isLocal" , true ) ) ;
		iTween.MoveTo( billboard, iTween.Hash("x",20.75208f , "y",-1.710314f , "z",-0.9999991f, "time", 2f, "easetype", iTween.EaseType.easeInOutSine , "isLocal" , true ) ) ;

		// The coroutine only starts the tweens and ends at once; iTween runs them afterwards.
		yield break;
	}
	
	void onCompleteIntroZoom(){
		lights.active = true;
		StartCoroutine(loopLightsFlicker());
	}
	
	IEnumerator lightsFlicker(){
		WaitForEndOfFrame endOfFrameWait = new WaitForEndOfFrame();
		// The integer Random.Range excludes its upper bound, so a burst has 4, 5 or 6 steps.
		int flickerCount = Random.Range(4,7);
		Renderer lightsRenderer = lights.renderer;
		Color lightsColor = lightsRenderer.material.color;
		// Each step toggles alpha between 0.7 and 1.0, starting from the material's current alpha.
		// Color is a struct, so a change shows only after it is written back to the material.
		for(int i = 1; i <= flickerCount; i++){		
			if(lightsColor.a > 0.7f){
				lightsColor.a = 0.7f;
			}else{
				lightsColor.a = 1.0f;
			}
			
			lightsRenderer.material.color = lightsColor;
			yield return endOfFrameWait;
			// The 0.4 s is divided among the steps, so a burst lasts about 0.4 s plus a frame per
			// step; with 5 steps each wait is 0.08 s.
			yield return new WaitForSeconds(0.4f/flickerCount);
		}
		lightsColor.a = 1.0f;
		lightsRenderer.material.color = lightsColor;
		yield break;
	}
	
	IEnumerator loopLightsFlicker(){
		while(true){
			// The burst is started but not awaited, so the random 4 to 10 s gap is counted from
			// the burst's start.
			StartCoroutine(lightsFlicker());
			yield return new WaitForSeconds(Random.Range(4f, 10f));
		}
	}
	
	IEnumerator dustParticles(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		
		GameObject particles = (GameObject)Instantiate(desertParticles);
		// While recording, the spawned effect's sound is stopped; when a recording is in use, its
		// volume is halved.
		if(eBookSystem.record){
			particles.audio.playOnAwake = false;
			particles.audio.Stop();
		}
		if(eBookSystem.useRecording){
			particles.audio.volume = particles.audio.volume * 0.5f;
		}
		
		float waitTimeSmall = 0;
		waitTimeSmall = Random.Range(0f,1f);
		yield return new WaitForSeconds(waitTimeSmall);
		tumbleWeedSmall.SetActiveRecursively(true);
		tumbleWeedSmall.animation.Play();
		
		float waitTimeBig = 0;
		waitTimeBig = Random.Range(1.5f , 2.5f);
		yield return new WaitForSeconds(waitTimeBig);
		tumbleWeedBig.SetActiveRecursively(true);
		tumbleWeedBig.animation.Play();
		
		// The total lock time is 8 s, because waitTimeSmall and waitTimeBig have already passed.
		// For example, with small=0.5 and big=2 this wait is 5.5 s.
		yield return new WaitForSeconds(8 - waitTimeBig - waitTimeSmall);
		
		completeButtonTouch();
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
		tumbleWeedSmall.SetActiveRecursively(false);
		tumbleWeedBig.SetActiveRecursively(false);
	}
}
