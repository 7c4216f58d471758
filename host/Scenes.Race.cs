// The race scenes, one per track, held by the "Race" bundle.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static readonly string[] RaceTracks = { "race_tko", "race_ita", "race_eng", "race_rs" };

		static void RegisterRace()
		{
			foreach (string track in RaceTracks)
			{
				string name = track;
				Engine.Scenes[name] = delegate { Race(name); };
			}
		}

		// A track: its camera and the track's root.
		static void Race(string track)
		{
			Camera cam = Build.Camera("Main Camera", null, false, 5f, ~(1 << Build.Layer("Menu") | 1 << Build.Layer("Gui")), 0f);
			cam.gameObject.tag = "MainCamera";
			cam.gameObject.AddComponent<AudioListener>();
			Build.Obj(track);
		}
	}
}
