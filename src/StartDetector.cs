using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The start and finish line: a trigger that counts each car's laps on its chassis base collider.
/// Cars start behind the line, so the first crossing begins lap 1, and a car has finished when it
/// crosses the line after its last lap. finishCars lists the finished cars in order; the race ends
/// for the player when the player's car is added.
/// </summary>
public class StartDetector : MonoBehaviour
{
	public int numberOfLaps = 3;
	
	[System.NonSerialized]
	public List<AICarController> finishCars = new List<AICarController>();
	
	public void OnTriggerEnter(Collider other)
	{
		if (other.attachedRigidbody == null)
			return;
		
		AICarController car = other.attachedRigidbody.GetComponent<AICarController>();
		// Each car has several colliders; only its base counts, so a crossing counts once.
		if (car == null || car.chassisBase == null || other.transform != car.chassisBase.Find("Base"))
			return;
		
		if (finishCars.Contains(car))
			return;
		
		car.lapCount++;
		if (car.lapCount > numberOfLaps)
		{
			finishCars.Add(car);
			if (car.isPlayerCar)
			{
				GameManager.Instance.OnRaceFinished(this);
			}
		}
	}
}
