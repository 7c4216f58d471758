// Stand-in for AudioRecorderAndroidManager, the object that receives the Android audio recorder plug-in's callbacks,
// written from this project's calls: AudioRecorderAndroid raises its events.
using System;
using UnityEngine;

public class AudioRecorderAndroidManager : MonoBehaviour
{
	public static event Action<string> stopRecordingFinishedEvent;
	public static event Action<string> startRecordingFailedEvent;
	public static event Action<string> stopRecordingFailedEvent;

	internal static void StopRecordingFinished(string path)
	{
		if (stopRecordingFinishedEvent != null) stopRecordingFinishedEvent(path);
	}

	internal static void StartRecordingFailed(string message)
	{
		if (startRecordingFailedEvent != null) startRecordingFailedEvent(message);
	}

	internal static void StopRecordingFailed(string message)
	{
		if (stopRecordingFailedEvent != null) stopRecordingFailedEvent(message);
	}
}
