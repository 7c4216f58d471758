/*
 * Holds one car slot as a custom car index, a slot index, and favorite and locked flags; isEqual
 * compares all four, and the container uses it to find a slot by value.
 */
using UnityEngine;

public class CarSlotInfo
{
	public CarSlotInfo (int customCarIndex, int carSlotIndex, bool isFavorite, bool isLock){
		this.customCarIndex = customCarIndex;
		this.carSlotIndex = carSlotIndex;
		this.isFavorite = isFavorite;
		this.isLocked = isLock;
	}
	
	
	public int customCarIndex{
		get; set;
	}
	
	public int carSlotIndex{
		get; set;
	}
	
	public bool isFavorite{
		get; set;
	}
	
	public bool isLocked{
		get; set;
	}
	
	public bool isEqual(CarSlotInfo other){
		if(customCarIndex != other.customCarIndex) return false;
		if(carSlotIndex != other.carSlotIndex) return false;
		if(isFavorite != other.isFavorite) return false;
		if(isLocked != other.isLocked) return false;
		return true;
	}
}
