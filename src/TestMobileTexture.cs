/*
 * Subscribes to the sibling MobileMovieTexture's onFinished event and logs the movie path each
 * time it reports finishing.
 */
using UnityEngine;

[RequireComponent(typeof(MobileMovieTexture))]
public class TestMobileTexture : MonoBehaviour 
{
	private MobileMovieTexture m_movieTexture;
	
	#region Unity lifecycle
	void Awake() 
	{
		m_movieTexture = GetComponent<MobileMovieTexture>();
		m_movieTexture.onFinished += OnFinished;
	}
	#endregion
	
	#region Callback
	private void OnFinished(MobileMovieTexture sender)
	{
		Debug.Log(sender.Path + " has finished ");	
	}
	#endregion
}
