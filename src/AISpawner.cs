/*
 * Builds a race when the scene starts. It picks which route alternatives are used, rebuilds every
 * waypoint path from them, places the player's custom car and the AI cars on spawn points, and
 * wires the cars into the camera, the race position list and engine sounds. Start does all of this
 * in one pass. Path rebuilding comes first because it shifts the start waypoint index that every
 * car then receives. AI models come from a pool of the first four prefabs plus one extra picked
 * from the player's car index, and each model is removed from the pool once used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AISpawner : MonoBehaviour
{
    /// <summary>
    /// Each entry is a parent whose child transforms are spawn points and which carries a SpawnSet
    /// component. Only entry 0 is used; Start destroys all sets at the end.
    /// </summary>
    public Transform[] spawnPointsSets;
	/// <summary>
	/// The same index is used in carShadowPrefabNames, so both arrays must be ordered alike and the
	/// names array must be at least as long.
	/// </summary>
	public GameObject[] AIPrefabs;
    public string[] carShadowPrefabNames = 
    {
        "CarShadow_mcqueen", 
        "CarShadow_francesco", 
        "CarShadow_nigel", 
        "CarShadow_corvette", 
        "CarShadow_shu", 
        "CarShadow_max", 
        "CarShadow_raoul", 
        "CarShadow_carla"
    };

    public Camera playerCamera;

    public PathContainer[] paths;
    /// <summary>
    /// Read in blocks of paths.Length entries: entry i + j of a block is the detour for path j.
    /// </summary>
    public PathAlternative[] alternatives;
	
    void Start()
    {
        if (spawnPointsSets == null)
            return;
		
        int spawnSetIdx = 0;
        // GetComponentsInChildren also returns the set's own transform. The loop below overwrites
        // that entry with the last one, so from here on only the first Length-1 entries are used
        // as spawn points.
        Transform[] spawnPoints = spawnPointsSets[spawnSetIdx].GetComponentsInChildren<Transform>();
        // https://forum.unity3d.com/threads/getcomponentsinchildren-also-gets-parent.79658/#post-10236685
        for (int i = 0; i < spawnPoints.Length-1; i++)
        {
            if (spawnPoints[i] == spawnPointsSets[spawnSetIdx])
            {
                spawnPoints[i] = spawnPoints[spawnPoints.Length-1];
            }
        }
        SpawnSet spawnSet = spawnPointsSets[spawnSetIdx].GetComponent<SpawnSet>();
        // Waypoint where cars start. It is shifted below when detours taken before it change how
        // many waypoints come first.
        int startWaypointIdx = spawnSet.pathStartIdx;
        int startWaypointIdxOffset = 0;

        int numAlternativesPerRoute = alternatives.Length / paths.Length;
        List<Transform>[] listOfWaypoints = new List<Transform>[paths.Length];
        for (int i = 0; i < paths.Length; i++)
            listOfWaypoints[i] = new List<Transform>();

        // Waypoint index on the main paths where copying resumes after the last taken detour.
        int continueForwardIndex = 0;
        for (int i = 0; i < alternatives.Length; i += paths.Length)
        {
            // Each block is taken with a 50% chance, since the int Range yields 0 to 99.
            if (UnityEngine.Random.Range(0, 100) >= 50)
            {
                for (int j = 0; j < paths.Length; j++)
                {
                    // Copy the main-path stretch from the previous detour's end to this detour's
                    // start, then copy the detour itself.
                    if (continueForwardIndex < alternatives[i + j].startIndex)
                    {
                        listOfWaypoints[j].AddRange(paths[j].waypoints.GetRange(continueForwardIndex, alternatives[i + j].startIndex - continueForwardIndex));
                    }
                    listOfWaypoints[j].AddRange(alternatives[i + j].waypoints);
                }

                // A taken detour before the start point changes its index. Example: 5 detour
                // waypoints replacing startIndex 10 up to continueIndex 13 add 5 - 3 = 2 to the
                // start index.
                if (alternatives[i].startIndex < startWaypointIdx)
                {
                    startWaypointIdxOffset += alternatives[i].waypoints.Count - (alternatives[i].continueIndex - alternatives[i].startIndex);
                }

                // The resume point comes from the block's first entry and is used for every path.
                continueForwardIndex = alternatives[i].continueIndex;

                // A taken detour switches on its obstacles and destroys the ones it replaces. A
                // skipped block instead destroys its obstacles and all of its detour objects.
                foreach (GameObject g in alternatives[i].activateObstacles)
                {
                    g.SetActiveRecursively(true);
                }
                foreach (GameObject g in alternatives[i].deactivateObstacles)
                {
                    GameObject.Destroy(g);
                }
            }
            else
            {
                foreach (GameObject g in alternatives[i].activateObstacles)
                {
                    GameObject.Destroy(g);
                }
                for (int j = 0; j < paths.Length; j++)
                {
                    GameObject.Destroy(alternatives[i + j].gameObject);
                }
            }
        }

        startWaypointIdx += startWaypointIdxOffset;

        // Append the rest of each main path, swap the rebuilt list in, and rebuild the smoothed
        // path from it.
        for (int i = 0; i < paths.Length; i++)
        {
            if (continueForwardIndex < paths[i].waypoints.Count)
            {
                listOfWaypoints[i].AddRange(paths[i].waypoints.GetRange(continueForwardIndex, paths[i].waypoints.Count - continueForwardIndex));
            }
            paths[i].waypoints.Clear();
            paths[i].waypoints = listOfWaypoints[i];
            paths[i].SetupSmoothPath();
        }

        // The int Range excludes its upper bound, so the player gets one of the first Length-1
        // spawn points.
        int idx = UnityEngine.Random.Range(0, spawnPoints.Length-1);
        if (CustomCarManager.selectedCar == null)
        {
            CustomCarManager.selectedCar = Menu3D.myCarsSlotInfo.getDefaultCar();
        }

        String customData;
        // Favorite cars are built from a different saved configuration name.
        if (CustomCarManager.selectedCar.isFavorite)
        {            
            customData = CustomCarUtils.favoriteCarConfigName;
        }
        else
        {            
            customData = CustomCarUtils.carConfigName;
        }        
        CarCustomization playerCarCustom = CustomCarUtils.CreateCustomCarFromConfig(CustomCarManager.selectedCar, false, true, customData);        
        playerCarCustom.customCar.position = spawnPoints[idx].position;
        playerCarCustom.customCar.rotation = spawnPoints[idx].rotation;
        // The player car uses the same controller type as the AI cars but receives every path,
        // while each AI car gets only one.
        AICarController playerCarController = playerCarCustom.customCar.GetComponent<AICarController>();
        playerCarController.waypointStartIdx = startWaypointIdx;
        playerCarController.SetupShadowCaster("CarShadow_playerCar" + CustomCarManager.selectedCar.customCarIndex);
        playerCarController.waypointPaths.Clear();
        for (int j = 0; j < paths.Length; j++)
        {
            playerCarController.waypointPaths.Add(paths[j]);
        }

        // Setting up the camera		
        CameraFollow camFol = playerCamera.GetComponent<CameraFollow>();
        // The camera looks at, and follows, named child transforms of the player car.
        camFol.targetLook = playerCarCustom.customCar.FindChild("cameraLook");
        camFol.targetPosition = playerCarCustom.customCar.FindChild("cameraPos");
		
        // reset to original angle no twirling around stupid racing position cam drifting crap
        Vector3 resetVector = camFol.targetPosition.transform.position;
        // Move the camera straight to the follow point while keeping its current height, so
        // CameraFollow's smoothing starts from there.
        resetVector.y = camFol.transform.position.y;
        camFol.transform.position = resetVector;
		
		
		
        ArrayList availablePaths = new ArrayList(paths.Length); 
        ArrayList availableAICars = new ArrayList(AIPrefabs.Length); 
        var availableCarShadowPrefabs = new List<string>(5);
        // The pool starts with the first four prefabs, with their shadow names at matching
        // positions.
        for (int i = 0; i < 4; i++)
        { // Shared for all
            availableAICars.Add(AIPrefabs[i]);
            availableCarShadowPrefabs.Add(carShadowPrefabNames[i]);
        }
        int uniqueAICarIdx = 0;
        if (CustomCarManager.selectedCar.customCarIndex == 3) // Corvette
        { // Shu-Todoroki
            uniqueAICarIdx = UnityEngine.Random.Range(4, AIPrefabs.Length);
        }
        else
        { // Not corvette
            // Corvette always get [4] Shu-Todoroki
            int[] indexShifts = { 7, 5, -1, 6, 4 };
            int leftover = AIPrefabs.Length - 4;
            int rndOffset = UnityEngine.Random.Range(1, leftover);
            // The extra pick is 4 plus a shifted random offset, taken modulo the number of prefabs
            // past index 3. Example: with 8 prefabs, leftover is 4; car index 1 uses shift 7 and
            // rndOffset 1 to 3, so 8 to 10 modulo 4 gives prefab 4, 5 or 6. The table lookup needs
            // customCarIndex 1 to 5.
            uniqueAICarIdx = 4 + ((indexShifts[CustomCarManager.selectedCar.customCarIndex - 1] + rndOffset) % leftover);
        }
        availableAICars.Add(AIPrefabs[uniqueAICarIdx]);
        availableCarShadowPrefabs.Add(carShadowPrefabNames[uniqueAICarIdx]);

        for (int i = 0; i < spawnPoints.Length - 1; i++)
        {
            // Skip the player's spawn point.
            if (i == idx)
            {
                continue;
            }
            int randomAICarIdx = UnityEngine.Random.Range(0, availableAICars.Count);
            GameObject AICarPrefab = (GameObject)availableAICars[randomAICarIdx];
            GameObject AICar = (GameObject)GameObject.Instantiate(AICarPrefab, spawnPoints[i].position, spawnPoints[i].rotation);
            AICarController aiCarController = AICar.GetComponent<AICarController>();
            aiCarController.setDifficulty(Globals.selectedRaceDifficulty); // the car difficulty should be set after race difficulty is
            aiCarController.waypointStartIdx = startWaypointIdx;
            aiCarController.audioSrc.Stop();
            aiCarController.SetupShadowCaster(availableCarShadowPrefabs[randomAICarIdx]);
            aiCarController.engineSndEmitter = aiCarController.thisRenderer.gameObject.AddComponent<EngineSndEmitter>();
            EngineSndEmitter.registeredCars.Add(aiCarController);
            // When every path has been handed out, the index list is refilled, so a path repeats
            // only after all have been used.
            if (availablePaths.Count <= 0)
            {
                for (int j = 0; j < paths.Length; j++)
                {
                    availablePaths.Add(j);
                }
            }
            int randomPathIdx;
            // Points listed in SpawnPoints12 draw from the first half of the remaining path
            // indices and other points from the second half. Example: with 4 left the ranges are 0
            // to 1 and 2 to 3; with 1 left both give 0.
            if ( spawnSet.SpawnPoints12.Contains(spawnPoints[i].gameObject) )
            {
                randomPathIdx = UnityEngine.Random.Range(0, availablePaths.Count / 2);
            }
            else
            {
                randomPathIdx = UnityEngine.Random.Range(availablePaths.Count / 2, availablePaths.Count);
            }
            aiCarController.waypointPaths.Clear();
            aiCarController.waypointPaths.Add(paths[(int)availablePaths[randomPathIdx]]);
            aiCarController.usesCatchUp = true;
            aiCarController.carToWaitFor = playerCarController;
            // Removing the used path, prefab and shadow name at the same time keeps the prefab and
            // shadow lists aligned by index and stops two AI cars from sharing a model. The pool
            // holds five entries.
            availablePaths.RemoveAt(randomPathIdx);
            availableAICars.RemoveAt(randomAICarIdx);
            availableCarShadowPrefabs.RemoveAt(randomAICarIdx);

            // AI cars enter the race position list in spawn order, and the player is added after
            // all of them.
            GameManager.Instance.carsRacePositions.Add(aiCarController);
            aiCarController.sndEngineRev = ResourcesEx.Load("Race/Sounds/Fx/Engines/" + GenericCarController.sndEngineRevNames[UnityEngine.Random.Range(0, GenericCarController.sndEngineRevNames.Length)]) as AudioClip;
            if (Globals.soundFxOn)
            {
                aiCarController.StartCoroutine("StartEngineRev");
            }
        }

        // Put player in correct race position	        
        GameManager.Instance.carsRacePositions.Add(playerCarController);
        // The cast gives null when the player car's controller is not a PlayerCarController.
        GameManager.Instance.playerCar = playerCarController as PlayerCarController;
        GameManager.Instance.playerCar.EventWrongWay = GameManager.Instance.OnPlayerCarWrongWay;
        // Starting engine rev!
        if(Globals.soundFxOn)
        {
            playerCarController.audioSrc.Play();
            playerCarController.StartCoroutine("StartEngineRev");
        }
		
		

        // Remove the extra spawn point sets
		
        for (int i = 0; i < spawnPointsSets.Length; i++)
        {
            // Unused sets are destroyed through their parent object and the used set is destroyed
            // directly. Its child spawn points go with it, after their positions have already been
            // read above.
            if ( i != spawnSetIdx )
            {
                GameObject.Destroy(spawnPointsSets[i].gameObject.transform.parent.gameObject);
            }
            else
            {
                GameObject.Destroy(spawnPointsSets[i].gameObject);
            }
        }
    }
}
