// The prefab registry: one builder per prefab path that the scripts load.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		public static void Register()
		{
		}
	}
}
