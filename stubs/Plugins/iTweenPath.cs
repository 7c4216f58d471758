// Stand-in for iTweenPath, the path component of the iTween tweening plug-in, written from this project's calls: a
// named list of nodes that the host places in a scene, found by name (in any case) while it is enabled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public Vector3[] nodes = new Vector3[0];

	static readonly List<iTweenPath> paths = new List<iTweenPath>();

	void OnEnable()
	{
		paths.Add(this);
	}

	void OnDisable()
	{
		paths.Remove(this);
	}

	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath path in paths)
			if (string.Equals(path.pathName, requestedName, StringComparison.OrdinalIgnoreCase)) return (Vector3[])path.nodes.Clone();
		Debug.LogError("No path named " + requestedName + " exists.");
		return null;
	}
}
