// The race's prefabs: race menus, AI cars, start lights, the race GUI and effects.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterRace()
		{
		}
	}
}
