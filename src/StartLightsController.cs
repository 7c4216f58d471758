/*
 * Plays the start-light countdown. The rig drops in from y 5, and two coroutines then run in
 * parallel: one plays three beeps at lightDelay intervals and then a final beep, and the other
 * grows the red lights one after another. Next the green and yellow lights appear together. At the
 * end, OnAnimationEnd raises the rig, starts the cars and begins position tracking. The rig then
 * destroys itself.
 */
using System.Collections;
using UnityEngine;

public class StartLightsController : MonoBehaviour
{
	private Animation	modelAnim;
	private AudioSource audioSrc;
	private AudioClip[] sndCountdown;
		
	private GameObject[] redLights;
	private GameObject[] greenLights;
	
	private iTween.EaseType	lightsEaseType = iTween.EaseType.linear;
	/// <summary>
	/// Sets both the beep interval and the duration of each light tween.
	/// </summary>
	private float lightDelay = 0.5f;
	
	private Vector3 targetScale = new Vector3(0.009251f, 0.009251f, 0.009251f);
	
	private float targetRedPositionY = 0.1389f;
	private float targetRedPositionZ = 0.5524f;
	
	private float targetYellowPositionY = -0.4819f;
	private float targetYellowPositionZ = 0.6246f;
	
	private float targetGreenPositionY = -1.1964f;
	private float targetGreenPositionZ = 0.5775f;

	void Awake()
	{		
		modelAnim = animation;	
	
		iTween.Init(gameObject);

		audioSrc = gameObject.AddComponent<AudioSource>();
		sndCountdown = new AudioClip[2];
		sndCountdown[0] = ResourcesEx.Load("Race/Sounds/Fx/countdown_beep") as AudioClip;
		sndCountdown[1] = ResourcesEx.Load("Race/Sounds/Fx/countdown_finalbeep") as AudioClip;

		getLights();
		
		// Check for Sensation and set custom material and shader intensity to red light
		if(DeviceInfo.isDeviceOfType("htc htc sensation z710e"))
		{
			transform.Find("red1").renderer.sharedMaterial.color = new Color(0.5f,0.5f,0.5f,1.8f);			
			transform.Find("red1").renderer.sharedMaterial.SetColor("_TintColor", new Color(0.6f,0.6f,0.6f,1.8f)); 
		}

	}

	void getLights()
	{
		redLights = new GameObject[3];
		for (int i = 0; i < 3; i++){
			// Reversed order: index 0 is red3 and index 2 is red1.
			redLights[i] = gameObject.transform.Find("red"+(3-i)).gameObject;
		}
		
		greenLights = new GameObject[6];
		for (int i = 0; i < 3; i++){
			// Slots 0 to 2 hold green1 to green3, and slots 3 to 5 hold yellow1 to yellow3, since
			// 3 - 2 = 1.
			greenLights[i] = gameObject.transform.Find("green"+(i+1)).gameObject;
		}

		for (int i = 3; i < 6; i++){
			greenLights[i] = gameObject.transform.Find("yellow"+(i-2)).gameObject;
		}
	}
	
	void Start()
	{
		iTween.MoveFrom(gameObject, iTween.Hash("y", 5f, "time", 1.5f, "isLocal", true, "oncomplete", "FinishedEnterTransition", "oncompletetarget", gameObject));
	}

	void FinishedEnterTransition()
	{
		StartCoroutine( showLights() );
		StartCoroutine( startSounds() );
	}
	
	IEnumerator startSounds()
	{
		// Beeps at 0, 0.5 and 1.0 s, with the final beep at 1.5 s, which matches the red lights
		// finishing.
		for (int i = 0; i < 3; i++)
		{
			audioSrc.PlayOneShot(sndCountdown[0]);
			yield return new WaitForSeconds(lightDelay);
		}
		
		audioSrc.PlayOneShot(sndCountdown[1]);
				
	}
	
	IEnumerator showLights()
	{
		// reds
		for (int i = 0; i < 3; i++){
			// Red light i starts at lightDelay × i, so the starts are 0, 0.5 and 1.0 s, and the
			// last one ends at 1.5 s, which is the wait below.
			iTween.ScaleTo(redLights[i], iTween.Hash("scale", targetScale, "time", lightDelay, "delay", lightDelay*i));			
			iTween.MoveTo(redLights[i], iTween.Hash("y", targetRedPositionY, "z", targetRedPositionZ, "time", lightDelay, "delay", lightDelay*i, "isLocal", true));
		}
		
		yield return new WaitForSeconds(lightDelay*3);
		
		// disable lights
		for (int i = 0; i < 3; i++){
			redLights[i].gameObject.SetActiveRecursively(false);
		}
		
		
		// enable green lights
		
		// greens
		for (int i = 0; i < 3; i++){
			// Greens and yellows all start together with no delay and differ only in their target
			// position.
			iTween.ScaleTo(greenLights[i], iTween.Hash("scale", targetScale, "time", lightDelay, "delay", 0f));			
			iTween.MoveTo(greenLights[i], iTween.Hash("y", targetGreenPositionY, "z", targetGreenPositionZ, "time", lightDelay, "delay", 0f, "isLocal", true));
		}
		
		// yellows
		for (int i = 3; i < 6; i++){
			iTween.ScaleTo(greenLights[i], iTween.Hash("scale", targetScale, "time", lightDelay, "delay", 0f));			
			iTween.MoveTo(greenLights[i], iTween.Hash("y", targetYellowPositionY, "z", targetYellowPositionZ, "time", lightDelay, "delay", 0f, "isLocal", true));
		}
		
		yield return new WaitForSeconds(lightDelay);
		
		OnAnimationEnd();
	}

	void FinishedExitTransition()
	{
		Destroy(this.gameObject);
	}
	
	
    /// <summary>
    /// Stops each car's engine-rev coroutine, removes any tutorial object, activates the cars and
    /// starts race-position updates.
    /// </summary>
    void OnAnimationEnd()
    {
		modelAnim.Play("close");
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 5.5f, "time", 1.5f, "isLocal", true, "oncomplete", "FinishedExitTransition", "oncompletetarget", gameObject));
		
		for ( int i=0; i<GameManager.Instance.carsRacePositions.Count; i++ )
			GameManager.Instance.carsRacePositions[i].StopCoroutine("StartEngineRev");
		
		if (GameManager.Instance.tutorialGO)
			Destroy( GameManager.Instance.tutorialGO ); // if tutorial was active, destroy it

		GameManager.Instance.SetCarsActive(true);
		GameManager.Instance.StartCoroutine("UpdateCarsRacePositions");
    }
}
