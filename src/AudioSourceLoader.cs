/*
 * Gives this object's AudioSource the clip that ResourcesEx.Load returns for audioClipPath, during
 * Awake.
 */
using UnityEngine;

public class AudioSourceLoader : MonoBehaviour
{

	public string audioClipPath;
	AudioClip ac;
	void Awake()
	{
		AudioSource a = GetComponent<AudioSource>();
		ac = (AudioClip)ResourcesEx.Load(audioClipPath);
		a.clip = ac;
	}



	void Start()
	{
	}
}
