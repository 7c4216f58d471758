/*
 * Marks its object to persist across scene loads, then destroys it in Start, so it is gone by its
 * first frame.
 */
using UnityEngine;
public class ScreenOrientationUpdater : MonoBehaviour
{
	private float timer;
	public float updateRate = 0.5f;

	private float lastTime = 0;
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		timer = updateRate / 10;
	}
	void Start()
	{
		Destroy(gameObject);
		lastTime = Time.realtimeSinceStartup;
	}

	public void ResetKeyboardOrientation()
	{
	}

}
