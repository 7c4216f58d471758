/*
 * Plays a movie full screen on handheld devices when Play is called, after logging the streaming
 * assets path and the data path.
 */
using UnityEngine;
using System;

public class PlayVideo : MonoBehaviour{
    public static Action playEnd;
    bool started = false;
    public string videoPath;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI() {
        
    }

    public void Play() {
        var path = Application.streamingAssetsPath + '/' + videoPath;
        JNIProxy.Print("streamingAssetsPath" + path);
        JNIProxy.Print("dataPath:" + Application.dataPath);
        // The movie is played from videoPath as given rather than from the logged path, with a
        // black background, full controls and aspect-fill scaling.
        Handheld.PlayFullScreenMovie (videoPath, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
        started = true;
    }
}
