// The car game's garage (myCar) and favourites (favoriteCars) scenes.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterGarage()
		{
		}
	}
}
