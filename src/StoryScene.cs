/*
 * Base for story pages. It plays a page's narration clip by clip, counts down to an automatic page
 * turn, flashes highlights on touchable objects while idle, scrolls long texts and records the
 * furthest page unlocked. Subclasses call Awake and StartAnimations through base, start
 * activateToucheable after their intro, and call treatTheTouchablesToSomeBiscuits on idle frames.
 * FixedUpdate drives the narration and the auto-turn countdown, which shares autoTurnTimer with
 * activateVasilicaTouch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoryScene : MonoBehaviour {
	
	
	public bool readToMe;
	public AudioSource locution;
	public GameObject[] texts;
	protected bool toucheable;
	public Transform[] toucheableObjects;
	protected Queue randomIndexList;
	protected int lastIndex;
	public GameObject touchHighlight;
	protected int timeUntilTouchHighlightIdx;
	protected float timeUntilTouchHighlight = 3.0f;
	protected float accumTimeUntilTouchHighlight;
	public string[] locutionNames;
	protected int locutionCounter;
	protected bool locutionFinished;
	protected int unlockIdx;
	/// <summary>
	/// -5000 means no turn is pending, and -2500 means one of the two events needed (narration end,
	/// touch activation) has happened; any other value is the seconds left before goToNext.
	/// </summary>
	protected float autoTurnTimer = -5000.0f;
	public GameObject handSwipe;
	int nbOfTextLines;
	bool locutionPaused;
	bool loadingRecording;
	
	public virtual void Awake() {
		
		if(!LocalizationManager.hasLanguageLoaded()) {
			LocalizationManager.LoadLanguage(SystemLanguage.English);
		}
		if(LocalizationManager.getLanguageLoaded() == "Japanese" || LocalizationManager.getLanguageLoaded() == "Chinese" || LocalizationManager.getLanguageLoaded() == "Korean")
		{
			if(locutionNames.Length > 0)
				locutionNames = new string[] {locutionNames[0]};
		}
		
		randomIndexList = new Queue();
		// Starting above the 3 s threshold makes the first idle call show highlights at once.
		accumTimeUntilTouchHighlight = 100.0f;
		HighlightText.goBaby = false;
		if(eBookSystem.useRecording)
		{
			AudioSource[] audios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
			foreach(AudioSource audio in audios)
			{
				// When a recording is in use, every other audio source is halved in volume, except
				// those on the BackgroundMusic and Menu Container objects.
				if(audio.gameObject.name != "BackgroundMusic" && audio.gameObject.name != "Menu Container")
				{
					audio.volume *= 0.5f;
				}
			}
		}
		if(eBookSystem.record)
		{
			AudioSource[] audios = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
			foreach(AudioSource audio in audios)
			{
				audio.playOnAwake = false;
				if(audio.clip)
					audio.Stop();
			}
		}
	}
	
	public virtual void StartAnimations() {
		int retrievedUnlocked = PlayerPrefs.GetInt("UnlockIdx", 0);
		if(unlockIdx > retrievedUnlocked)
			PlayerPrefs.SetInt("UnlockIdx", unlockIdx);
		if(texts != null && texts.Length > 0){
			nbOfTextLines = LocalizationManager.GetTextLines(texts[0].GetComponent<LocalizableText>().keyText);
		}else{
			nbOfTextLines = 0;
		}
		
	}
	
	public IEnumerator scrollTexts() {
		yield return new WaitForSeconds(4.0f);
		int currentIdx=0;
		// After a 4 s wait, each text advances one line every 3 s; with 8 lines that is three
		// steps (indices 0 to 2), and texts of 5 lines or fewer never scroll.
		while(currentIdx < nbOfTextLines-5) {
			yield return new WaitForSeconds(3.0f);
			foreach(GameObject textObject in texts) {
				LocalizableText textComponent=textObject.GetComponent<LocalizableText>();
				textComponent.indexOfMultilineText++;
				textComponent.updateText(currentIdx+4);
			}
            currentIdx++;
		}
		yield return null;
	}
	
	
	public void treatTheTouchablesToSomeBiscuits() {
		// Traced from the start: the first call fires, two more bursts follow 0.3 s apart, and the
		// third burst sets a 5 s wait, so highlights come in groups of three.
		if(accumTimeUntilTouchHighlight >= timeUntilTouchHighlight) {
			for(int i=0;i<toucheableObjects.Length;i++) {
				Transform touchableTransf = toucheableObjects[getRandomTouchIndexList()];
				Vector3 pos = new Vector3(touchableTransf.position.x, touchableTransf.position.y, -7.0f);
				Instantiate(touchHighlight, pos, Quaternion.identity);
			}
			accumTimeUntilTouchHighlight = 0.0f;
			timeUntilTouchHighlightIdx++;
			if(timeUntilTouchHighlightIdx >= 3) {
				timeUntilTouchHighlightIdx = 0;
				timeUntilTouchHighlight = 5.0f;
			} else {
				timeUntilTouchHighlight = 0.3f;
			}
		} else {
			accumTimeUntilTouchHighlight += Time.deltaTime;
		}
	}
	
	
	public virtual void FixedUpdate() {
		if(!eBookSystem.changingPage) {
			handleLocution();
		}
	}
	
	public virtual void handleLocution() {
		if(eBookSystem.readToMe && !locutionFinished) {
            //resume sound if it was paused by pausing the game
			if(HighlightText.goBaby && locution && Time.timeScale > 0.1f && locutionPaused
				&& !locution.isPlaying && locution.time < locution.clip.length)
			{
				locution.Play();	
				locutionPaused = false;
			}
			
			if(locution && !locution.isPlaying && Time.timeScale > 0.1f) {
				// Once every clip has played, or playRecording has moved the counter to the end,
				// narration is over and the auto-turn countdown is armed or started.
				if(locutionCounter >= locutionNames.Length) {
					locutionFinished = true;
					if(eBookSystem.autoTurnPages)
					{
						if(autoTurnTimer == -5000.0f) {
							autoTurnTimer = -2500.0f;
						} else {
							autoTurnTimer = 1.0f;
						}
					}
					else if(handSwipe && toucheable && !eBookSystem.youngReader && !eBookSystem.autoTurnPages) {
						if(locutionFinished || !eBookSystem.readToMe) {
							handSwipe.SetActiveRecursively(true);
						}
					}
				} else if(!loadingRecording) {
					HighlightText.audioIndex = locutionCounter;
					// The clip still assigned here is the previous one, so its length is added
					// before the next clip is loaded; the first clip has nothing before it to add.
					if(locutionCounter>0 && locution.clip != null)
						HighlightText.pastAudioTime += locution.clip.length;
					if(eBookSystem.useRecording && !eBookSystem.record) {
						HighlightText.goBaby = false;
						playRecording();
					} else if(!eBookSystem.record) {
						locution.clip = LocalizationManager.GetLocution(locutionNames[locutionCounter]);
						locution.Play();
						locutionCounter++;
						HighlightText.goBaby = true;
						HighlightText.myAudio = locution;
					}
				}
			}
            //pause locution sound if game is paused
			if(locution && locution.isPlaying && Time.timeScale <= 0.0001f)
			{
				locution.Pause();
				locutionPaused = true;
			}
		}
		// The countdown runs only when a real time is set; when it reaches zero and the Navigation
		// object is found, the timer returns to idle whether or not a next scene is set.
		if(autoTurnTimer != -5000.0f && autoTurnTimer != -2500.0f) {
			autoTurnTimer -= Time.deltaTime;
			if(autoTurnTimer <= 0.0f) {
				GameObject navigation = GameObject.Find("Navigation");
				if(navigation != null)
				{
					eBookSystem ebooksystem = navigation.GetComponent<eBookSystem>();
					if(ebooksystem != null && ebooksystem.nextScene != null && ebooksystem.nextScene != string.Empty)
					{
						ebooksystem.goToNext(); 
					}
					autoTurnTimer = -5000.0f;
				}
			}
		}
	}
	
	public void playRecording() {
		string path = Application.persistentDataPath + "/" + Application.loadedLevelName + "_rec.wav";
		if(eBookSystem.recordingReady) {
			locutionCounter = 0;
			if(System.IO.File.Exists(path)) {
				loadingRecording = true;
				Debug.Log("Started loading audio file:" + path);
				StartCoroutine(AudioRecorderAndroid.loadAudioFileAtPath("file://"+path, (msg) => {
					Debug.Log(msg + "!!!!!!!!!!!!!!!!!!!");
					// Both failure and success move the counter to the end, so the next idle pass
					// treats the narration as finished.
					locutionCounter = locutionNames.Length;
				}, (clip) => {
					locution.clip = clip;
					locution.volume = 1.0f;
					locution.Play();
					Debug.Log("Sound Loaded!!!!!!!!!!!!!!!");
					locutionCounter = locutionNames.Length;
				})); 
			} else {
				Debug.Log("Recording file not found at path " +path);
				locutionCounter = locutionNames.Length;
			}
		}
	}
	
	public IEnumerator activateToucheable(float delay) {
		if(eBookSystem.record)
			yield break;

		yield return new WaitForSeconds(delay);
		activateVasilicaTouch();
	}

	
	public void activateVasilicaTouch() {
		// With auto page turning, the page stays untouchable and sets the turn timer instead:
		// straight to 1 s without narration, or otherwise through the same two-step arming used
		// when narration ends.
		if(!eBookSystem.autoTurnPages) {
			toucheable = true;
			
			if(handSwipe && toucheable && !eBookSystem.youngReader && !eBookSystem.autoTurnPages) {
				if(locutionFinished || !eBookSystem.readToMe) {
					handSwipe.SetActiveRecursively(true);
				}
			}
		} else if(!eBookSystem.readToMe) {
			autoTurnTimer = 1.0f;
		} else if(autoTurnTimer == -5000.0f) {
			autoTurnTimer = -2500.0f;
		} else {
			autoTurnTimer = 1.0f;
		}
	}
	
	protected int getRandomTouchIndexList() {
		if(randomIndexList.Count < 1){
			setupTouchHighlight();
		}

		// setupTouchHighlight refills the queue with indices 0 up to the count minus one, in
		// order, so calls cycle through the touchables in that order.
		return (int)randomIndexList.Dequeue();
	}
	
	protected virtual void setupTouchHighlight() {

        ArrayList tempList = new ArrayList(toucheableObjects.Length);
        for (int i = 0; i < toucheableObjects.Length; i++)
		{
            tempList.Add(i);
		}
        int numLights = tempList.Count;

        for (int i = 0; i < numLights; i++)
		{
			randomIndexList.Enqueue(i);
		}
	}
	

}
