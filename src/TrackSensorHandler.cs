/*
 * Hides linkedToGO while a collider enters this trigger, and shows it again when a collider exits.
 */
using UnityEngine;

public class TrackSensorHandler : MonoBehaviour
{
	public GameObject linkedToGO;

	void OnTriggerEnter (Collider otherCollider)
	{
		linkedToGO.active = false;
	}
	
	void OnTriggerExit (Collider otherCollider)
	{
		linkedToGO.active = true;
	}
}
