using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A closed race path through its waypoints, smoothed into SMOOTH_FACTOR points per waypoint. The
/// smoothed point i * SMOOTH_FACTOR is waypoint i, and positions along the loop are given as a
/// fraction of a lap, 0 at waypoint 0.
/// </summary>
public class PathContainer : MonoBehaviour
{
	public static int SMOOTH_FACTOR = 4;
	
	public List<Transform> waypoints = new List<Transform>();
	
	/// <summary>
	/// Number of smoothed points in one lap.
	/// </summary>
	[System.NonSerialized]
	public int smoothAmount;
	
	private Vector3[] smoothPoints = new Vector3[0];
	
	/// <summary>
	/// Builds the smoothed loop again from the waypoints, with a Catmull-Rom spline through them.
	/// </summary>
	public void SetupSmoothPath()
	{
		int count = waypoints.Count;
		smoothAmount = count * SMOOTH_FACTOR;
		smoothPoints = new Vector3[smoothAmount];
		
		for (int i = 0; i < count; i++)
		{
			Vector3 p0 = waypoints[(i - 1 + count) % count].position;
			Vector3 p1 = waypoints[i].position;
			Vector3 p2 = waypoints[(i + 1) % count].position;
			Vector3 p3 = waypoints[(i + 2) % count].position;
			for (int j = 0; j < SMOOTH_FACTOR; j++)
			{
				smoothPoints[i * SMOOTH_FACTOR + j] = CatmullRom(p0, p1, p2, p3, (float)j / SMOOTH_FACTOR);
			}
		}
	}
	
	/// <summary>
	/// The smoothed point of an index, taken round the loop.
	/// </summary>
	public Vector3 this[int index]
	{
		get
		{
			index %= smoothAmount;
			if (index < 0)
				index += smoothAmount;
			return smoothPoints[index];
		}
	}
	
	/// <summary>
	/// The position at a fraction of the lap, between the smoothed points around it.
	/// </summary>
	public Vector3 Interp(float t)
	{
		t -= Mathf.Floor(t);
		float pos = t * smoothAmount;
		int index = Mathf.FloorToInt(pos);
		return Vector3.Lerp(this[index], this[index + 1], pos - index);
	}
	
	/// <summary>
	/// The position lookAheadPercent of a lap ahead of percent, or behind it when negative.
	/// </summary>
	public Vector3 LookAheadPosFor(float percent, float lookAheadPercent)
	{
		return Interp(percent + lookAheadPercent);
	}
	
	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
