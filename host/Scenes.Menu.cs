// The main menu, added over each page.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void AppMenu()
		{
		}
	}
}
