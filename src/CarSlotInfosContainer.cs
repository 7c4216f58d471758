/*
 * Keeps the ordered list of car slots, which starts null, so rebuildFromPlayerPrefs must run
 * before any other call. The list holds the normal slots first, with only the first unlocked, then
 * one slot per favorite stored in PlayerPrefs. Navigation finds the given slot by value with
 * isEqual and steps one place with wrap-around, either over the whole list or over the favorites
 * alone.
 */
using UnityEngine;


public class CarSlotInfosContainer
{
	private CarSlotInfo[] carSlotInfos;
	private int numberOfFavorites;
	
	public CarSlotInfosContainer()
	{
		carSlotInfos = null;
	}
	
	public CarSlotInfo this [int index] {
		get {
			return this.carSlotInfos [index];
		}
		set {
			this.carSlotInfos [index] = value;
		}
	}
	
	public void setAllCarUnLocked(){
		foreach(CarSlotInfo c in carSlotInfos){
			c.isLocked = false;
		}
	}
	
	/// <summary>
	/// Returns the lowest slot number from 1 up that no favorite uses, or 0 when all are taken:
	/// with slots 1 and 3 used it returns 2.
	/// </summary>
	public int getFreeFavoriteCarSlot(){
		int count=0;
		for(int i=0;i<Globals.favoriteCarsSlotCount;i++){
			++count;
			if(!favoriteSlotExists(count)) return count;
		}
		return 0; // means no free slot
	}
	
	public void rebuildFromPlayerPrefs(){
		// get the number of favorites
		numberOfFavorites = 0;
		int[] customIndexes = new int[Globals.favoriteCarsSlotCount];
		for(int i=0;i<Globals.favoriteCarsSlotCount;i++){
			// Keys are numbered from 1, and -1 marks an empty slot.
			string pref = "FavoriteIndex" + (i+1).ToString();
			customIndexes[i] = PlayerPrefs.GetInt(pref,-1);
			if(customIndexes[i] != -1) numberOfFavorites++;
		}
		// populate the container
		carSlotInfos = new CarSlotInfo[Globals.normalCarsSlotCount+numberOfFavorites];
		// choose default
		for(int i=0;i<Globals.normalCarsSlotCount;i++){
			if(i==0) carSlotInfos[i] = new CarSlotInfo(i+1,i+1,false,false);
			else carSlotInfos[i] = new CarSlotInfo(i+1,i+1,false,true);
		}
		// choose favorites (if any)
		int count = Globals.normalCarsSlotCount;
		for(int i=0;i<Globals.favoriteCarsSlotCount;i++){
			if(customIndexes[i] != -1){
				// Favorites are packed after the normal slots but keep the slot number of their
				// key: with only keys 2 and 4 set, they sit right after the normal slots with slot
				// numbers 2 and 4.
				carSlotInfos[count] = new CarSlotInfo(customIndexes[i],i+1,true,false);
				count++;
			}
		}
		
		
	}
	
	/// <summary>
	/// On no match it returns -1, so getNextCar then yields the first slot and getPreviousCar the
	/// last.
	/// </summary>
	private int getIndexOfCurrentInfo(CarSlotInfo currentInfo){
		for (int i=0;i<Globals.normalCarsSlotCount+numberOfFavorites;i++) {
			if(carSlotInfos[i].isEqual(currentInfo)) return i;
		}
		return -1;
	}
	
	public CarSlotInfo getNextFavoriteCar(CarSlotInfo currentInfo){
		// With zero or one favorite there is nothing to step to, so the given slot comes back.
		if(numberOfFavorites <=1) return currentInfo;
		int newIndex = getIndexOfCurrentInfo(currentInfo)+1;
		// Wraps within the favourite range only and skips the normal cars: from a normal car, or
		// from a slot not found, it goes to the first favourite.
		if(newIndex == Globals.normalCarsSlotCount+numberOfFavorites || newIndex < Globals.normalCarsSlotCount){
			newIndex = Globals.normalCarsSlotCount;
		}
		return carSlotInfos[newIndex];
	}
	
	public CarSlotInfo getPreviousFavoriteCar(CarSlotInfo currentInfo){
		if(numberOfFavorites <=1) return currentInfo;
		int newIndex = getIndexOfCurrentInfo(currentInfo)-1;
		if(newIndex < Globals.normalCarsSlotCount){
			newIndex = Globals.normalCarsSlotCount+numberOfFavorites-1;
		}
		return carSlotInfos[newIndex];
	}
	
	public CarSlotInfo getNextCar(CarSlotInfo currentInfo){
		int newIndex = getIndexOfCurrentInfo(currentInfo)+1;
		if(newIndex == Globals.normalCarsSlotCount+numberOfFavorites){
			newIndex = 0;
		}
		return carSlotInfos[newIndex];
	}
	
	public CarSlotInfo getPreviousCar(CarSlotInfo currentInfo){
		int newIndex = getIndexOfCurrentInfo(currentInfo)-1;
		if(newIndex < 0){
			newIndex = Globals.normalCarsSlotCount+numberOfFavorites-1;
		}
		return carSlotInfos[newIndex];
	}
	
	public bool favoriteSlotExists(int slotIndex){
		if(numberOfFavorites==0) return false;
		for(int i=Globals.normalCarsSlotCount;i<Globals.normalCarsSlotCount+numberOfFavorites;i++){
			if(carSlotInfos[i].carSlotIndex == slotIndex) return true;
		}
		return false;
	}
	
	public int getNumberOfFavorites(){
		return numberOfFavorites;
	}
	
	public CarSlotInfo getCarFromFavoriteSlot(int index){
		for(int i=Globals.normalCarsSlotCount;i<Globals.normalCarsSlotCount+numberOfFavorites;i++){
			if(carSlotInfos[i].carSlotIndex == index) return carSlotInfos[i];
		}
		return null;
	}
	
	/// <summary>
	/// Rereads PlayerPrefs and replaces the whole list on each call.
	/// </summary>
	public CarSlotInfo getDefaultCar(){
		rebuildFromPlayerPrefs();
		return carSlotInfos[0];
	}
}
