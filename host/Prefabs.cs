// The prefab registry: one builder per prefab path that the scripts load.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		public static void Register()
		{
			Engine.Assets["Story/Prefabs/TouchHighlight"] = TouchHighlight;
			RegisterMenu();
			RegisterCars();
			RegisterRace();
			RegisterPages();
		}

		// The tap hint shown over a page's tap targets: it plays once and hides.
		static UnityEngine.Object TouchHighlight()
		{
			GameObject go = Build.Shown("TouchHighlight", null);
			Animation anim = go.AddComponent<Animation>();
			anim.clip = Build.Clip("highlight", 0.6f);
			anim.playAutomatically = false;
			go.AddComponent<TimedAnimations>().animations = new Animation[] { anim };
			return go;
		}
	}
}
