// Stand-in for the Unity engine's API, written from this project's calls: audio. Nothing is heard: a play is logged
// and a clip counts as playing until its length has passed in real time.
using System;

namespace UnityEngine
{
	/// <summary>
	/// An AudioSource here keeps the clip, the real time at which it started and an offset. Pitch
	/// scales both the clip's length and the elapsed time, a looping source stays playing, and a
	/// one-shot is only logged.
	/// </summary>
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		public float length = 1f;
		public int frequency = 44100;
		public int channels = 1;
		public int samples { get { return (int)(length * frequency); } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.channels = channels;
			c.frequency = frequency;
			c.length = (float)lengthSamples / frequency;
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		[NonSerialized] AudioClip playing;
		[NonSerialized] float startReal;
		[NonSerialized] float offset;
		[NonSerialized] bool paused;
		[NonSerialized] float pausedAt;

		float Now { get { return Time.realtimeSinceStartup; } }
		float Length { get { return (object)playing == null ? 0f : playing.length / Mathf.Max(0.01f, Mathf.Abs(pitch)); } }

		public bool isPlaying
		{
			get
			{
				if ((object)playing == null || paused) return false;
				if (loop) return true;
				return Now < startReal + Length - offset;
			}
		}
		public float time
		{
			get
			{
				if ((object)playing == null) return 0f;
				float t = paused ? pausedAt : offset + (Now - startReal) * Mathf.Abs(pitch);
				if (loop && playing.length > 0f) t %= playing.length;
				return Mathf.Min(t, playing.length);
			}
			set { offset = value; startReal = Now; pausedAt = value; }
		}
		public void Play() { Play(0UL); }
		// The delay is in samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			if ((object)clip == null) return;
			if (paused && (object)playing == (object)clip)
			{
				paused = false;
				offset = pausedAt;
				startReal = Now;
				return;
			}
			playing = clip;
			paused = false;
			offset = -(float)delay / 44100f;
			startReal = Now;
			Engine.Log("[audio] play " + clip.name + " on " + gameObject.name);
		}
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale)
		{
			if ((object)c == null) return;
			Engine.Log("[audio] play " + c.name + " on " + gameObject.name);
		}
		public void Stop() { playing = null; paused = false; }
		public void Pause()
		{
			if (!isPlaying) return;
			pausedAt = time;
			paused = true;
		}
		internal override void OnEngineEnable()
		{
			if (playOnAwake && (object)clip != null) Play();
		}
	}
}
