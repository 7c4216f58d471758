/*
 * Holds one loaded asset bundle together with its unload flag, its tag, and the level names it was
 * used in; the unload code reads these fields.
 */
using UnityEngine;
using System.Collections.Generic;


internal class AssetBundleContainer
{
	public AssetBundle bundle;
	public Dictionary<string, bool> levelsUsage = new Dictionary<string, bool>(4);
	public bool canDestroyOnUnloadAll = true;
	public string tag;
	public AssetBundleContainer(AssetBundle _bundle) : this(_bundle, true, null)
	{
	}
	public AssetBundleContainer(AssetBundle _bundle, bool _canDestroyOnUnloadAll, string _tag)
	{
		this.bundle = _bundle;
		this.canDestroyOnUnloadAll = _canDestroyOnUnloadAll;
		this.tag = _tag;
	}

	public void UpdateLevelUsage()
	{
		// Only the key matters because the value is always true, so repeat calls in the same level
		// leave a single entry.
		if (!levelsUsage.ContainsKey(Application.loadedLevelName))
		{
			levelsUsage.Add(Application.loadedLevelName, true);
		}
	}


}
