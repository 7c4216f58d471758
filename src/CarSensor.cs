/*
 * Tracks trigger colliders entering a sensor volume of an AI car and reports to the controller on
 * the transform root whether its front or side sensor is active and which car it touches.
 * Colliders are kept in a list capped at MAX_COLLIDERS_TO_TRACK, and the most recently added one
 * is the reported collider. On exit the next-latest one takes over; once the list is empty, the
 * parent's flag clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSensor : MonoBehaviour {
	public static int MAX_COLLIDERS_TO_TRACK = 4;

	[HideInInspector]
	public AICarController currentCollidingCar;
	[HideInInspector]
	public Collider currentSideCollider;
	private AICarController parentCar;

	public bool isFrontSensor = true;
	private bool sensorActive;
	private List<Collider> listColliders;
	
	private void Awake()
	{
		parentCar = transform.root.GetComponent<AICarController>();

		listColliders = new List<Collider>(MAX_COLLIDERS_TO_TRACK + 2);
	}
	
	private void OnTriggerEnter(Collider otherCollider)
	{
		// Once the cap is reached, further entries are ignored, so when they exit, Remove finds
		// nothing.
		if(listColliders.Count < MAX_COLLIDERS_TO_TRACK)
		{
			listColliders.Add(otherCollider);
		} else {
			return;
		}

		if(isFrontSensor == true)
		{
			parentCar.frontSensorActive = true;
			sensorActive = true;
			currentCollidingCar = listColliders[listColliders.Count - 1].attachedRigidbody.GetComponent<AICarController>();
		} else {
			parentCar.sideSensorActive = true;

			sensorActive = true;
			currentSideCollider = listColliders[listColliders.Count - 1];
			
			// Only colliders on the car layer set currentCollidingCar; walls set only
			// currentSideCollider.
			if(currentSideCollider.gameObject.layer == AICarController.layerCarIdx)
			{
				currentCollidingCar = listColliders[listColliders.Count - 1].attachedRigidbody.GetComponent<AICarController>();
			}
		}
	}
	
	private void OnTriggerExit(Collider otherCollider)
	{
		listColliders.Remove(otherCollider);

		if(isFrontSensor == true)
		{
			if(listColliders.Count > 0)
			{
				currentCollidingCar = listColliders[listColliders.Count - 1].attachedRigidbody.GetComponent<AICarController>();
			} else {
				currentCollidingCar = null;
				parentCar.frontSensorActive = false;
				sensorActive = false;
				// Lets the parent compare against an effectively unlimited speed again.
				parentCar.frontCarSpeed = AICarController.NO_CAR_SPEED_LIMIT;
			}
		} else {
			if(listColliders.Count > 0)
			{
				currentSideCollider = listColliders[listColliders.Count - 1];
				
				if(currentSideCollider.gameObject.layer == AICarController.layerCarIdx)
				{
					currentCollidingCar = listColliders[listColliders.Count - 1].attachedRigidbody.GetComponent<AICarController>();
				}
			} else {
				parentCar.sideSensorActive = false;
				sensorActive = false;
				currentCollidingCar = null;
			}
		}
	}
}
