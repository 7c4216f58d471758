/*
 * Builds, updates, saves and loads player custom cars out of Unity resources.
 * CreateCustomCarFromConfig reads a saved configuration through LoadCarConfig or falls back to
 * defaults. It then assembles the chassis and each part with SetupCustomPart, which instantiates
 * prefabs under named dummy transforms and applies materials and diffuse textures whose resource
 * paths are built from the part indices. UpdateCustomPartOnCar later swaps one part on an already
 * built car, finding the same dummies by name. SaveCarConfig writes the equipped parts back to a
 * binary file under the persistent data path. The static path and name prefixes are shared by all
 * of these, and exhaust paths also read the globally selected car from CustomCarManager.
 */
using UnityEngine;
using System.IO;

public class CustomCarUtils {

    /// <summary>
    /// A config for car id 3 saved with carConfigName lands at
    /// persistentDataPath/customcars/customCar3.
    /// </summary>
    public static string carConfigName = "customCar"; //prefix for car cfg files
    public static string favoriteCarConfigName = "favorite_customCar"; //prefix for car cfg files	
	public static string emptyCustomCarName = "empty_customCar"; //prefix for car cfg files


    /// <summary>
    /// Part prefixes serve both for resource paths and for finding dummy children, e.g.
    /// "engine_front_" + 2 finds the dummy "engine_front_2".
    /// </summary>
    public static string partAirleron = "airleron_";
    public static string partHeadlights = "headlights_";
    public static string partFrontEngine = "engine_front_";
    public static string partBackEngine = "engine_back_";
    public static string partExhaustPipes = "exhaust_";
    public static string partCarChassis = "car_";
    public static string partWheel = "wheel_";


    /// <summary>
    /// The high-res roots are used when building with useHighRes, and UpdateCustomPartOnCar always
    /// reads textures from the high-res texture folder.
    /// </summary>
    public static string highResMaterialsPath = "MyCar/Materials/PlayerCars/";
    public static string lowResMaterialsPath = "Race/Materials/PlayerCars/";
    public static string pathPrefabsCustomParts = "Race/Prefabs/PlayerCars/";
    public static string pathPartsSkinsHigh = "MyCar/Textures/parts/";
    public static string pathPartsSkinsLow = "Race/Textures/parts/";



    /// <summary>
    /// Only raises the stored "AppVersion" preference to Globals.carSavesFormatVersion when it is
    /// lower; it never lowers it and touches no save files.
    /// </summary>
    public static void CheckOldSavesOnFirstAppRun() {
        int curAppVersion = PlayerPrefs.GetInt("AppVersion", 0);
        if(curAppVersion < Globals.carSavesFormatVersion) {
            PlayerPrefs.SetInt("AppVersion", Globals.carSavesFormatVersion);
        }
    }


    /// <summary>
    /// Assembles a complete car GameObject for the selected slot and returns its configuration with
    /// customCar set. The chassis must come first because every later part is attached to dummies
    /// found under it by name. useHighRes picks the material and texture set and makes the
    /// rigidbody kinematic; removeDummies puts the parts in place of their dummies and strips the
    /// unused ones.
    /// </summary>
    public static CarCustomization CreateCustomCarFromConfig(CarSlotInfo selectedCar, bool useHighRes, bool removeDummies, string carConfigString)
    {
        // Null when no file exists or it cannot be read; the config is then rebuilt from defaults
        // below.
        CarCustomization carConfig = LoadCarConfig(selectedCar.carSlotIndex, carConfigString);

        //fix: each time a new Airlerone is bought, set it as default for the corresponding custom car
        CarPart airleroneDefaultPart =  PartsListData.GetPartTypeWithIdx(PartType.AIRLERON, 0);       
        // customCarIndex is 1-based here: car 1 takes entry 0 of defaultCarAirlerons, so the index
        // must be at least 1.
        airleroneDefaultPart.CopyFrom(PartsListData.defaultCarAirlerons[selectedCar.customCarIndex - 1]);                               
        //Update Airlerons: hardcoded some code to solve asynchronous loading of Localization and other scripts used in the code
        PartsListData.defaultParts[(int)PartType.AIRLERON] =  PartsListData.GetPartTypeWithIdx(PartType.AIRLERON, 0);

        if(carConfig == null)
            carConfig = new CarCustomization(selectedCar.customCarIndex);
        // Forces the chassis prefab to the selected car whatever the file held, so the slot and
        // the built body agree.
        carConfig.parts[(int)PartType.SKIN_CHASSIS].prefabIdx = selectedCar.customCarIndex;

        // partOverride is null, so the chassis prefab must exist; its skin goes on the "mesh"
        // child, material slot 0.
        Transform carStructure = SetupCustomPart(carConfig, partCarChassis, "", carConfig.parts[(int)PartType.SKIN_CHASSIS],
            null, "mesh", 0, null, useHighRes, false, null);
        Transform chassisDummy = carStructure.Find("mesh");
        // Headlights are attached relative to the chassis mesh: with no headlight prefab
        // (prefabIdx below 0) the mesh itself becomes the part, and its material slot 1 receives
        // the headlights skin.
        SetupCustomPart(carConfig, partHeadlights, selectedCar.customCarIndex.ToString(), carConfig.parts[(int)PartType.HEADLIGHTS], chassisDummy, null, 1, null, useHighRes, false, null);

        if(!useHighRes) {
            Transform cameraLook = ((GameObject)GameObject.Instantiate(ResourcesEx.Load ("Race/Prefabs/cameraLook"))).transform;
            Transform cameraPos = ((GameObject)GameObject.Instantiate(ResourcesEx.Load ("Race/Prefabs/cameraPos"))).transform;

            // Local positions are read before reparenting because assigning Transform.parent keeps
            // world position; restoring them afterwards places the anchors relative to the car as
            // authored in their prefabs.
            Vector3 cameraLookPos = cameraLook.localPosition;
            Vector3 cameraPosPos = cameraPos.localPosition;

            cameraLook.name = "cameraLook";
            cameraPos.name = "cameraPos";
            cameraLook.parent = carStructure;
            cameraPos.parent = carStructure;
            cameraLook.localPosition = cameraLookPos;
            cameraPos.localPosition = cameraPosPos;
        }

        // The front-left wheel is built first, and its renderer's material instance is passed as
        // overrideMaterial to the other three, which then skip path-based loading and share that
        // one material.
        Transform wheel_0 = SetupCustomPart(carConfig, partWheel, "", carConfig.parts[(int)PartType.WHEEL], null, null, 0, carStructure.Find("wheel_fl"), useHighRes, false, null);
        Material wheelMaterial = wheel_0.gameObject.renderer.material;
        Transform wheel_1 = SetupCustomPart(carConfig, partWheel, "", carConfig.parts[(int)PartType.WHEEL],  null, null, 0, carStructure.Find("wheel_fr"), useHighRes, false, wheelMaterial);
        // Right-side wheels are mirrored by a 180 degree turn about Y.
        wheel_1.localEulerAngles = new Vector3(0, 180, 0);
        Transform wheel_2 = SetupCustomPart(carConfig, partWheel, "", carConfig.parts[(int)PartType.WHEEL],  null, null, 0, carStructure.Find("wheel_bl"), useHighRes, false, wheelMaterial);
        Transform wheel_3 = SetupCustomPart(carConfig, partWheel, "", carConfig.parts[(int)PartType.WHEEL],  null, null, 0, carStructure.Find("wheel_br"), useHighRes, false, wheelMaterial);
        wheel_3.localEulerAngles = new Vector3(0, 180, 0);

        // The spoiler dummy is named from defaultIdx when it is 0 or more, else from prefabIdx,
        // e.g. defaultIdx 2 selects child "airleron_2".
        if(carConfig.parts[(int)PartType.AIRLERON] != null) {
            if(carConfig.parts[(int)PartType.AIRLERON].defaultIdx < 0)
                SetupCustomPart(carConfig, partAirleron, selectedCar.customCarIndex + "_", carConfig.parts[(int)PartType.AIRLERON], null, null, 0, carStructure.Find("airleron_" + carConfig.parts[(int)PartType.AIRLERON].prefabIdx), useHighRes, removeDummies, null);
            else
                SetupCustomPart(carConfig, partAirleron, selectedCar.customCarIndex + "_", carConfig.parts[(int)PartType.AIRLERON], null, null, 0, carStructure.Find("airleron_" + carConfig.parts[(int)PartType.AIRLERON].defaultIdx), useHighRes, removeDummies, null);
        }

        // Front engine and exhaust are optional: a null slot simply leaves the car without them.
        if(carConfig.parts[(int)PartType.FRONT_ENGINE] != null)
            SetupCustomPart(carConfig, partFrontEngine, "", carConfig.parts[(int)PartType.FRONT_ENGINE], null, null, 0, carStructure.Find("engine_front_" + carConfig.parts[(int)PartType.FRONT_ENGINE].prefabIdx), useHighRes, removeDummies, null);
        if(carConfig.parts[(int)PartType.EXHAUST_PIPES] != null)
            SetupCustomPart(carConfig, partExhaustPipes, selectedCar.customCarIndex.ToString(), carConfig.parts[(int)PartType.EXHAUST_PIPES], null, null, 0, carStructure.Find("exhaust"), useHighRes, removeDummies, null);

        // Replaces the "(Clone)" name that Instantiate gives the chassis.
        carStructure.name = "PlayerCar";
        carStructure.GetComponent<PlayerCarController>().SetupWheels(false);

        //Physics issues at the ride: disable physics until the ride starts
        if(useHighRes)
            carStructure.GetComponent<PlayerCarController>().rBody.isKinematic = true;

        // customCar must be set before RemoveEmptyPartDummies, which uses it as the search root.
        carConfig.customCar = carStructure;

        if(removeDummies)
            RemoveEmptyPartDummies(carConfig);

        return carConfig;
    }

    /// <summary>
    /// -Removes all child objects in this game object with a certain name. It automaticaly removes only the game objects with an empty child list, in order to not destroy the active custom car parts.
    /// -It only used it when the car is fully assembled.
    /// -This code removes the airleron and engine dummies. Retrieved from the original car example
    /// </summary>
    public static void RemoveEmptyPartDummies(CarCustomization carConfig) {
        // Scans direct children of customCar whose names contain a spoiler or engine prefix; a
        // child not named as a clone and with no children of its own is an unused dummy and is
        // destroyed. Object.Destroy takes effect at the end of the frame, so child indices stay
        // stable during the loop, and the break makes a child that matches two prefixes get
        // destroyed once.
        Transform carStructure = carConfig.customCar;
        string[] searchPartNames = new string[] {CustomCarUtils.partAirleron, CustomCarUtils.partFrontEngine, CustomCarUtils.partBackEngine};
        for(int i = 0; i < carStructure.GetChildCount(); i++) {
            for(int j = 0; j < searchPartNames.Length; j++) {
                if(carStructure.GetChild(i).name.Contains(searchPartNames[j])) {
                    if(!carStructure.GetChild(i).name.Contains("(Clone)")) {
                        if(carStructure.GetChild(i).GetChildCount() == 0) {
                            Object.Destroy(carStructure.GetChild(i).gameObject);
                            break; //order matters
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// -It instantiates the prefab of carParts[partPrefab].prefabIdx or use the partOverride Transform if it can't find the prefab part.
    /// -Then this method adds the skin material and texture files based of .skinIdx value or uses a material override on the renderer.
    ///  Currently, the textures aren't replaceable, only the material is replaceable.
    /// -Then if a car dummy is found the code instantiates it as a parent.
    /// -Retrieved from the original example.
    /// </summary>
    public static Transform SetupCustomPart(CarCustomization carCfg, string partBaseName, string skinPrefix, CarPart partInfo, Transform partOverride, string rendererName, int targetMaterialIdx, Transform partDummy, 
                                           bool useHighResSkin, bool removeDummy, Material overrideMaterial) {
        // customPart stays null unless a prefab is instantiated; otherwise partOverride becomes
        // the target of the skin step.
        Transform customPart = null;
        if(partInfo.prefabIdx >= 0) {
            GameObject prefabPart;
            // Paths sit under Race/Prefabs/PlayerCars/: a default spoiler with prefabIdx 2 loads
            // "airleron_car2_default"; an exhaust with prefabIdx 1 on selected car 3 loads
            // "exhaust_3_1"; anything else, e.g. a wheel with prefabIdx 0, loads "wheel_0".
            if(partInfo.type == PartType.AIRLERON && partInfo.defaultIdx >= 0) {
                prefabPart = ResourcesEx.Load (CustomCarUtils.pathPrefabsCustomParts + partBaseName + "car" + partInfo.prefabIdx + "_default") as GameObject;
            }
            else if(partInfo.type == PartType.EXHAUST_PIPES) {
                prefabPart = ResourcesEx.Load (CustomCarUtils.pathPrefabsCustomParts + partBaseName + CustomCarManager.selectedCar.customCarIndex + "_" + partInfo.prefabIdx) as GameObject;
            }
            else {
                prefabPart = ResourcesEx.Load (CustomCarUtils.pathPrefabsCustomParts + partBaseName + partInfo.prefabIdx) as GameObject;
            }

            customPart = ((GameObject)GameObject.Instantiate(prefabPart)).transform;

            // Without a dummy the instance stays unparented where Instantiate put it.
            if(partDummy != null) {
                if(removeDummy) {
                    // The part takes the dummy's place under the dummy's parent, keeping its
                    // prefab scale because reparenting rescales to preserve world scale, and the
                    // dummy itself is destroyed.
                    Vector3 newPartScale = customPart.localScale;
                    customPart.parent = partDummy.parent;
                    customPart.localPosition = partDummy.localPosition;
                    customPart.localScale = newPartScale;
                    Object.Destroy(partDummy.gameObject);

                    // Then every direct child of the car root whose name contains this part prefix
                    // and is not a "(Clone)" instance is destroyed, clearing the other dummies of
                    // the same kind so only the chosen part remains.
                    Transform root = customPart.parent.root;
                    for(int j = 0; j < root.GetChildCount(); j++) {
                        if(root.GetChild(j).name.Contains(partBaseName)) {
                            if(!root.GetChild(j).name.Contains("(Clone)")) {
                                Object.Destroy(root.GetChild(j).gameObject);
                            }
                        }
                    }
                }
                else {
                    // Otherwise the part becomes a child of the dummy at its origin, with the
                    // scale saved before reparenting restored.
                    Vector3 newPartScale = customPart.localScale;
                    customPart.parent = partDummy;
                    customPart.localPosition = Vector3.zero;
                    customPart.localRotation = customPart.rotation;
                    customPart.localScale = newPartScale;
                }
            }
        }
        if(customPart == null)
            customPart = partOverride;

        // A negative skinIdx leaves the part's prefab materials untouched.
        if(partInfo.skinIdx >= 0)
        {
            // An override material replaces material slot 0 of the part's own renderer, or of the
            // named child's renderer; targetMaterialIdx is not used on this path.
            if(overrideMaterial != null) {
                if(rendererName == null) {
                    customPart.renderer.material = overrideMaterial;
                }
                else {
                    Transform partRendererSearch = customPart.Find(rendererName);
                    partRendererSearch.renderer.material = overrideMaterial;
                }
            }
            else {
                string texturePath = null, materialPath = null;
                Material materialFileLoaded = null;

                // Material path is partBaseName + "mat" under the chosen root, e.g.
                // MyCar/Materials/PlayerCars/car_mat. A high-res chassis with prefabIdx 2 and
                // skinIdx 1 gets MyCar/Textures/parts/car_2_diffuse_1, or .../HD/car_2_diffuse_1
                // when Globals.resType is "HD" in any letter case.
                if(useHighResSkin) {
                    materialPath = CustomCarUtils.highResMaterialsPath + partBaseName + "mat";
                    // A default spoiler uses defaultIdx as its index: skinPrefix "3_", defaultIdx
                    // 2 and skinIdx 1 give airleron_3_2_diffuse_1.
                    if(partInfo.type == PartType.AIRLERON && partInfo.defaultIdx >= 0) {
                        if(Globals.resType.ToUpper() == "HD") {
                            texturePath = pathPartsSkinsHigh + "HD/" + partBaseName + skinPrefix + partInfo.defaultIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                        else {
                            texturePath = pathPartsSkinsHigh + partBaseName + skinPrefix + partInfo.defaultIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                    }
                    else if(partInfo.type == PartType.EXHAUST_PIPES)
                        texturePath = pathPartsSkinsHigh + partBaseName + "diffuse_" + partInfo.prefabIdx;
                    else if(partInfo.prefabIdx >= 0) {
                        if(Globals.resType.ToUpper() == "HD") {
                            texturePath = pathPartsSkinsHigh + "HD/" + partBaseName + skinPrefix + partInfo.prefabIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                        else {
                            texturePath = pathPartsSkinsHigh + partBaseName + skinPrefix + partInfo.prefabIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                    }
                    else if(partInfo.type == PartType.HEADLIGHTS)
                        texturePath = pathPartsSkinsHigh + (partBaseName + skinPrefix) + "_diffuse_" + partInfo.skinIdx;
                    else {
                        if(Globals.resType.ToUpper() == "HD") {
                            texturePath = pathPartsSkinsHigh + "HD/" + partBaseName + skinPrefix + "_diffuse_" + partInfo.skinIdx;
                        }
                        else {
                            texturePath = pathPartsSkinsHigh + partBaseName + skinPrefix + "_diffuse_" + partInfo.skinIdx;
                        }
                    }
                }
                else {
                    // Low-res mirrors the high-res branch under the Race folders, but only the
                    // chassis (partBaseName equal to partCarChassis) uses the HD subfolder.
                    materialPath = lowResMaterialsPath + partBaseName + "mat";
                    if(partInfo.type == PartType.AIRLERON && partInfo.defaultIdx >= 0) {
                        texturePath = pathPartsSkinsLow + partBaseName + skinPrefix + partInfo.defaultIdx + "_diffuse_" + partInfo.skinIdx;
                    }
                    else if(partInfo.type == PartType.EXHAUST_PIPES)
                        texturePath = pathPartsSkinsLow + partBaseName + "diffuse_" + partInfo.prefabIdx;
                    else if(partInfo.prefabIdx >= 0) {
                        if(partBaseName == partCarChassis && Globals.resType.ToUpper() == "HD") {
                            texturePath = pathPartsSkinsLow + "HD/" + partBaseName + skinPrefix + partInfo.prefabIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                        else {
                            texturePath = pathPartsSkinsLow + partBaseName + skinPrefix + partInfo.prefabIdx + "_diffuse_" + partInfo.skinIdx;
                        }
                    }
                    else if(partInfo.type == PartType.HEADLIGHTS)
                        texturePath = pathPartsSkinsLow + (partBaseName + skinPrefix) + "_diffuse_" + partInfo.skinIdx;
                    else {
                        if(partBaseName == partCarChassis && Globals.resType.ToUpper() == "HD") {
                            texturePath = pathPartsSkinsLow + "HD/" + partBaseName + skinPrefix + "_diffuse_" + partInfo.skinIdx;
                        }
                        else {
                            texturePath = pathPartsSkinsLow + partBaseName + skinPrefix + "_diffuse_" + partInfo.skinIdx;
                        }
                    }
                }

                // The material is optional: when none loads, the texture below goes onto the
                // renderer's existing material.
                materialFileLoaded = Resources.Load(materialPath, typeof(Material)) as Material;

                Texture2D partTexture = ResourcesEx.Load (texturePath) as Texture2D;

                // rendererName picks a child by name (the chassis uses "mesh"); null means the
                // part's own renderer.
                Renderer materialRenderer = null;
                if(rendererName == null) {
                    materialRenderer = customPart.renderer;
                }
                else {
                    Transform partRendererChild = customPart.Find(rendererName);
                    materialRenderer = partRendererChild.renderer;
                }
                if(materialFileLoaded != null) {
                    // Slot 0 or below replaces the single material; a higher slot edits the array
                    // returned by Renderer.materials, which is a copy and must be assigned back
                    // for the change to take.
                    if(targetMaterialIdx <= 0) {
                        materialRenderer.material = materialFileLoaded;
                    }
                    else {
                        Material[] materialArray = materialRenderer.materials;
                        materialArray[targetMaterialIdx] = materialFileLoaded;
                        materialRenderer.materials = materialArray;
                    }
                }
                // The texture is applied after any material swap so it lands on the material now
                // in that slot.
                if(targetMaterialIdx <= 0) {
                    materialRenderer.material.mainTexture = partTexture;
                }
                else {
                    Material[] materialArray = materialRenderer.materials;
                    materialArray[targetMaterialIdx].mainTexture = partTexture;
                    materialRenderer.materials = materialArray;
                }
            }
        }
        return customPart;
    }


    /// <summary>
    /// This method updates a part of the custom car: when you buy a car part and apply it to the car, it communicates directly to this method
    /// in order to update the car visuals and invoke the SetupCustomPart to  instantiate the part into the car
    /// </summary>
    public static void UpdateCustomPartOnCar(CarCustomization carConfig, CarPart newPart, bool removePart) {
        // Works on an already built car (carConfig.customCar set) and always uses the high-res
        // texture folder. Paths use the globally selected car's index, so carConfig must belong to
        // that car. With removePart true the part's visual is destroyed and its slot cleared at
        // the end.
        int customCarIndex = CustomCarManager.selectedCar.customCarIndex;

        switch(newPart.type) {
            // A chassis skin change only swaps the diffuse texture on the "mesh" renderer; e.g.
            // car 2 with skinIdx 3 loads MyCar/Textures/parts/car_2_diffuse_3, under HD/ for an HD
            // resType.
            case PartType.SKIN_CHASSIS:
                string chassisTexturePath = string.Empty;
                if(Globals.resType.ToUpper() == "HD") {
                    chassisTexturePath = pathPartsSkinsHigh + "HD/" + partCarChassis + customCarIndex + "_diffuse_" + newPart.skinIdx;
                }
                else {
                    chassisTexturePath = pathPartsSkinsHigh + partCarChassis + customCarIndex + "_diffuse_" + newPart.skinIdx;
                }

                Transform carChassis = carConfig.customCar.Find("mesh");
                Texture2D chassisTexture = ResourcesEx.Load (chassisTexturePath) as Texture2D;
                carChassis.renderer.material.mainTexture = chassisTexture;

                if(carConfig.parts[(int)PartType.AIRLERON] != null) {//Fix: custom cars without airleron. This avoid the error that this line caused before
                    carConfig.parts[(int)newPart.type] = newPart;
                }

                break;
            case PartType.HEADLIGHTS:
                string headlightsTexturePath = string.Empty;
                // Headlights live in material slot 1 of the chassis mesh, matching how
                // CreateCustomCarFromConfig built them.
                headlightsTexturePath = pathPartsSkinsHigh + partHeadlights + customCarIndex + "_diffuse_" + newPart.skinIdx;

                Transform chassisDummy = carConfig.customCar.Find("mesh");
                Texture2D headlightsTexture = ResourcesEx.Load (headlightsTexturePath) as Texture2D;
                chassisDummy.renderer.materials[1].mainTexture = headlightsTexture;

                carConfig.parts[(int)newPart.type] = newPart;
                break;
            case PartType.FRONT_ENGINE:
                // The engine to remove is found through the stored part's prefabIdx, or the new
                // one when none is stored; its first child, the mounted engine, is destroyed
                // before the new engine goes under the dummy named by the new prefabIdx.
                string sourceDummy = null;
                if(carConfig.parts[(int)newPart.type] != null)
                    sourceDummy = "engine_front_" + carConfig.parts[(int)newPart.type].prefabIdx;
                else
                    sourceDummy = "engine_front_" + newPart.prefabIdx;

                Transform dummyPart = carConfig.customCar.Find(sourceDummy);
                if(dummyPart.GetChildCount() > 0) {
                    Object.Destroy(dummyPart.GetChild(0).gameObject);
                }
                if(!removePart) {
                    SetupCustomPart(carConfig, partFrontEngine, "", newPart, null, null, 0, carConfig.customCar.Find("engine_front_" + newPart.prefabIdx), true, false, null);
                }
                break;
            case PartType.EXHAUST_PIPES:
                // Exhaust uses one fixed dummy named "exhaust", whose first child is the mounted
                // pipes.
                Transform dummyPart2 = carConfig.customCar.Find("exhaust");
                if(dummyPart2.GetChildCount() > 0) {
                    Object.Destroy(dummyPart2.GetChild(0).gameObject);
                }
                if(!removePart) {
                    SetupCustomPart(carConfig, partExhaustPipes, customCarIndex.ToString(), newPart, null, null, 0, carConfig.customCar.Find("exhaust"), true, false, null);
                }
                break;
            case PartType.WHEEL: 
                // Only the texture changes, not the wheel model: the first Renderer under the
                // front-left dummy gets e.g. wheel_0_diffuse_2 for prefabIdx 0 and skinIdx 2. At
                // build time the other three wheels were given the front-left wheel's material
                // instance, which is how one change can show on all four.
                Transform wheelDummy_FrontLeft = carConfig.customCar.Find("wheel_fl");

                string wheelPathTexture = pathPartsSkinsHigh + partWheel + newPart.prefabIdx + "_diffuse_" + newPart.skinIdx;
                Texture2D wheelTexture = ResourcesEx.Load (wheelPathTexture) as Texture2D;

                wheelDummy_FrontLeft.GetComponentInChildren<Renderer>().material.mainTexture =  wheelTexture;
                break;
            case PartType.AIRLERON:
                string lostPart = null;
                // The dummy of the spoiler being replaced (or, with none stored, of the new one) is
                // found the same way it was chosen when built: default index if present, else prefab index.
                if(carConfig.parts[(int)newPart.type] != null) {
                    if(carConfig.parts[(int)newPart.type].defaultIdx >= 0) {
                        lostPart = "airleron_" + carConfig.parts[(int)newPart.type].defaultIdx;
                    }
                    else {
                        lostPart = "airleron_" + carConfig.parts[(int)newPart.type].prefabIdx;
                    }
                }
                else {
                    lostPart = "airleron_" + (newPart.defaultIdx >= 0 ? newPart.defaultIdx : newPart.prefabIdx);
                }
                Transform lostDummyPart = carConfig.customCar.Find(lostPart);
                if(lostDummyPart.GetChildCount() > 0)
                    Object.Destroy(lostDummyPart.GetChild(0).gameObject);
                if(!removePart) {
                    // The new spoiler is mounted under the dummy chosen by the same
                    // defaultIdx-else-prefabIdx rule.
                    if(newPart.defaultIdx < 0)
                        SetupCustomPart(carConfig, partAirleron, customCarIndex + "_", newPart, null, null, 0, carConfig.customCar.Find("airleron_" + newPart.prefabIdx), true, false, null);
                    else
                        SetupCustomPart(carConfig, partAirleron, customCarIndex + "_", newPart, null, null, 0, carConfig.customCar.Find("airleron_" + newPart.defaultIdx), true, false, null);
                }
                break;
        }

        // This assignment decides the stored slot for every type, including the chassis case
        // above.
        if(removePart)
            carConfig.parts[((int)newPart.type)] = null;
        else
            carConfig.parts[((int)newPart.type)] = newPart;
        
        // Frees resources no longer referenced, such as textures replaced above.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// This methods saves the current custom car properties to a .cfg file into the persistentDataPath folder. It deletes the lost parts from the car
    /// </summary>
    public static void SaveCarConfig(CarCustomization srcCarConfig, string carConfig)
    {
        // Writes persistentDataPath/customcars/ + prefix + customCarId, replacing any existing
        // file. Any exception, such as an I/O error, is caught and ignored, so the caller gets no
        // sign of failure.
        try
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/customcars/");
            using (FileStream fs = new FileStream(Application.persistentDataPath + "/customcars/" + carConfig + srcCarConfig.customCarId, FileMode.Create)) {
                
                //Fix for lost parts: it only saves the equipped ones
                int equippedPartsLength = 0;
                // The count is taken first because it is written before the parts; only non-null
                // slots are counted and written, so the reader's loop count matches.
                for(int i = 0; i < srcCarConfig.parts.Length; i++) {
                    if(srcCarConfig.parts[i] != null) {
                        equippedPartsLength++;
                    }
                }
                                
                using (BinaryWriter bw = new BinaryWriter(fs)) {
                    // Layout: format version, part count, car id, then for each part id, type as
                    // int, prefabIdx, skinIdx, iconName as a length-prefixed BinaryWriter string,
                    // and defaultIdx; LoadCarConfig_CurrentVersion reads the same order.
                    bw.Write(Globals.carSavesFormatVersion);
                    bw.Write(equippedPartsLength);
                    bw.Write(srcCarConfig.customCarId);
                    for(int i = 0; i < srcCarConfig.parts.Length; i++) {
                        if(srcCarConfig.parts[i] != null) {
                            bw.Write(srcCarConfig.parts[i].id);
                            bw.Write((int)srcCarConfig.parts[i].type);
                            bw.Write(srcCarConfig.parts[i].prefabIdx);
                            bw.Write(srcCarConfig.parts[i].skinIdx);
                            bw.Write(srcCarConfig.parts[i].iconName);
                            bw.Write(srcCarConfig.parts[i].defaultIdx);
                        }
                    }
                    bw.Close();
                }
                fs.Close();
            }
        }
        catch(System.Exception)
        {
        }
    }

    /// <summary>
    /// This methods gets all parts within a .cfg file and parses them to a CarCustomization object
    /// </summary>
    public static CarCustomization LoadCarConfig(int customCarIdx, string carConfigString)
    {        
		
        // Returns null when the file is missing or any read fails; otherwise the parts read from
        // the file, with slots absent from it left null.
        CarCustomization c = new CarCustomization();
        int fileverCheck;

        try
        {
            // The file name joins the prefix and customCarIdx, e.g. favorite_customCar2 for
            // favoriteCarConfigName and index 2.
            if(!File.Exists(Application.persistentDataPath + "/customcars/" + carConfigString + customCarIdx)) {
                return null;
            }
            
            using (FileStream fs = new FileStream(Application.persistentDataPath + "/customcars/" + carConfigString + customCarIdx, FileMode.Open)) {
                using (BinaryReader reader = new BinaryReader(fs)) {
					
                    // The first int decides the layout: at least carSavesFormatVersion means a
                    // current file, anything below means an older layout.
                    fileverCheck = reader.ReadInt32();
                    if(fileverCheck < Globals.carSavesFormatVersion) {
                        //less than 1000 means that this is an old save, that means the version wasn't written first at the time, but instead the HeadLights element count in the begining - this is always less than 1000
                        //that means in order to read the rest of the data we have to set the position to be start of the file, and read in a different order
                        if(fileverCheck < 1000) fileverCheck = 0;
                        // Only value 0 has a reader; an older value of 1000 or more matches no
                        // case and leaves c with no parts read.
                        switch(fileverCheck) {
                            case 0:
                                LoadCarConfig_NoVersionTag(c, reader);
                                break;
                        }
                    }
                    else {
                        LoadCarConfig_CurrentVersion(c, reader);
                    }
                    reader.Close();
                }
                fs.Close();
            }
        }
        catch(System.Exception)
        {
            return null;
        }

        c.DebugPrint();

        return c;
    }

    /// <summary>
    /// Expects the reader just past the version int. Each part goes into the slot of its type, so a
    /// later duplicate type replaces an earlier one.
    /// </summary>
    public static void LoadCarConfig_CurrentVersion(CarCustomization carConfig, BinaryReader reader)
    {
        int partCount = reader.ReadInt32();
        carConfig.customCarId = reader.ReadInt32(); //was FleetCar
        for(int i = 0; i < partCount; i++) {
            CarPart part = new CarPart();
            part.id = reader.ReadInt32();
            part.type = (PartType)reader.ReadInt32();
            part.prefabIdx = reader.ReadInt32();
            part.skinIdx = reader.ReadInt32();
            part.iconName = reader.ReadString();
            part.defaultIdx = reader.ReadInt32();
            carConfig.parts[(int)part.type] = part;
        }
    }

    /// <summary>
    /// Reads the unversioned layout: count, car id, then the same per-part fields as current files,
    /// with three part types remapped to their current enum values. After the rewind, the first
    /// int, already consumed as a version, is read again as the part count.
    /// </summary>
    public static void LoadCarConfig_NoVersionTag(CarCustomization carConfig, BinaryReader reader)
    {
        //no version info here, read in a compatible order
        reader.BaseStream.Position = 0;
        int partCount = reader.ReadInt32();
        carConfig.customCarId = reader.ReadInt32(); //was FleetCar
        for(int i = 0; i < partCount; i++) {
            CarPart part = new CarPart();
            part.id = reader.ReadInt32();
            part.type = (PartType)reader.ReadInt32();
            // Stored HEADLIGHTS, EXHAUST_PIPES and AIRLERON values move to the next enum value,
            // and ids are shifted by the part list's count of that type, e.g. a stored HEADLIGHTS
            // id 2 with 4 headlights listed becomes id 6 of the next type.
            if(part.type == PartType.HEADLIGHTS) {//fixing changed types so carCfg can load the old values
                part.type = (PartType)((int)part.type + 1);
                part.id += PartsListData.GetPartTypeCount(PartType.HEADLIGHTS);
            }
            else if(part.type == PartType.EXHAUST_PIPES) {
                part.type = (PartType)((int)part.type + 1);
                part.id += PartsListData.GetPartTypeCount(PartType.EXHAUST_PIPES) + 1;//1 because it existed GEARBOX which doesn't exist anymore
            }
            else if(part.type == PartType.AIRLERON) {
                part.type = (PartType)((int)part.type + 1);
                part.id += PartsListData.GetPartTypeCount(PartType.AIRLERON);
            }
            part.prefabIdx = reader.ReadInt32();
            part.skinIdx = reader.ReadInt32();
            part.iconName = reader.ReadString();
            part.defaultIdx = reader.ReadInt32();
            carConfig.parts[(int)part.type] = part;
        }

        //in NoVersionTag there were no possibility to change them, so fix them by defaults
        carConfig.parts[(int)PartType.HEADLIGHTS] = PartsListData.defaultParts[(int)PartType.HEADLIGHTS];//headlights
    }
}
