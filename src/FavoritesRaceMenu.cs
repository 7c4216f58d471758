/*
 * Runs the favourites race picker, a lazily created prefab reached through the static Instance and
 * InstanceTransform. A track carousel over four entries, stepped by arrows or a horizontal swipe
 * on the picture, leads to a difficulty submenu. Picking a difficulty starts jumpToRace, which
 * stores the choice in Globals and loads the track scene once the Race asset bundle is available.
 * The buttonTouched flag blocks input while a submenu tween or the scene switch is in progress.
 * completeButtonTouch, the iTween completion callback, clears that flag.
 */
using System.Collections;
using UnityEngine;

public class FavoritesRaceMenu : MonoBehaviour
{
	/// <summary>
	/// Parallel to myTrackTitles, and the index order must match the scene chosen per index in
	/// jumpToRace.
	/// </summary>
	private string[] myTracks = { "tokyo_","portoCorsa_", "london_", "radiator_" };
	private string[] myTrackTitles = { "TOKYO", "PORTO_CORSA", "LONDON", "RADIATOR" };

	public delegate void OnMenuCancelTouched();

	public Camera menuCamera;
	public GameObject raceTrackSubwindow;
	public GameObject raceDifficultySubwindow;
	public GameObject cancelMenuButton;

	public OnMenuCancelTouched	eventOnMenuCanceTouched;
	
	private bool	menuHidden;

	public static bool	isMenuOpened = false;	

	[System.NonSerialized]	
	public bool buttonTouched;

	public enum Submenu
	{
		None = 0,
		RaceTrack = 1,
		RaceDifficulty = 2
	};
	
	// assign these in inspector
	public GameObject RaceTrackPicture;
	public GameObject RaceTrackTitle;
	public GameObject[] RaceDifficultyButtons;
		
	/// <summary>
	/// Always kept in the range 0 to 3 by modular stepping.
	/// </summary>
	public int myTrackIndex;
	private int raceDifficultyIndex;
	
	private GuiManager	guiManager;
	private Submenu	activeSubmenu = Submenu.None;

	public static bool		inMyCar;

	private static FavoritesRaceMenu		favRaceMenu;
	private static Transform				favRaceMenuTransform;
	

	void Awake ()
	{			
		// Starts on the last raced track, so Globals.raceIndex must be a valid index into
		// myTracks.
		myTrackIndex = Globals.raceIndex;
		loadTrackPicture();

		// Hidden even though loadTrackPicture just filled in its text.
		RaceTrackTitle.active = false;

		buttonTouched = false;
		
		// The GuiManager sits on the parent object, the same object that InstanceTransform
		// returns.
		guiManager = transform.parent.GetComponent<GuiManager>();
		guiManager.EventTouchEnded = OnButtonTouchEnded;
	}

	void Start ()
	{
		// Holds only three names, so RaceDifficultyButtons may hold at most three entries.
		string[] RaceDifficulties = { "easy", "medium", "hard" };
		for( int i=0;i<RaceDifficultyButtons.Length;i++ )
		{
			RaceDifficultyButtons[i].renderer.material.mainTexture = (Texture2D)ResourcesEx.Load("Menu/Textures/" + RaceDifficulties[i] + "_off_" + Globals.resType.ToLower());
		}
					
		// -1 means no difficulty has been chosen yet.
		raceDifficultyIndex = -1;
		
		menuHidden = false;
		isMenuOpened = false;
	}
	
	public static FavoritesRaceMenu Instance{
		get {
			// The first access instantiates the prefab and deactivates it at once; callers
			// activate it through InstanceTransform.
			if( !favRaceMenu )
			{
				GameObject prefab = Instantiate( ResourcesEx.Load("Menu/Prefabs/FavoritesRaceMenu") ) as GameObject; 	
				favRaceMenu = prefab.GetComponentInChildren<FavoritesRaceMenu>();
				prefab.SetActiveRecursively(false);
			}
			return favRaceMenu;
		}
	}
	
	public static Transform InstanceTransform
	{
		get {
			if (!favRaceMenuTransform)
			{
				favRaceMenuTransform = Instance.transform.parent;
			}
			return favRaceMenuTransform;
		}
	}
	
	private void OnButtonTouchEnded(GuiButton sender)
	{
		// only one button touch at a time         
		if( buttonTouched )
			return;

		CustomInput.TouchInfo touch = (CustomInput.touchCount > 0) ? CustomInput.GetTouch(0) : null;
		
		if( sender.btnName == "TrackPicture" )
		{
			// A drag of more than 20 units to the right steps back, and one of less than -20 steps
			// forward. Shorter drags or no active touch leave the track unchanged. Stepping back
			// from index 0 gives (0 + 4 - 1) % 4 = 3.
			if ( touch != null && (touch.position.x - touch.beginPosition.x)> 20 ){
				myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
				loadTrackPicture();
			}else if ( touch != null && (touch.position.x - touch.beginPosition.x)< -20 ){
				myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
				loadTrackPicture();		
			}
		}
		else if( sender.btnName == "TrackLeft" )
		{
			gameObject.audio.Play();
			myTrackIndex = (myTrackIndex + myTracks.Length - 1) % myTracks.Length;
			loadTrackPicture();
		}
		else if( sender.btnName == "TrackRight" )
		{
			gameObject.audio.Play();
			myTrackIndex = (myTrackIndex + 1) % myTracks.Length;
			loadTrackPicture();		
		}
		else if( sender.btnName == "RaceTrackSelect" )
		{
			gameObject.audio.Play();
			jumpToRaceDifficulty();
		}
		else if( sender.btnName == "DifficultyEasy" )
		{
			gameObject.audio.Play();
			selectRaceDifficulty(0);
		}
		else if( sender.btnName == "DifficultyNormal" )
		{
			gameObject.audio.Play();
			selectRaceDifficulty(1);
		}
		else if( sender.btnName == "DifficultyHard" )
		{
			gameObject.audio.Play();
			selectRaceDifficulty(2);
		}
		else if ( sender.btnName == "CancelMenu" )
		{
			// This relies on the static transform having been cached by an earlier
			// InstanceTransform read.
			favRaceMenuTransform.gameObject.SetActiveRecursively(false);
			if(eventOnMenuCanceTouched!=null)
				eventOnMenuCanceTouched();
		}

	}
	
	public void selectRaceDifficulty( int index )
	{
		// Negative indices are ignored, so the default -1 never starts a race.
		if (index >= 0) {
			raceDifficultyIndex = index;
			StartCoroutine(jumpToRace());
		}
	}
	
	public void loadTrackPicture()
	{
		RaceTrackPicture.renderer.material.mainTexture = (Texture)ResourcesEx.Load("Menu/Textures/" + myTracks[myTrackIndex] + "hd");
		LocalizableText title = RaceTrackTitle.GetComponent<LocalizableText>();
		title.keyText = myTrackTitles[myTrackIndex];
		title.updateText();
	}
		
	/// <summary>
	/// Named as the iTween oncomplete callback of the submenu slides; bounds are refreshed after
	/// the subwindow settles.
	/// </summary>
	public void completeButtonTouch()
	{
		buttonTouched = false;

		guiManager.UpdateButtonBounds();
	}
	
	public void jumpToRaceDifficulty()
	{
		deactivateSubmenu(activeSubmenu);
		activeSubmenu = Submenu.RaceDifficulty;
		
		raceDifficultySubwindow.SetActiveRecursively(true);	
		iTween.MoveFrom(raceDifficultySubwindow, iTween.Hash("x", 500f, "time", 0.5f * Time.timeScale, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Shows the loading dialog and renders it at once, then waits. Because WaitForSeconds runs in
	/// scaled time, scaling by timeScale keeps the real wait near 0.2 s. Destroy takes effect only
	/// at the end of the frame, so the rest of the coroutine still runs.
	/// </summary>
	public IEnumerator jumpToRace()
	{
		// only one button touch at a time
		buttonTouched = true;

		ModalDialogWindow.CreateLoadDialog( LocalizationManager.GetText( "DIALOG_LOADING" )).dialogCamera.Render();

		yield return new WaitForSeconds(0.2f * Time.timeScale);

		// reset timeScale
		Time.timeScale = 1.0f;
		
		// destroy menu elements
		Destroy(gameObject);
		Destroy(menuCamera);	
		
		// store difficulty
		Globals.selectedRaceDifficulty = raceDifficultyIndex;
		
		// Each index stores its track number and loads its own scene only if the Race bundle
		// loads. A null result means the race assets are not fully downloaded, and the user is
		// alerted instead.
		if(myTrackIndex==0)
		{	
			// store track number
			Globals.raceIndex = 0;
	        if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_tko"); }, null) == null) {
				// failure to load: race resources not yet fully downloaded
				Menu3D.AlarmAssetsUndownloaded(null);
			}
		}
		else if(myTrackIndex==1)
		{
			// store track number
			Globals.raceIndex = 1;
	        if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_ita"); }, null) == null) {
				// failure to load: race resources not yet fully downloaded
				Menu3D.AlarmAssetsUndownloaded(null);
			}
		}
		else if(myTrackIndex==2)
		{
			// store track number
			Globals.raceIndex = 2;
	        if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_eng"); }, null) == null) {
				// failure to load: race resources not yet fully downloaded
				Menu3D.AlarmAssetsUndownloaded(null);
			}
		}
		else if(myTrackIndex==3)
		{
			// store track number
			Globals.raceIndex = 3;
	        if (ResourcesEx.TryLoadAssetBundle("Race", delegate { Application.LoadLevel("race_rs"); }, null) == null) {
				// failure to load: race resources not yet fully downloaded
				Menu3D.AlarmAssetsUndownloaded(null);
			}
		}
	}
	
	public void onTouchUpInsideRaceButton()
	{		
		activeSubmenu = Submenu.RaceTrack;
		
		raceTrackSubwindow.SetActiveRecursively(true);	
		iTween.MoveFrom(raceTrackSubwindow, iTween.Hash("x", 500f, "time", 0.5f * Time.timeScale, "oncomplete", "completeButtonTouch", "oncompletetarget", gameObject));
	}
		
	/// <summary>
	/// Ends with no active submenu whatever the argument; values other than the two subwindows hide
	/// nothing.
	/// </summary>
	public void deactivateSubmenu(Submenu submenu)
	{
		switch(submenu)
		{
		case Submenu.RaceTrack:
			raceTrackSubwindow.SetActiveRecursively(false);	
			submenu = Submenu.None;
			break;
		case Submenu.RaceDifficulty:
			raceDifficultySubwindow.SetActiveRecursively(false);	
			submenu = Submenu.None;
			break;
		}	
		activeSubmenu = Submenu.None;
	}
	
    /// <summary>
    /// Clears the cached statics so the next Instance access builds a fresh prefab.
    /// </summary>
    void OnDestroy()
    {
		favRaceMenu = null;
		favRaceMenuTransform = null;
    }
}
