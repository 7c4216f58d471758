/*
 * Animates a page where Mater slides and stretches into place, an antenna rises from a car, tilts,
 * retracts and sinks, and random jewels light up at random intervals. MoveAntenna runs two seconds
 * after the page starts and again on each tap on the Car_Zoom collider. It holds the buttonTouched
 * lock from its start until the antenna has lowered. The jewel timer in Update runs every frame,
 * whether or not the page takes taps.
 */
using UnityEngine;
using System.Collections;

public class Scene20_3 : StoryScene
{
	public GameObject cameraZoomed;
	public GameObject zoomCar;
	public GameObject[] JewelsShine;
	
	public float maxRandomTimeShine;
	public float minRandomTimeShine;
	private float accumTimeShine;
	private float randomTimeShine;
	
	public GameObject Queen;
	public GameObject Mater;
	
	public GameObject AntennaBottom;
	public GameObject Antenna;
	
	private bool buttonTouched;
	
	public override void Awake()
	{
		base.Awake();
		unlockIdx = 4;
	}
	
	public override void StartAnimations()
	{
		base.StartAnimations();
		
		
		iTween.MoveTo( Mater, iTween.Hash("x",30.0f , "y",-4.6f , "z" ,-6.0f, "time", 3.0f, "delay", 0.2, "isLocal", true) ) ;	
		iTween.ScaleTo( Mater, iTween.Hash("x", 2.63f, "y", 1.0f, "z", 1.30f, "time", 3.0f, "delay", 0.2, "isLocal", true) ) ;	
			
		StartCoroutine(MoveAntenna(2));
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
                            if (hit.collider.gameObject.name == "Car_Zoom")
                            {
                                StartCoroutine(MoveAntenna(0));
                            }
                        }
                    }
				}
			}
			else if(!buttonTouched){
				treatTheTouchablesToSomeBiscuits();
			}
		}
		// randomTimeShine and accumTimeShine both start at zero, so a jewel lights on the first
		// frame. After that each gap is a fresh random value between the min and max fields, for
		// example 2.3 s with a range of 1 to 4.
		if(accumTimeShine >= randomTimeShine){
			randomTimeShine = Random.Range(minRandomTimeShine,maxRandomTimeShine);
			// The integer overload of Random.Range excludes its upper bound, so the index runs
			// from 0 to Length - 1.
			JewelsShine[Random.Range(0,JewelsShine.Length)].active = true;
			accumTimeShine = 0;
		}
		accumTimeShine += Time.deltaTime;
	}
	
	IEnumerator MoveAntenna(float delayTime){
		yield return new WaitForSeconds(delayTime);
		buttonTouched = true;
		if(!eBookSystem.record){
			zoomCar.audio.Play();
		}
		iTween.MoveTo( AntennaBottom, iTween.Hash("x",23.5f , "y",0.3f , "z" ,-3.0f, "time", 1.0f, "isLocal", true) ) ;
		iTween.MoveTo( Antenna, iTween.Hash("x",23.5f , "y",0.72f , "z" ,-3.0f,"time", 1.0f, "isLocal", true) ) ;
		// These two tweens wait one second, the length of the rise, so the antenna tilts and
		// slides only once it is up.
		iTween.RotateTo( Antenna, iTween.Hash("z",-95.0f, "time", 1.5f, "isLocal", true, "delay",1f) ) ;
		iTween.MoveTo( Antenna, iTween.Hash("z",-4.10f, "time", 1.0f, "isLocal", true, "delay",1f) ) ;
		
		// RotateAdd turns by an offset, so the -1.5 then +1.5 pair at two and three seconds rocks
		// Mater and returns it to its starting angle.
		iTween.RotateAdd( Mater, iTween.Hash("y",-1.5f, "time", 1.0f, "isLocal", true, "delay",2f, "easetype", iTween.EaseType.easeInOutSine) ) ;
		iTween.RotateAdd( Mater, iTween.Hash("y",1.5f, "time", 1.0f, "isLocal", true, "delay",3f, "easetype", iTween.EaseType.easeInOutSine) ) ;
		
		
		// Three seconds covers the one second rise plus the delayed 1.5 s tilt, so the retract
		// starts just as the tilt ends.
		yield return new WaitForSeconds(3.0f);			
		iTween.MoveTo( Antenna, iTween.Hash("z",-3.0f,"time", 1.0f, "isLocal", true) ) ;
		iTween.RotateTo( Antenna, iTween.Hash("z",0f,"time", 1.5f, "isLocal", true) ) ;
		
		yield return new WaitForSeconds(1.5f);	
		iTween.MoveTo( AntennaBottom, iTween.Hash("x",23.5f , "y",-5.0f  , "z" ,-3.0f, "time", 1.0f, "isLocal", true) ) ;
		iTween.MoveTo( Antenna, iTween.Hash("x",23.5f , "y",-4.3f , "z" ,-3.0f, "time", 1.0f, "isLocal", true) ) ;
		yield return new WaitForSeconds(1.0f);
		// Counted from the end of the delay, the lock lasts 3 + 1.5 + 1 = 5.5 s.
		completeButtonTouch();
	}
	
	public void completeButtonTouch(){
		buttonTouched = false;
	}
}
