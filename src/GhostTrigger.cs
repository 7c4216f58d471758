/*
 * Counts colliders overlapping the ghost trigger and tells its car whether any remain, which keeps
 * ActivateGhostCar blinking until the car is clear.
 */
using UnityEngine;

public class GhostTrigger : MonoBehaviour{
	
	[HideInInspector]public GenericCarController carController;
	public int collidersCount = 0;
	[HideInInspector]public Transform xForm;
	
	private void Awake(){
		xForm = transform;
		collidersCount = 0;
	}
	
	private void OnTriggerEnter(Collider other){
		collidersCount ++;
		if(collidersCount > 0){
			carController.isGhostCollidingWithCar = true;
		}
	}
	
	private void OnTriggerExit(Collider other){
		collidersCount --;
		if(collidersCount <= 0){
			collidersCount = 0;
			carController.isGhostCollidingWithCar = false;
		}
	}
}
