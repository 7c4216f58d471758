using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (Rigidbody))]
/// <summary>
/// Controller class for CPU cars - layers path following on top of main car class
/// </summary>
public class AICarController : GenericCarController
{
	public static float NO_CAR_SPEED_LIMIT = 1000f;
	public static float carAITimeBeforeIdle = 2f;		//the time a car may stay idle before it is reset onto the path
	public static int layerWallIdx;
	public static int layerCarIdx;
	public int lastWaypointPassCount = -1;
	private float CURVE_DIFF_FACTOR;
	public static float ANGLE_FACTOR = 1f/180f;
	protected Vector3 lastCarPos;						//holds the car position for last update for idle detection
	protected float idleTimer;							//keeps track of idle time
	protected float wheelsIdleTimer;					//keeps track of idle time when the wheels are not in contact
	[HideInInspector]
	public bool isPlayerCar;
	public int lapCount;								//current lap car is on

	public float lookAheadCurvePollTime = 0.3f;			//the time in between polls to calculate the look ahead curve difficulty
	public float lookAheadBrakeTime = 0.7f;				//the amount of time the ai car will stop accelerating and sometimes brake if
														//the look ahead distance is greater than the lookahead cutoff
	protected float timeLeftToBrake;
	private float torqueSteerCorrection;				//torque reduction applied while steering hard
	public float minSpeedRelativeToMaxTurn = 10f;		//at maximum curve difficulty, the car will adjust its speed to go no higher
														//than this number
	public float minSpeedRelativeToMidTurn = 15f;		//at mid curve difficulty, the car will adjust its speed to go no higher 
														//than this number
	[System.NonSerialized]
	public float lookAheadPercent = 0.03f;				//lookAheadDist relative to the total path length in percent
	public float maxTurnDifficulty = 0.7f;				//the maximum lookahead curve difficulty before cutting speed from max
	public float midTurnDifficulty = 0.28f;				//lookahead curve difficulty before we start cutting speed

	//speed
	public float maxAISpeed = 20;						//the speed the computer plays at
	public float optimalCarSpeed = NO_CAR_SPEED_LIMIT;	//the speed the car adjusts to for the curve ahead
	private static float[] DifficultyMaxSpeed = new float[]{16f, 18f, 20f, 22f};
	
	//nitro
	private static float[] DifficultyTimeUntilNitro = new float[]{300f, 25f, 15f, 10f};

	//catch up and speed boost
	private static float[] DifficultyCatchDistEnable = new float[]{0.035f, 0.045f, 0.055f, 0.065f};
	private static float[] DifficultyCatchDistDisable = new float[]{0f, 0.005f, 0.015f, 0.025f};
	private static float[] DifficultyBoostDistEnable = new float[]{5000f, 0.067f, 0.047f, 0.037f};
	private static float[] DifficultyBoostDistDisable = new float[]{5000f, 0.015f, 0.005f, 0f};

	//waypoints and steering
	public List<PathContainer> waypointPaths;			//paths for the car to follow, if multiple, the next path is randomly
														//picked from the list once the current path is finished
	public bool pickRandomPath;
	public float pickNewPathChance = 0.4f;				//the chance of picking a new random path when passing a waypoint
	protected PathContainer currentPath;				//the current path the car is on
	protected int currentPathIdx;						//idx of current path we are on
	[System.NonSerialized]
	public float waypointRadius = 5.5f;					//the distance in units at which the car will consider a waypoint passed
	public int currentWaypointIdx;						//index of the waypoint we are currently navigating to in the current path
	public int waypointStartIdx;						//index of the waypoint we are currently navigating to in original path
	float lastDistanceFromWaypoint = 10000f;			//previous distance from waypoint (used for tracking out of radius)
	public int waypointPassCount;						//number of waypoints this car has passed
	protected float lastCarDistanceFromWaypoint = 10000f;//last distance from waypoint to car
	private float currentOutOfDistanceAmount;			//the amount of length the car has traveled while out of the waypoint radius
	public float outOfDistanceThreshold = 0.05f;		//the amound a car can travel out of the way point radius before having its
														//position reset inside of it
	public float outOfDistanceRadiusFactor = 4.5f;		//the radius (relative to waypointRadius) inside of which waypoint adjustments
														//will be made
	private bool carWasOutOfDistance;						//did the car travel out of distance
	protected bool passedToNextWaypoint;
	protected float waypointCarMaxSqrDist;				//the max distance (squared) the car can travel from a waypoint and still be
														//considered to have passed it
	protected float lastSavedPathPercent;
	protected bool isLastPathPercentSaved;
	protected Vector3 currentWaypointPos = Vector3.zero;

	//control
	protected Vector3 relativeWaypointPos;				//the position of the current waypoint relative to the car
	[HideInInspector]
	public float relativeWaypointDistance;				//the distance from the current waypoint to the car
	protected Vector3 relativeLookAheadPos;				//the position of the look ahead relative to the car
	protected float lookAheadCurveDifficulty;			//the current difficulty of the curve ahead (0-1)
	protected float rawLookAheadAngle;					//the raw angle in degrees betwen look ahead and the next waypoint
	

	//sensors
	[HideInInspector]
	public bool frontSensorActive;						//is the front sensor active
	[HideInInspector]
	public bool sideSensorActive;						//is either of the side sensors active
	private CarSensor frontSensor;						//front sensor script component
	private CarSensor leftSensor;						//left sensor script component
	private CarSensor rightSensor;						//right sensor script component
	
	//nitro
	public float nitroUseChance = 0.1f;					//the chance of using nitro when idle - 0f = 0%, 1.0f = 100%
	public float timeUntilNextNitro = 10f;				//the amount of time that has to pass before nitro can be used again
	[HideInInspector]
	public float frontCarSpeed = NO_CAR_SPEED_LIMIT;					//the speed of the car in front if sensor is getting a collision

	protected override void Awake()
	{
		base.Awake();
		lastCarPos = Vector3.zero;
		maxCarSpeed = maxAISpeed;
		
		// Slope of the speed cap between the two curve difficulties: with defaults
		// 1/(0.7-0.28)*(15-10) is about 11.9, so a difficulty of 0.7 caps speed at 15-0.42*11.9 =
		// 10. Equal turn difficulties divide by zero.
		CURVE_DIFF_FACTOR = 1f/(maxTurnDifficulty - midTurnDifficulty) * (minSpeedRelativeToMidTurn - minSpeedRelativeToMaxTurn);
		// Lowest car speed is three quarters of the sharpest-turn cap, 7.5 with the defaults.
		MIN_CAR_SPEED = minSpeedRelativeToMaxTurn * 0.75f;
		
		// The front sensor child must exist, as its component is read without a null check; the
		// side sensors may be absent.
		frontSensor = xForm.Find("Sensors/Front").GetComponent<CarSensor>();
		
		Transform leftSensorTransform = xForm.Find("Sensors/SideLeft");
		
		if(leftSensorTransform != null)
		{
			leftSensor = leftSensorTransform.GetComponent<CarSensor>();
		}
		
		Transform rightSensorTransform = xForm.Find("Sensors/SideRight");
		
		if(rightSensorTransform != null)
		{
			rightSensor = rightSensorTransform.GetComponent<CarSensor>();
		}
		
		// Layer indices are static and shared by every car, and the sensors compare against the
		// car layer.
		layerCarIdx = LayerMask.NameToLayer("Car");
		layerWallIdx = LayerMask.NameToLayer("Wall");
	}
	
	public void SetupShadowCaster(string shadowPrefabName)
	{
		QuadShadowCaster shadowScript;
		GameObject carShadowDirectionalLight;

		shadowScript = this.gameObject.AddComponent<QuadShadowCaster>();
		shadowScript.shadowPrefab = ResourcesEx.Load("Race/Prefabs/Effects/" + shadowPrefabName) as GameObject;
		shadowScript.surfaceMask = 1 << LayerMask.NameToLayer("NormalRoad") | 1 << LayerMask.NameToLayer("DustRoad");
		carShadowDirectionalLight = GameObject.Find("CarShadowDirection");
		shadowScript.directionalLight = carShadowDirectionalLight.transform;
		shadowScript.originalScale = 1.3f;
		shadowScript.heightScaleFactor = 1.1f;
		shadowScript.shadowFinalPosOffset.y = 0.2f;
	}
	
	protected override void Start()
	{
		base.Start();

		if(waypointPaths != null)
		{
			ResetCar();
		}

		waypointPassCount = 0;
		
		StartCoroutine("LateAIUpdate");
		StartCoroutine("CalculateLookAheadCurveDifficulty");
		
		// Squared distance so it can be compared with sqrMagnitude; with defaults (4.5*5.5)^2 is
		// about 612, a radius of about 24.75 units.
		waypointCarMaxSqrDist = outOfDistanceRadiusFactor * outOfDistanceRadiusFactor * waypointRadius * waypointRadius;
	}

	/// <summary>
	/// Index picks a preset from 0 to 3; any other value throws. The catch-up and boost distances
	/// are static, so they apply to every car at once.
	/// </summary>
	public void setDifficulty(int index)
	{
		maxAISpeed = DifficultyMaxSpeed[index];
		timeUntilNextNitro = DifficultyTimeUntilNitro[index];
		GenericCarController.catchUpEnableDistance = DifficultyCatchDistEnable[index];
		GenericCarController.catchUpDisableDistance = DifficultyCatchDistDisable[index];
		GenericCarController.speedBoostEnableDist = DifficultyBoostDistEnable[index];
		GenericCarController.speedBoostDisableDist = DifficultyBoostDistDisable[index];
		
		maxCarSpeed = maxAISpeed;

		// Recomputed with the same formula as in Awake so the curve cap matches the current turn
		// settings.
		CURVE_DIFF_FACTOR = 1f/(maxTurnDifficulty - midTurnDifficulty) * (minSpeedRelativeToMidTurn - minSpeedRelativeToMaxTurn);
		MIN_CAR_SPEED = minSpeedRelativeToMaxTurn * 0.75f;

	}
	
	public override void ResetCar()
	{
		base.ResetCar();
		
		lastCarPos = xForm.position;

		if(pickRandomPath)
		{
			currentPathIdx = Random.Range(0, waypointPaths.Count);
			currentPath = waypointPaths[currentPathIdx];
			
		} else {
			currentPathIdx = 0;
			
			if(waypointPaths.Count > 0)
			{
				currentPath = waypointPaths[0];
			}
		}
		
		// Waypoint indices are counted on the smoothed path, so the start index is scaled by the
		// smooth factor, one past the start waypoint.
		currentWaypointIdx = (waypointStartIdx + 1) * PathContainer.SMOOTH_FACTOR;

		if( currentPath == null )
		{
			//for some reason we have no current path - maybe the level designer didn't parent the car to the player car spline, or
			//assigned waypoint paths to the car

			rBody.WakeUp();
			return;
		}
		
		// Path percent is the index within the current spline lap over the smoothed count; e.g.
		// index 25 on lap 1 of a 20-point path gives 0.25.
		currentPathPercent = (float)(currentWaypointIdx - splineLapCount * currentPath.smoothAmount) / (float)(currentPath.smoothAmount);

		currentWaypointPos = currentPath.Interp(currentPathPercent);
	}
	
	protected virtual void CalculateInitialTorque()
	{
		if(Mathf.Abs(inputSteer) > 0.5f)
		{
			torqueSteerCorrection = Mathf.Abs(inputSteer);
		} else {
			torqueSteerCorrection = 0f;
		}
		
		if( relativeWaypointDistance > 0f )
		{
			// Forward share of the direction to the waypoint: 1 when it is straight ahead,
			// negative when it is behind, minus the correction for hard steering.
			inputTorque = ( relativeWaypointPos.z / relativeWaypointDistance) - torqueSteerCorrection;
		} else {
			inputTorque = 0f;
		}
	}
	
	public virtual void GetCurrentPathWaypoint()
	{
		if(isPlayerCar)
		{
			//check to see if the car has already passed the current waypoint
			float myProg = Vector3.Dot(xForm.forward, currentWaypointPos - xForm.position);
			
			// A negative dot product means the current waypoint is already behind the car.
			if( myProg < 0 )
			{
				int nextWaypointIdx = currentWaypointIdx + 2;
				int additionalSplineLap = splineLapCount;

				//we're advancing 2 waypoints, but we don't know which spline lap we should be on because the waypoints have not
				//been ticked yet, so calculate what the additional spline lap should be
				if(nextWaypointIdx - splineLapCount * currentPath.smoothAmount >= currentPath.smoothAmount)
				{
					additionalSplineLap = splineLapCount + 1;
				}

				// The index is made relative to the lap it falls in so it stays inside the path's
				// smoothed points.
				Vector3 nextWaypointPos = currentPath[nextWaypointIdx - additionalSplineLap * currentPath.smoothAmount];

				float nextProg = Vector3.Dot(xForm.forward, nextWaypointPos - currentWaypointPos);
				
				// Jumps ahead only when the waypoint after next lies further forward and the car
				// is still near the current one.
				if( nextProg > 0f && (currentWaypointPos - xForm.position).sqrMagnitude < waypointCarMaxSqrDist )
				{
					//if the next waypoint passes the test, jump ahead
					currentWaypointIdx += 4;	
					
					if(currentWaypointIdx - splineLapCount * currentPath.smoothAmount >= currentPath.smoothAmount)
					{
						splineLapCount += 1;
						currentPathPercent = 0f;
					}
					
					waypointPassCount += 4;
				} else {
					//if not, just wait for the next waypoint tick
					if(isLastPathPercentSaved == false)
					{
						isLastPathPercentSaved = true;
						lastSavedPathPercent = currentPathPercent;
					}
				}
			}
		}
		
		//recalculate current path percentage in case we jumped a waypoint
		
		currentPathPercent = (float)(currentWaypointIdx - splineLapCount * currentPath.smoothAmount) / (float)(currentPath.smoothAmount);
			
		currentWaypointPos = currentPath.Interp(currentPathPercent);
		// The waypoint is flattened to the car's height so steering and distance ignore slopes.
		currentWaypointPos.y = xForm.position.y;
		relativeWaypointPos = xForm.InverseTransformPoint(currentWaypointPos);
	}
	
	protected void UpdateAIControl()
	{ 	
		GetCurrentPathWaypoint();
		
		relativeWaypointDistance = relativeWaypointPos.magnitude;

		//calculate steering input
		if(relativeWaypointDistance > 0f)
		{
			// Sideways share of the direction to the waypoint, from -1 to 1, scaled to a wheel
			// angle later.
			inputSteer = relativeWaypointPos.x / relativeWaypointDistance;
		} else {
			inputSteer = 0f;
		}

		//reset brakes
		currentBrakeForce = 0f;

		//calculate initial torque input
		CalculateInitialTorque();
		
		//make sure the car is actually traversing a waypoint - if it drives incredibly fast away from the waypoint, reduce the distance
		//from the waypoint to the waypoint radius so it can properly navigate
		if(relativeWaypointDistance > lastDistanceFromWaypoint && relativeWaypointDistance <= waypointRadius * outOfDistanceRadiusFactor)
		{
			// Only growth in distance while still inside the wider radius is summed; leaving that
			// radius or closing in resets the sum.
			currentOutOfDistanceAmount += relativeWaypointDistance - lastDistanceFromWaypoint;
			
			if(currentOutOfDistanceAmount >= outOfDistanceThreshold)
			{
				// Forces the waypoint to count as passed this update, as the car is moving away
				// from it.
				relativeWaypointDistance = waypointRadius - 1f;
				currentOutOfDistanceAmount = 0f;
				carWasOutOfDistance = true;
			}
		} else {
			carWasOutOfDistance = false;
			currentOutOfDistanceAmount = 0f;
		}
		
		if(relativeWaypointDistance <= waypointRadius)
		{
			if(!carWasOutOfDistance)
			{
				isLastPathPercentSaved = false;
			}

			// Large sentinel so the next waypoint's first distance never counts as moving away.
			lastDistanceFromWaypoint = 10000f;
			lastCarDistanceFromWaypoint = 10000f;
			passedToNextWaypoint = true;
			
			// Rolls against pickNewPathChance, so with 0.4 about 40% of passes switch path.
			if( pickRandomPath && Random.value >= (1f - pickNewPathChance) )
			{
				//change path
				currentPathIdx = Random.Range(0, waypointPaths.Count);
				currentPath = waypointPaths[currentPathIdx];
			} 
		
			currentWaypointIdx++;

			// Past the last smoothed point the spline lap advances and percent restarts at zero.
			if(currentWaypointIdx - splineLapCount * currentPath.smoothAmount >= currentPath.smoothAmount)
			{
				splineLapCount += 1;
				currentPathPercent = 0f;
			}
			
			waypointPassCount++;
		} else {
			lastDistanceFromWaypoint = relativeWaypointDistance;
		}

		//brake if we are traveling too fast
		if(!nitroActive)
		{
			// Curve braking applies only without nitro; with nitro on the car drives at full
			// throttle.
			if(lookAheadCurveDifficulty >= midTurnDifficulty)
			{
				if(timeLeftToBrake <= lookAheadBrakeTime || carSpeed > optimalCarSpeed)
				{
					if(!speedBoostEnabled)
					{
						//adjust maximum speed for this waypoint
						optimalCarSpeed = minSpeedRelativeToMidTurn - (lookAheadCurveDifficulty - midTurnDifficulty) * CURVE_DIFF_FACTOR;
						currentBrakeForce = brakeForce;
						inputTorque = 0f;
					} else {
						// While boosting, the cap is 1.5 times higher and braking and throttle are
						// halved.
						optimalCarSpeed = (minSpeedRelativeToMidTurn - (lookAheadCurveDifficulty - midTurnDifficulty) * CURVE_DIFF_FACTOR) * 1.5f;
						currentBrakeForce = brakeForce * 0.5f;
						inputTorque = 0.5f;
					}
				}
			} else {
				//reset to our default speed
				optimalCarSpeed = NO_CAR_SPEED_LIMIT;
				currentBrakeForce = 0f;
			}
		} else {
			inputTorque = 1f;
			currentBrakeForce = 0f;
		}

		// Runs after curve braking, so a slower car ahead can override any throttle set above.
		if( frontSensorActive && frontSensor.currentCollidingCar != null )
		{
			frontCarSpeed = frontSensor.currentCollidingCar.carSpeed;

			if(carSpeed > frontCarSpeed)
			{
				inputTorque = 0f;
				currentBrakeForce = brakeForce;
			} 
		}

		if( sideSensorActive )
		{
			if(rightSensor != null && rightSensor.currentSideCollider != null)
			{
				// Beside the player car and steering towards it, the car drives straight at
				// reduced throttle; otherwise it nudges away from the side obstacle.
				if(rightSensor.currentCollidingCar != null && rightSensor.currentCollidingCar.isPlayerCar && inputSteer > 0f)
				{
					inputSteer = 0f;
					inputTorque = 0.35f;
				} else {
					inputSteer -= 0.08f;
				}
			}
			
			if(leftSensor != null && leftSensor.currentSideCollider != null)
			{
				if(leftSensor.currentCollidingCar != null && leftSensor.currentCollidingCar.isPlayerCar && inputSteer < 0f)
				{
					inputSteer = 0f;
					inputTorque = 0.35f;
				} else {
					inputSteer += 0.08f;
				}
			}
		}

		// Stored before scaling to a wheel angle, so the nitro check reads the -1 to 1 value.
		rawInputSteer = inputSteer;
	}
	
	protected override void UpdateControlInput()
	{
		UpdateAIControl();
		// Normalised steering becomes a wheel angle only after all AI adjustments.
		inputSteer *= maxTurnAngle;
	}

	//calculates the difficuly of the curve up ahead based on the angle between the waypoint lookAheadDist in front
	public virtual IEnumerator CalculateLookAheadCurveDifficulty()
	{
		Vector3 curTargetPos;
		WaitForSeconds waitTime = new WaitForSeconds(lookAheadCurvePollTime);

		while(true)
		{
			curTargetPos = currentPath[currentWaypointIdx - splineLapCount * currentPath.smoothAmount];

			// Angle between the leg to the current waypoint and the leg to the look-ahead point,
			// in degrees times 1/180, so 0 is straight and 1 is a full reversal.
			lookAheadCurveDifficulty =  Vector3.Angle(currentPath.LookAheadPosFor(currentPathPercent, lookAheadPercent) - curTargetPos, curTargetPos - xForm.position) * ANGLE_FACTOR;
			
			if(lookAheadCurveDifficulty >= midTurnDifficulty)
			{
				// Seconds to reach the waypoint at current speed; a speed of zero gives infinity,
				// so no early braking.
				timeLeftToBrake = (curTargetPos - xForm.position).magnitude/carSpeed;
			} else {
				//try to use nitro - the car has to be driving straight-ish to use nitro
				if(!nitroActive && Mathf.Abs(rawInputSteer) < 0.5f && !catchUpEnabled && Time.time - lastNitroTime - nitroCooldownTime >= timeUntilNextNitro)
				{
					if(Random.value >= (1f - nitroUseChance))
					{
						StartCoroutine(ApplyNitro());
					} else {
						// A failed roll pushes the next try 3 to 5 seconds later.
						lastNitroTime += Random.Range(3f, 5f);
					}
				}
			}

			yield return waitTime;
		}
	}
	
	public virtual void ResetCarToNewPosition()
	{
		Vector3 initPos = currentPath[currentWaypointIdx - splineLapCount * currentPath.smoothAmount];

		// Respawns on the current waypoint facing the look-ahead point, then turns ghost mode on.
		ResetCarToPosAndOrientation(initPos, Quaternion.LookRotation(currentPath.LookAheadPosFor(currentPathPercent, lookAheadPercent) - initPos));
		
		StartCoroutine(ActivateGhostCar());
	}
	
	//handles late updates for basic AI functions like catching up when too far away and respawning when idle for too long 
	public IEnumerator LateAIUpdate()
	{	
		float pollTime =  0.75f;
		WaitForSeconds waitTime = new WaitForSeconds(pollTime);
		float partialDistance = 0f;
		float pathPercentDifference = 0f;
		
		while(true)
		{
			partialDistance =  (xForm.position - lastCarPos).magnitude;
			
			if(usesCatchUp)
			{
				// Progress in laps plus path fraction; a positive difference means this car leads
				// the target car.
				pathPercentDifference = splineLapCount + currentPathPercent - (carToWaitFor.splineLapCount + carToWaitFor.currentPathPercent);
			
				// Separate enable and disable distances give hysteresis so catch-up does not
				// toggle every poll.
				if(!catchUpEnabled && pathPercentDifference >= catchUpEnableDistance)
				{
					catchUpEnabled = true;
				} else if (catchUpEnabled && pathPercentDifference <= catchUpDisableDistance) {
					catchUpEnabled = false;
				}

				// Negated difference: the boost turns on when this car trails the target car by
				// the enable distance.
				if(!speedBoostEnabled && -pathPercentDifference >= speedBoostEnableDist)
				{
					speedBoostEnabled = true;
					maxCarSpeed = maxAISpeed * 1.5f;
				} else if (speedBoostEnabled && -pathPercentDifference <= speedBoostDisableDist) {
					speedBoostEnabled = false;
					maxCarSpeed = maxAISpeed;
				}
			}
			
			//check for idling on the path - for example if the car is stuck against a wall
			if(partialDistance < 1f && carEnabled)
			{
				idleTimer += pollTime;

				if( idleTimer >= carAITimeBeforeIdle )
				{
					ResetCarToNewPosition();
					idleTimer = 0f;
				}
			} else {
				idleTimer = 0f;
			}
		
			//check for wheels off
			if( wheelHitInfoAvailable == false && carEnabled )
			{
				wheelsIdleTimer += pollTime;
				
				// Airborne or wheel-less cars get twice the idle time before respawning.
				if( wheelsIdleTimer >= 2f * carAITimeBeforeIdle )
				{
					ResetCarToNewPosition();
					wheelsIdleTimer = 0f;
				}
			} else {
				wheelsIdleTimer = 0f;
			}

			lastCarPos = xForm.position;

			yield return waitTime;
		}
	}

}
