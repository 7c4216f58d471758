// Stand-in for MobileMovieTexture, a third-party video plug-in, written from this project's calls: the movie at Path
// "plays" from Start for its length in real time, and then onFinished is raised.
using UnityEngine;

public class MobileMovieTexture : MonoBehaviour
{
	public delegate void OnFinished(MobileMovieTexture sender);

	public event OnFinished onFinished;

	public string Path = "";
	// seconds; the host sets it
	public float length = 1f;

	private float startTime;
	private bool playing;

	void Start()
	{
		startTime = Time.realtimeSinceStartup;
		playing = true;
		Engine.Log("[movie] " + Path);
	}

	void Update()
	{
		if (!playing || Time.realtimeSinceStartup - startTime < length) return;
		playing = false;
		if (onFinished != null) onFinished(this);
	}
}
