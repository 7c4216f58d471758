/*
 * Holds one custom car's equipped parts and its built object; the id-taking constructor fills
 * chassis, headlights, wheel and spoiler defaults and points the chassis prefab at that id.
 */
using UnityEngine;

public class CarCustomization {
    public int customCarId;
    public Transform customCar;
    /// <summary>
    /// One slot per PartType, indexed by the enum's int value; a null slot means that part is not
    /// equipped.
    /// </summary>
    public CarPart[] parts = new CarPart[(int)PartType.COUNT];
    
    public CarCustomization() { }
    
    public CarCustomization(int _customCarId) {
        customCarId = _customCarId;//custom cars are based off the losts car prefab index.
        parts[(int)PartType.SKIN_CHASSIS] = PartsListData.GetPartTypeWithIdx(PartType.SKIN_CHASSIS, 0);
        parts[(int)PartType.SKIN_CHASSIS].prefabIdx = customCarId;//for setting a custom chassis
        parts[(int)PartType.HEADLIGHTS] = PartsListData.defaultParts[(int)PartType.HEADLIGHTS];
        parts[(int)PartType.WHEEL] = PartsListData.GetPartTypeWithIdx(PartType.WHEEL, 0);        
        parts[(int)PartType.AIRLERON] = PartsListData.GetPartTypeWithIdx(PartType.AIRLERON, 0);      
    }
    
    
    public void DebugPrint() {
    }
}
