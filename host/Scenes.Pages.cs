// The story pages: one builder for all 37 pages.
using System;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterPages()
		{
		}
	}
}
