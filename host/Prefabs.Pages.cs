// The story pages' prefabs: the particle effects that pages make (dust, smoke, blowouts, fireworks with their bang), and the
// audio recorder's objects that the StoryScene bundle holds.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterPages()
		{
			foreach (string name in new string[] { "Dust", "Smoke", "Blowout" })
			{
				string path = "Story/Prefabs/" + name;
				Engine.Assets[path] = delegate { return Particles(path, null); };
			}
			foreach (string name in new string[] { "FireworksRed", "FireworksGold", "DesertDust" })
			{
				string path = "Story/Prefabs/" + name;
				Engine.Assets[path] = delegate { return Particles(path, "Story/Sounds/" + name); };
			}
			Engine.Assets["Story/AudioRecorder/Android/AudioRecorderEventListener"] = delegate { return Build.Obj("AudioRecorderEventListener"); };
			Engine.Assets["Story/AudioRecorder/Android/AudioRecorderManager"] = delegate
			{
				GameObject go = Build.Obj("AudioRecorderManager");
				go.AddComponent<AudioRecorderAndroidManager>();
				return go;
			};
		}

		// A burst of particles that stops emitting after a second and goes once the last particles have died, with the
		// sound it makes as it appears.
		static UnityEngine.Object Particles(string path, string sound)
		{
			GameObject go = Build.Obj(path.Substring(path.LastIndexOf('/') + 1));
			go.AddComponent<ParticleEmitter>().maxEnergy = 2f;
			go.AddComponent<ParticleRenderer>();
			go.AddComponent<ParticleAnimator>().autodestruct = true;
			go.AddComponent<TimedParticleUnemit>().timeOut = 1f;
			if (sound != null) go.AddComponent<AudioSource>().clip = Scenes.Clip(sound, 2f);
			return go;
		}
	}
}
