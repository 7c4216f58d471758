/*
 * Turns the AI car controller into the player's car. Awake sets mass, suspension, AI tuning and
 * sound volumes before the base Awake runs, then spawns a pointer marker and loads the last
 * engine-rev clip. Each control update still runs the AI step. For the player car it then replaces
 * steering with device tilt, limited by a turn angle that shrinks with speed, and compares
 * waypoint distances to raise and clear a wrong-way event. A reset respawns the car on its path,
 * shows the pointer again and snaps the camera. Nitro loosens the speed limit on steering while it
 * is active.
 */
using UnityEngine;
using System.Collections;

public class PlayerCarController : AICarController {

    public delegate void OnWrongWayEvent(bool isEnabled);

    public static int layerStartSensor;
    protected float speedToAngleFactor;
    protected float newMaxTurnAngle;
    [HideInInspector]
    public Transform playerPointer;
    protected Vector3 pointerPos;
    [System.NonSerialized]
    public float pointerCarYOffset = 0.35f;
    [HideInInspector]
    public bool pointerVisible = true;
    public float limitSteerToSpeedRatio = 28;
    protected float overSteerFactor = 0;
    protected Vector3 newAccelDir = Vector3.zero;
    protected Vector3 currentAccelDir = Vector3.zero;
    protected Vector3 baseAccelDir = Vector3.zero;
    protected float deadzoneY = 0.16f;

    public bool wrongWayTriggered = false;
    public OnWrongWayEvent EventWrongWay = null;
    public float wrongWayTriggerDistance = 10;
    public float wrongWayResetDistance = 30;

    protected override void Awake() {
        layerStartSensor = LayerMask.NameToLayer("StartSensor");

        rigidbody.mass = 4000;
        // With a difficulty of 2 the cooldown is 5 + 2 * 1.5 = 8 seconds.
        nitroCooldownTime = 5f + Globals.selectedRaceDifficulty * 1.5f;
        wheelsSuspensionForce = 9200;

        isPlayerCar = true;
        maxAISpeed = 21;
        minSpeedRelativeToMaxTurn = 15;
        minSpeedRelativeToMidTurn = 20;
        maxTurnDifficulty = 0.75f;
        midTurnDifficulty = 0.35f;
        outOfDistanceThreshold = 0.1f;
        outOfDistanceRadiusFactor = 5.5f;

        limitSteerToSpeedRatio = 28;
        sndVolumes[SND_NOS_START] = 0.9f;
        sndVolumes[SND_NOS_MID] = 0.9f;
        sndVolumes[SND_NOS_END] = 0.9f;
        sndVolumes[SND_CRASH_HARD] = 1f;

        base.Awake();
        pickRandomPath = false;
        // This is the turn angle lost per unit of speed, equal to maxTurnAngle / 28 by default, as
        // maxTurnAngle stands after base.Awake.
        speedToAngleFactor = 1 / limitSteerToSpeedRatio * maxTurnAngle;

        string pointerPath = "Race/Prefabs/PlayerPointer";
        playerPointer = ((GameObject)Instantiate(ResourcesEx.Load(pointerPath))).transform;
        playerPointer.localScale = CARS_SCALE_FACTOR * Vector3.one;
        sndEngineRev = ResourcesEx.Load("Race/Sounds/Fx/Engines/" + sndEngineRevNames[sndEngineRevNames.Length - 1]) as AudioClip;
    }

    protected override void Start() {
        base.Start();
        // Downforce is 1.25 times the mass; with a mass of 4000 that gives -5000 on y.
        massForce = new Vector3(0, -rBody.mass * 1.25f, 0);

        // show pointer for 10 seconds, then blink it 3 times
        if (pointerVisible) {
            StartCoroutine("ShowHideCarPointer", 10f);
        }
    }

    bool nitroSoundPlayed = false;

    protected override IEnumerator NitroPreApply() {
        nitroSoundPlayed = false;
        // Adding the nitro's extra speed makes the steer limit shrink more slowly while nitro
        // runs. NitroPostApply subtracts the same amount, so the two calls must stay paired or the
        // ratio drifts.
        limitSteerToSpeedRatio += nitroExtraMaxSpeed;
        speedToAngleFactor = 1 / limitSteerToSpeedRatio * maxTurnAngle;
        return base.NitroPreApply();
    }

    protected override IEnumerator NitroPostApply() {
        limitSteerToSpeedRatio -= nitroExtraMaxSpeed;
        speedToAngleFactor = 1 / limitSteerToSpeedRatio * maxTurnAngle;

        return base.NitroPostApply();
    }

    protected override void CalculateInitialTorque() {
        if (!isPlayerCar) {
            base.CalculateInitialTorque();
            return;
        }
        // The player car starts at full throttle instead of using the base torque calculation.
        inputTorque = 1;
    }

    public void HidePlayerPointer() {
        // Both pointer coroutines are stopped before hiding, so a running blink cannot turn the
        // pointer back on.
        StopCoroutine("ShowHideCarPointer");
        StopCoroutine("BlinkCarPointer");

        pointerVisible = false;
        playerPointer.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// The pointer tracks the ground under the car while it is shown, then hides after timeVisible
    /// and three blinks. On one device model the animation is stopped and the pointer blinks nine
    /// times without the wait.
    /// </summary>
    public IEnumerator ShowHideCarPointer(float timeVisible) {
        pointerVisible = true;
        StartCoroutine("UpdatePlayerPointer");
        playerPointer.gameObject.SetActiveRecursively(true);

        if (DeviceInfo.isDeviceOfType("htc htc sensation z710e")) {
            playerPointer.GetChild(0).animation.Stop();
            yield return StartCoroutine("BlinkCarPointer", new float[] { 0.3f, 9 });
        }
        else {
            yield return new WaitForSeconds(timeVisible);
            yield return StartCoroutine("BlinkCarPointer", new float[] { 0.3f, 3 });
        }

        pointerVisible = false;
        playerPointer.gameObject.SetActiveRecursively(false);
        StopCoroutine("UpdatePlayerPointer");
    }

    /// <summary>
    /// Delay and count arrive packed in a float array because StartCoroutine by name passes a
    /// single argument. Each blink is two toggles, so a count of 3 gives six toggles over 1.8 s and
    /// ends in the state it started in.
    /// </summary>
    public IEnumerator BlinkCarPointer(float[] parameters) {
        float _blinkDelay = parameters[0];
        int blinkCount = (int)parameters[1];
        WaitForSeconds blinkWaitTime = new WaitForSeconds(_blinkDelay);

        for (int i = 0; i < blinkCount * 2; i++) {
            playerPointer.gameObject.SetActiveRecursively(!playerPointer.gameObject.active);
            yield return blinkWaitTime;
        }
    }

    /// <summary>
    /// Before the base lookup, the player car switches to the first path whose waypoint at the same
    /// lap-adjusted index lies within waypointRadius.
    /// </summary>
    public override void GetCurrentPathWaypoint() {
        if (isPlayerCar) {
            for (int i = 0; i < waypointPaths.Count; i++) {
                if ((waypointPaths[i][currentWaypointIdx - splineLapCount * currentPath.smoothAmount] - xForm.position).sqrMagnitude <= waypointRadius * waypointRadius) {
                    if (currentPathIdx != i) {
                        currentPathIdx = i;
                        currentPath = waypointPaths[currentPathIdx];
                    }
                    break;
                }
            }
        }

        base.GetCurrentPathWaypoint();
    }

    protected IEnumerator CalibrateAfterDelay() {
        yield return new WaitForSeconds(0.5f);
        CalibrateInput();
    }

    /// <summary>
    /// This stores the current tilt as neutral, and UpdateControlInput subtracts it from every
    /// reading.
    /// </summary>
    protected void CalibrateInput() {
        baseAccelDir = Input.acceleration;
    }

    public override void ResetCarToNewPosition() {
        if (!isPlayerCar) {
            base.ResetCarToNewPosition();
            return;
        }

        // After each reset the pointer is shown again for 5 seconds. Any earlier show or blink is
        // stopped first so the two do not overlap.
        StopCoroutine("ShowHideCarPointer");
        StopCoroutine("BlinkCarPointer");
        StartCoroutine("ShowHideCarPointer", 5f);

        float t = 0;

        // The respawn point is the midpoint between the saved and current path percent. A current
        // value that has wrapped below the saved one is raised by 1: saved 0.9 and current 0.1
        // give 0.9 + (1.1 - 0.9) * 0.5 = 1.0, and results above 1 wrap back down.
        if (isLastPathPercentSaved) {
            float currentPercent = currentPathPercent;

            if (currentPercent < lastSavedPathPercent) {
                currentPercent++;
            }

            t = lastSavedPathPercent + (currentPercent - lastSavedPathPercent) * 0.5f;

            if (t > 1) {
                t -= 1;
            }
        }
        else {
            t = currentPathPercent;
        }

        Vector3 pos = currentPath.Interp(t);
        Quaternion rot = Quaternion.LookRotation(currentPath.LookAheadPosFor(t, lookAheadPercent) - pos);

        RaycastHit hit;
        if (Physics.Linecast(xForm.position, pos, out hit, 1 << layerStartSensor))   // found the StartLineCollider (or any other future StartSensor)
        {
            StartDetector startDetector = hit.collider.GetComponent<StartDetector>();
            if (lapCount == 0) {
                // first race reset: simulate a fake OnTriggerEnter event for starting the lap
                startDetector.OnTriggerEnter(chassisBase.Find("Base").collider);
            }
            else {
                // After the first lap the car is placed 10 units along the hit normal from the
                // sensor's x/z position, facing back toward the sensor at its own height.
                Vector3 followPos = startDetector.transform.position;
                pos.x = followPos.x;
                pos.z = followPos.z;
                pos += hit.normal * 10;
                followPos.y = pos.y;
                rot = Quaternion.LookRotation(followPos - pos);
            }
        }

        ResetCarToPosAndOrientation(pos, rot);
        StartCoroutine(ActivateGhostCar());

        // camera hack: move it to new position first, then slowly approach target
        CameraFollow c = Camera.main.GetComponent<CameraFollow>();
        Vector3 cameraPos = c.targetPosition.transform.position;
        // Only the camera's x and z jump to the target; its height is kept.
        cameraPos.y = c.transform.position.y;
        c.transform.position = cameraPos;
    }

    public void PlayNitroReloadedSnd() {
        // NitroPreApply clears this flag, so the reload sound plays at most once per nitro use.
        if (!nitroSoundPlayed && isPlayerCar) {
            fxAudioSrc.PlayOneShot(sounds[SND_NITRO_RELOADED], sndVolumes[SND_NITRO_RELOADED]);
            nitroSoundPlayed = true;
        }
    }

    protected IEnumerator UpdatePlayerPointer() {
        // The ray starts 1 unit above the car and reaches 10 units down, hitting only normal or
        // dust road. With no hit, the pointer stays where it was.
        int roadMask = 1 << ROAD_TYPE_NORMAL | 1 << ROAD_TYPE_DUST;

        while (pointerVisible) {
            RaycastHit hitInfo;
            if (Physics.Raycast(xForm.position + new Vector3(0, 1f, 0), -Vector3.up, out hitInfo, 10, roadMask)) {
                playerPointer.rotation = Quaternion.FromToRotation(Vector3.up, hitInfo.normal);

                pointerPos = hitInfo.point;
                pointerPos.y += pointerCarYOffset;
                playerPointer.position = pointerPos;
            }

            yield return null;
        }
    }

    protected override void UpdateControlInput() {

        // The AI step runs first for both kinds of car. A non-player car keeps its AI steer,
        // multiplied by maxTurnAngle.
        UpdateAIControl();
        if (!isPlayerCar) {
            inputSteer *= maxTurnAngle;
            return;
        }

        // WRONG WAY CAR DISTANCE FROM WAYPOINT EVALUATION (start)
        if (lastCarDistanceFromWaypoint < relativeWaypointDistance)
        {
            // The car counts as moving away when the current distance exceeds the stored one. A
            // gap of at least 10 raises the event, and a gap under 10 clears it. A raised flag
            // with a gap of 30 or more forces a respawn; gaps from 10 up to 30 leave the flag as
            // it is.
            if (!wrongWayTriggered && relativeWaypointDistance - lastCarDistanceFromWaypoint >= wrongWayTriggerDistance)
            {
                wrongWayTriggered = true;
                if (EventWrongWay != null) EventWrongWay(true);
            }
            else if (wrongWayTriggered && relativeWaypointDistance - lastCarDistanceFromWaypoint < wrongWayTriggerDistance)
            {
                wrongWayTriggered = false;
                if (EventWrongWay != null) EventWrongWay(false);
            }
            else if (wrongWayTriggered && relativeWaypointDistance - lastCarDistanceFromWaypoint >= wrongWayResetDistance)
            {
                if (EventWrongWay != null) EventWrongWay(false);
                wrongWayTriggered = false;
                lastCarDistanceFromWaypoint = 10000;  // reset this to something huge so they are not instantly hit with be reset again
                ResetCarToNewPosition();
            }
        }
        else
        {
            if (passedToNextWaypoint == true) passedToNextWaypoint = false;  // if you get to a waypoint, leap frogging another change to moving further away, then initialize this to false
            else lastCarDistanceFromWaypoint = relativeWaypointDistance - 0.1f;    // once you pass one, leap frog the measured distance so that it is always growing.  This way a turn around the distance is 0, growing with distance, and decending counting down if going the wrong way
        }
        //WRONG WAY CAR DISTANCE FROM WAYPOINT EVALUATION (end)
        
        inputSteer = 0;

        // At speed 14, with maxTurnAngle 30 and a ratio of 28, the limit is 30 - 14 * 30 / 28 = 15
        // degrees, and it is floored at 5.
        newMaxTurnAngle = maxTurnAngle - carSpeed * speedToAngleFactor;
        if (newMaxTurnAngle < 5) {
            newMaxTurnAngle = 5;
        }
		
		// The accelerometer's x is the steering axis, stored negated in y, and then the calibrated
		// neutral is subtracted.
		newAccelDir = Input.acceleration;
		newAccelDir.y = -Input.acceleration.x;
		newAccelDir -= baseAccelDir;
        
		// Readings within 0.16 of neutral give no steer. Larger ones are moved 0.16 toward zero,
		// so steering grows from zero at the edge of the dead zone: 0.26 becomes 0.10.
		if(Mathf.Abs(newAccelDir.y) <= deadzoneY) {
		   newAccelDir.y = 0;
		} else {
			newAccelDir.y += -Mathf.Sign(newAccelDir.y) * deadzoneY;
		}
    
        currentAccelDir = newAccelDir;
        // Steer is the negated tilt times maxTurnAngle, clamped to the speed limit; with
        // maxTurnAngle 30, a tilt of 0.10 asks for -3 degrees.
        inputSteer = Mathf.Clamp(-currentAccelDir.y * (1 + overSteerFactor) * maxTurnAngle, -newMaxTurnAngle, newMaxTurnAngle);

        // Without nitro, a steer of half the maximum or more cuts throttle each update by half the
        // steer fraction, never below 0. During nitro, throttle is full and the brake is released.
        if (!nitroActive && Mathf.Abs(inputSteer) >= maxTurnAngle * 0.5f) {
            inputTorque -= Mathf.Abs(inputSteer / maxTurnAngle) * 0.5f;
            if (inputTorque < 0) {
                inputTorque = 0;
            }
        }
        else if (nitroActive) {
            inputTorque = 1;
            brakeForce = 0;
        }
    }

	public override IEnumerator CalculateLookAheadCurveDifficulty()
	{
		// On each poll, curve difficulty is the angle between the path direction ahead of the
		// current waypoint and the direction behind it, scaled by ANGLE_FACTOR. The look-behind
		// reaches a quarter as far as the look-ahead.
		WaitForSeconds waitTime = new WaitForSeconds(lookAheadCurvePollTime);

        Vector3 lookPos = Vector3.zero;

        for (; ; )
		{
            lookPos = currentPath[currentWaypointIdx - splineLapCount * currentPath.smoothAmount];
            
            lookAheadCurveDifficulty = Vector3.Angle(currentPath.LookAheadPosFor(currentPathPercent, lookAheadPercent) - lookPos, lookPos - currentPath.LookAheadPosFor(currentPathPercent, -lookAheadPercent * 0.25f)) * ANGLE_FACTOR;
			
			if(lookAheadCurveDifficulty >= midTurnDifficulty) {
                // This is the distance to the waypoint divided by speed, so 40 units at speed 20
                // gives 2 seconds.
                timeLeftToBrake = (lookPos - xForm.position).magnitude / carSpeed; 
			}

			yield return waitTime;
        }
	}
}
