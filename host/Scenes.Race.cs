// The race scenes (race_tko, race_ita, race_eng, race_rs).
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterRace()
		{
		}
	}
}
