// Stand-in for AudioRecorderAndroid, the Android audio recorder plug-in, written from this project's calls. Nothing is
// heard: a recording is a silent 16-bit mono PCM WAV file as long as the real time from start to stop, written under
// persistentDataPath, and loading reads a WAV file's header into an AudioClip of its length.
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Allows one recording at a time, held in two static fields: startRecording reports failure
/// through the manager's event while a file name is set, stopRecording reports failure while none
/// is, and a successful stop clears the name before writing the file and raising the finished
/// event.
/// </summary>
public class AudioRecorderAndroid
{
	const int Frequency = 16000;

	private static string recordingFile;
	private static float recordingStart;

	public static void startRecording(string fileName)
	{
		if (recordingFile != null)
		{
			AudioRecorderAndroidManager.StartRecordingFailed("already recording " + recordingFile);
			return;
		}
		recordingFile = fileName;
		recordingStart = Time.realtimeSinceStartup;
	}

	public static void stopRecording()
	{
		if (recordingFile == null)
		{
			AudioRecorderAndroidManager.StopRecordingFailed("not recording");
			return;
		}
		string path = Application.persistentDataPath + "/" + recordingFile;
		int samples = Mathf.RoundToInt((Time.realtimeSinceStartup - recordingStart) * Frequency);
		recordingFile = null;
		WriteWav(path, samples);
		AudioRecorderAndroidManager.StopRecordingFinished(path);
	}

	public static IEnumerator loadAudioFileAtPath(string url, Action<string> onFail, Action<AudioClip> onLoaded)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			onFail(www.error);
			yield break;
		}
		AudioClip clip = ReadWav(www.bytes, Path.GetFileNameWithoutExtension(url));
		if (clip == null) onFail("Not a PCM WAV file: " + url);
		else onLoaded(clip);
	}

	static void WriteWav(string path, int samples)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		int dataSize = samples * 2;
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + dataSize);
			writer.Write(Encoding.ASCII.GetBytes("WAVE"));
			writer.Write(Encoding.ASCII.GetBytes("fmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)1);
			writer.Write(Frequency);
			writer.Write(Frequency * 2);
			writer.Write((short)2);
			writer.Write((short)16);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(dataSize);
			writer.Write(new byte[dataSize]);
		}
	}

	// The clip's format and length come from the "fmt " and "data" chunks.
	static AudioClip ReadWav(byte[] bytes, string name)
	{
		if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE") return null;
		int format = 0, channels = 0, frequency = 0, bits = 0, dataSize = -1;
		int pos = 12;
		while (pos + 8 <= bytes.Length)
		{
			string id = Encoding.ASCII.GetString(bytes, pos, 4);
			int size = BitConverter.ToInt32(bytes, pos + 4);
			if (size < 0 || (id != "data" && size > bytes.Length - pos - 8)) return null;
			if (id == "fmt " && size >= 16 && pos + 24 <= bytes.Length)
			{
				format = BitConverter.ToInt16(bytes, pos + 8);
				channels = BitConverter.ToInt16(bytes, pos + 10);
				frequency = BitConverter.ToInt32(bytes, pos + 12);
				bits = BitConverter.ToInt16(bytes, pos + 22);
			}
			else if (id == "data")
			{
				dataSize = Math.Min(size, bytes.Length - pos - 8);
				break;
			}
			pos += 8 + size + (size & 1);
		}
		if (format != 1 || channels <= 0 || frequency <= 0 || bits < 8 || dataSize < 0) return null;
		return AudioClip.Create(name, dataSize / (channels * bits / 8), channels, frequency, false, false);
	}
}
