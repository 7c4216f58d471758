// Stand-in for PluginOSControlHandler, the object that receives PluginOSControl's native callbacks, written from this
// project's calls.
using UnityEngine;

public class PluginOSControlHandler : MonoBehaviour
{
	public delegate void EventKeyboardHidden();

	public static EventKeyboardHidden eventKeyboardHidden;

	private static PluginOSControlHandler instance;

	public static PluginOSControlHandler Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
