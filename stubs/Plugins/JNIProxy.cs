// Stand-in for JNIProxy, the bridge to the Android side's log, written from this project's calls: Print goes to the log.
using UnityEngine;

public class JNIProxy
{
	public static void init()
	{
	}

	public static void Print(string message)
	{
		Debug.Log(message);
	}
}
