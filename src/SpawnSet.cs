using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A starting grid: its child transforms are the spawn points. pathStartIdx is the waypoint of the
/// raw paths where the grid stands (the cars head for the next one), and the cars on SpawnPoints12
/// take their path from the first half of the paths.
/// </summary>
public class SpawnSet : MonoBehaviour
{
	public int pathStartIdx = 0;
	public List<GameObject> SpawnPoints12 = new List<GameObject>();
}
