/*
 * Extends PathContainer with start and continue indices and two obstacle lists.
 */
using UnityEngine;

public class PathAlternative : PathContainer
{
	public int startIndex;
	public int continueIndex;
	public GameObject[] activateObstacles;
	public GameObject[] deactivateObstacles;
}
