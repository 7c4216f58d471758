// The cars: the player's car prefabs and their parts.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Prefabs
	{
		static void RegisterCars()
		{
		}
	}
}
