/*
 * Plays videoName fullscreen through Handheld and calls playEnd when playback ends; the last
 * instance started is kept in a static field.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour{
	
	public string videoName;
	private bool beginPlay = false;
	public System.Action playEnd;
	
	private static VideoPlayer instance;
	
	void Start () {
		instance = this;
		this.transform.FindChild("Background").gameObject.SetActive(false);
		this.transform.FindChild("Screen").gameObject.SetActive(false);
	}
	
	void Update () {
	
	}
	
	public static VideoPlayer GetInstance(){
		return instance;
	}
	
	public void PlayVideo(){
		Handheld.PlayFullScreenMovie(videoName, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
		beginPlay = true;
	}
	
	/// <summary>
	/// Fullscreen playback pauses the app, so the first resume after PlayVideo counts as the end of
	/// the movie.
	/// </summary>
	void OnApplicationPause( bool pauseStatus ){
		if( beginPlay && !pauseStatus ){
			beginPlay = false;
			playEnd();
		}
	}
}
