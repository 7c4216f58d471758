/*
 * Drives a four-wheeled physics car: subclasses supply steering and throttle through
 * UpdateControlInput, and Update turns them into a speed cap, automatic gear changes, front-wheel
 * motor, brake and steer, engine-sound choice, visible wheel spin and dust on dust-road layers.
 * Awake caches components, adds a second audio source and creates the dust and sparks emitters
 * that all cars share through static fields. Start then builds the wheel colliders and collects
 * renderers. Nitro and ghost mode run as coroutines that change engineTorque, nitroActive, layers
 * and visibility for a while. GhostTrigger reports overlaps through isGhostCollidingWithCar, so
 * ghost mode lasts until the car is clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GenericCarController : MonoBehaviour {

	/// <summary>
	/// Awake multiplies every car's uniform scale by this value.
	/// </summary>
	public static float CARS_SCALE_FACTOR = 1.25f;

	/// <summary>
	/// Layer numbers filled in by SetupRoadTypeFlags; until it runs, both keep the int default, and
	/// HandleGroundTypeHit compares against that.
	/// </summary>
	public static int ROAD_TYPE_DUST;
	public static int ROAD_TYPE_NORMAL;
	/// <summary>
	/// Set by every car in Awake; EnableGhostCar uses it to put chassis colliders back on their
	/// normal layer.
	/// </summary>
	public static int CAR_LAYER;

	//PARTICLES VARS
	protected Transform dustEmitterDummy;
	/// <summary>
	/// Time of the last dust burst, so HandleGroundTypeHit emits at most once per dustEmitFrequency
	/// seconds.
	/// </summary>
	protected float lastDustEmitTime;	

	public static float dustEmitFrequency = 0.08f;
	public static bool useDustEmitter = true;

	/// <summary>
	/// Static, so the first car's Awake creates one dust emitter and every later car reuses and
	/// moves it.
	/// </summary>
	public static ParticleEmitter dustParticles;
	public static Transform dustEmitterXForm;

	//SPARKS EMITTER
	public static int maxSparksCount = 50;
	public static bool useSparksEmitter = true;
	/// <summary>
	/// One sparks emitter shared by all cars; OnCollisionStay moves it to each contact point before
	/// emitting.
	/// </summary>
	public static ParticleEmitter sparksParticles;
	public static Transform sparksEmitterXForm;
	public static float sparksEmitFrequency = 0.15f;

	protected float lastSparksEmitTime;

	// Properties		
	[HideInInspector]protected float MIN_CAR_SPEED;

	/// <summary>
	/// Indexed by currentGear, as gearShiftRPM, gearsSndLevel and gearsPitchLevel are, so all four
	/// arrays must be the same length.
	/// </summary>
	[HideInInspector] public float[] gearRatio = new float[] { 4.31f, 2.71f, 1.88f, 1.41f, 1.13f, 0.93f };
	/// <summary>
	/// Upshift threshold for each gear, compared in Update against engineRPM, which is the average
	/// front-wheel rpm times the current gear ratio.
	/// </summary>
	[HideInInspector] public float[] gearShiftRPM = new float[] { 700, 800, 790, 690, 700, 800 };
	
	public float	engineTorque = 400;		// how much torque the engine can generate
	public float	brakeForce = 400;
	public float	maxCarSpeed = 80;
	
	public float	maxTurnAngle = 30;		// maximum angle the wheels can turn in degrees

	/// <summary>
	/// Divisor that maps engineRPM to audio pitch in Update; it does not limit torque or speed.
	/// </summary>
	[HideInInspector] public float	maxEngineRPM = 1200;	// rotation speed of the tyres when the car is doing max speed (revs)
	/// <summary>
	/// Update shifts down a gear when engineRPM drops to this value or below.
	/// </summary>
	[HideInInspector] public float	minEngineRPM = 500;

	/// <summary>
	/// Nitro raises the Update speed cap by this amount while nitroActive is true.
	/// </summary>
	[System.NonSerialized]public float nitroExtraMaxSpeed = 4f;
	[System.NonSerialized]public float nitroExtraTorque = 400f;
	/// <summary>
	/// Read only once in Awake to build nitroWaitTime, so later changes do not alter how long nitro
	/// lasts.
	/// </summary>
	[System.NonSerialized]public float nitroTime = 2f;
	public float nitroCooldownTime = 10f;
	
	public bool						carEnabled = false;
	
	// Sound vars
	[HideInInspector]public AudioClip sndEngineRev = null;
	
	/// <summary>
	/// Order must match the SND_ index constants below and the sndVolumes entries, since LoadSounds
	/// fills sounds in this order.
	/// </summary>
	protected string[] carFxSndNames = new string[] {"car_hard_crash", "nos_start", "nos_mid", "nos_end", "nitro_reloaded"};
	protected float[]	sndVolumes = new float[] {0.7f, 0.25f, 0.25f, 0.25f, 1f};
	
	public AudioSource audioSrc;
	public AudioSource fxAudioSrc;
	protected AudioClip[] sounds;
	public static string[] sndEngineRevNames = new string[] {"King-Rev_Short_2","Lightning-Rev_Short_1","Sheriff-Rev_Short_1","Ramone-Rev_Short_2"};//will store the names of the engine revs sounds for randomize the engine sound
	public static float collisionSndInterval = 0.75f;

	public static int SND_CRASH_HARD = 0;
	public static int SND_NOS_START = SND_CRASH_HARD + 1;
	public static int SND_NOS_MID = SND_NOS_START + 1;
	public static int SND_NOS_END = SND_NOS_MID + 1;
	public static int SND_NITRO_RELOADED = SND_NOS_END + 1;
	/// <summary>
	/// Static, so the 0.75 second crash-sound gap is shared by every car, not kept per car.
	/// </summary>
	public static float lastCollisionSndTime;

	[HideInInspector]public GameObject lastCarGameObjHit;
	
	[HideInInspector] public string[] engineLevelsNames = new string[] { "Lightning-Idle_2", "Lightning-RPM_Low" };
	/// <summary>
	/// Per-gear index into sndEngineLevels used above a speed of 3; level 0 is reserved for near
	/// standstill.
	/// </summary>
	[HideInInspector] public int[] gearsSndLevel = new int[] { 1, 1, 1, 1, 1, 1 };
	/// <summary>
	/// Added to the pitch formula in Update; for example at gear 0 with engineRPM 600, pitch is
	/// 600/1200 + 1 − 0.4 = 1.1.
	/// </summary>
	[HideInInspector] public float[] gearsPitchLevel = new float[] { -0.4f, -0.3f, -0.15f, -0.1f, -0.05f, 0 };	
	[System.NonSerialized]public EngineSndEmitter engineSndEmitter;
	[HideInInspector]public int curEngineSndLevel;//will store the current engine sound level
	[HideInInspector]public AudioClip[] sndEngineLevels;

	// EXTRA WHEEL MODEL FIELDS
	public float extraWheelModelRotationFactor = 1.5f;
	private Quaternion[] newWheelRotations;
	/// <summary>
	/// Accumulated spin angle in degrees for the wheel models, kept in the 0 to 360 range by
	/// Update.
	/// </summary>
	private float wheelSpinValue = 0f;

	// WHEEL HIT INFO
	protected WheelHit[] wheelHitInfo;
	protected WheelHit currentWheelHit;
	protected bool wheelHitInfoAvailable;
	protected int currentGroundLayer;

	public float ghostTime = 3f;

	// Nitro
	protected GameObject nitroAnimModel;	
	protected Animation nitroAnim;

	/// <summary>
	/// Counted down by ActivateGhostCar in steps of blinkWaitDelay; resetting it while ghost mode
	/// runs extends the running blink loop.
	/// </summary>
	private float ghostTimeRemaining;
	[HideInInspector]public bool isGhostCollidingWithCar;
	protected GhostTrigger ghostCarTrigger;
	protected GameObject	prefabGhostTrigger;
	public bool isGhost = false;	

	protected WheelCollider[] wheelColliders;
	protected Transform[] wheelsTransforms;
	protected Quaternion[] wheelsInitRotation;

	public int currentGear = 0;
	
	/// <summary>
	/// Persists between frames; set by catch-up in Update and cleared only when the low-speed
	/// branch applies full throttle.
	/// </summary>
	protected float currentBrakeForce = 0;
	public float currentPathPercent = 0.0f;
	public int splineLapCount = 0;

	public float carSpeed = 0;
	/// <summary>
	/// Copied from carSpeed at the start of each Update, before the new speed is read;
	/// OnCollisionEnter compares it to the speed after impact.
	/// </summary>
	[HideInInspector]public float lastCarSpeed = 0f;
	public float engineRPM = 0;
	[HideInInspector]public Rigidbody rBody;
	[HideInInspector]public Transform xForm;
	[HideInInspector]public Transform chassisBase;
	[HideInInspector]public Renderer thisRenderer;

	// Control vars
	public float inputSteer = 0;
	public float inputTorque = 0;
	
	public float rawInputSteer = 0f;

	protected	WaitForSeconds nitroWaitTime;
	private	WaitForSeconds waitSndNosStart = new WaitForSeconds(0.9f);
	protected Vector3 massForce;
	
	protected List<Renderer> carRenderers = new List<Renderer>();
	protected float blinkWaitDelay = 0.075f;
	public bool isCarVisible = true;

	public float wheelsRadius = 0.3f;
	public float wheelsSuspensionDistance = 0.2f;
	public float wheelsSuspensionForce = 4600f;
	public float wheelsSuspensionDamper = 50f;
	public float wheelsSideFriction = 0.1f;//changing this might affect cornering!
	public float wheelsForwardFriction = 0.15f;

	protected float frictionExtremumSlip = 1.0f;
	protected float frictionExtremumValue = 20000;
	protected float frictionAsymptoteSlip = 2.0f;
	protected float frictionAsymptoteValue = 10000;
	
	public Vector3 centerOfMass = new Vector3(0,-0.1f,0.05f);
	
	private Quaternion initialRot;
	private Vector3 initialPos;
	
	protected ContactPoint[] collisionContacts;
	public bool collidedWithRoad = false;
	
	//AI
	protected float lastNitroTime;
	protected bool nitroActive = false;

	// Catch Up Mechanism	
	public bool usesCatchUp = false;
	public GenericCarController carToWaitFor;
	public bool catchUpEnabled = false;
	public static float catchUpEnableDistance = 0.065f; 
	public static float catchUpSpeedLimit = 10f;
	public static float catchUpDisableDistance = 0.025f;

	// Speed Boost
	public bool speedBoostEnabled = false;
	public static float speedBoostEnableDist = 0.037f; 
	public static float speedBoostDisableDist = 0f;	


	protected abstract void UpdateControlInput();

	/// <summary>
	/// Must run before Start, because Start and SetupWheels depend on xForm and rBody cached here.
	/// Expects "mesh", "ChassisColliders" and "Nitro" child objects.
	/// </summary>
	protected virtual void Awake() {
		rBody = rigidbody;
		xForm = transform;
		audioSrc = audio;
		audioSrc.rolloffMode = AudioRolloffMode.Logarithmic;
		audioSrc.maxDistance = 20f;
		audioSrc.minDistance = 2f;
		// A second source for one-shot effects, so crash and nitro sounds do not replace the
		// looping engine clip on audioSrc.
		fxAudioSrc = gameObject.AddComponent<AudioSource>();
		fxAudioSrc.rolloffMode = AudioRolloffMode.Logarithmic;
		fxAudioSrc.maxDistance = 40f;
		fxAudioSrc.minDistance = 18f;
		thisRenderer = xForm.Find("mesh").renderer;
		chassisBase = xForm.Find("ChassisColliders");
		prefabGhostTrigger = ResourcesEx.Load("Race/Prefabs/GhostTrigger") as GameObject;
		nitroWaitTime = new WaitForSeconds(nitroTime);
		nitroAnimModel = xForm.Find("Nitro").gameObject;
		nitroAnimModel.SetActiveRecursively(false);
		nitroAnim = nitroAnimModel.animation; 							  
		xForm.localScale = Vector3.one * CARS_SCALE_FACTOR;

		if(useDustEmitter && dustParticles == null){
			// The null check makes only the first car create the emitter; emit is turned off so
			// particles come only from explicit Emit calls.
			dustParticles = (Instantiate(Resources.Load("Race/Prefabs/Effects/DustTrail")) as GameObject).particleEmitter;				dustParticles.emit = false;
			dustEmitterXForm = dustParticles.transform;
		}
		if(useSparksEmitter && sparksParticles == null){
			sparksParticles = (Instantiate(Resources.Load("Race/Prefabs/Effects/Sparks")) as GameObject).particleEmitter;
			sparksParticles.emit = false;
			sparksEmitterXForm = sparksParticles.transform;
		}



		LoadSounds();				
		CAR_LAYER = LayerMask.NameToLayer ("Car");
	}
	
	/// <summary>
	/// Plays the rev clip forever at random gaps between 0.75 and 1.75 clip lengths, for example
	/// 0.75 to 1.75 seconds for a 1 second clip, until the coroutine is stopped; sndEngineRev must
	/// be set first.
	/// </summary>
	public IEnumerator StartEngineRev() {
		float minRevDelay = sndEngineRev.length * 0.75f;
		float maxRevDelay = sndEngineRev.length * 1.75f;
		
		while (true){
			yield return new WaitForSeconds(Random.Range(minRevDelay,maxRevDelay));
			fxAudioSrc.PlayOneShot(sndEngineRev,0.15f);
		}
	}
	
	/// <summary>
	/// Fills sounds and sndEngineLevels from resource paths; curEngineSndLevel must already be a
	/// valid index into engineLevelsNames.
	/// </summary>
	public void LoadSounds(){
		sounds = new AudioClip[carFxSndNames.Length];
		for(int i=0;i<carFxSndNames.Length;i++){
			sounds[i] = ResourcesEx.Load("Race/Sounds/Fx/" + carFxSndNames[i]) as AudioClip;
		}
		
		//Engine Levels
		sndEngineLevels = new AudioClip[engineLevelsNames.Length];
		for(int i=0;i<engineLevelsNames.Length;i++){
			sndEngineLevels[i] = ResourcesEx.Load("Race/Sounds/Fx/Engines/" + engineLevelsNames[i]) as AudioClip;
		}	
		audioSrc.clip = sndEngineLevels[curEngineSndLevel];
	}
	
	// use this for initialization
	protected virtual void Start () {
		// Nitro
		lastNitroTime = Time.time;
		// Saved so ResetCar can return the car to where it stood when Start ran.
		initialPos = xForm.position;
		initialRot = xForm.rotation;
		// Passing true returns early when Awake or a subclass has already built the colliders.
		SetupWheels(true);
		
		if(useDustEmitter){
			dustEmitterDummy = new GameObject("DustEmitterDummy").transform;
			
			Transform dummy = dustEmitterDummy;
			
			dummy.parent = xForm;			
			// Places the dust emitter midway between the two rear wheels, moved back along local z
			// by 1.5 wheel radii, for example 0.45 for radius 0.3.
			dummy.localPosition = (wheelsTransforms[2].parent.localPosition + wheelsTransforms[3].parent.localPosition) * 0.5f - new Vector3(0, 0, wheelsRadius * 1.5f);
			dummy.localRotation = wheelsTransforms[0].parent.localRotation;
			dummy.localScale = Vector3.one;
		}
		
		//find all car renderers to blink when ghost
		carRenderers.Clear();
		// Looks through each direct child and its descendants, not renderers on the root itself;
		// only renderers enabled now are kept, so ShowCar(true) will not switch on ones that start
		// hidden.
		foreach(Transform t in xForm){
			Renderer[] rs = t.GetComponentsInChildren<Renderer>();
			if(rs.Length > 0){
				for(int i=0;i<rs.Length;i++){
					if(rs[i].enabled){
						carRenderers.Add(rs[i]);
					}
				}
			}
		}	
		carRenderers.TrimExcess();
	}
	
	public static void SetupRoadTypeFlags(){
		ROAD_TYPE_NORMAL = LayerMask.NameToLayer("NormalRoad");
		ROAD_TYPE_DUST = LayerMask.NameToLayer("DustRoad");
	}
	
	public void ShowCar(bool visible){
		for(int i=0;i<carRenderers.Count;i++){
			carRenderers[i].enabled = visible;
		}
		isCarVisible = visible;
	}
	
	/// <summary>
	/// Blinks the car every blinkWaitDelay until ghostTime has run out and no car overlaps the
	/// trigger. With 3 seconds and 0.075 that is about 40 toggles, then it waits for the overlap to
	/// clear. A second call while ghost only refills the timer of the running loop and returns.
	/// </summary>
	public IEnumerator ActivateGhostCar(){
		ghostTimeRemaining = ghostTime;
		
		if(isGhost) yield break;
		WaitForSeconds blinkWait = new WaitForSeconds(blinkWaitDelay);
		isGhostCollidingWithCar = false;
		EnableGhostCar(true);		
		while(ghostTimeRemaining >= 0f || isGhostCollidingWithCar){
			ShowCar(!isCarVisible);
			yield return blinkWait;
			ghostTimeRemaining -= blinkWaitDelay;
		}
		EnableGhostCar(false);
		isGhostCollidingWithCar = false;
		ShowCar(true);
	}
	
	/// <summary>
	/// Moves every transform under chassisBase to Ignore Raycast, or back to CAR_LAYER, skipping
	/// the ghost trigger so it keeps its own layer. The trigger is created on the first enable, so
	/// the disable branch needs an earlier enable.
	/// </summary>
	public void EnableGhostCar(bool enable){
		isGhost = enable;
		Transform ignoreTransform = null;
		if(ghostCarTrigger != null) ignoreTransform = ghostCarTrigger.xForm;
		
		if(enable){//replace car layer to ignore layer
			int ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
			Transform[] rs = chassisBase.GetComponentsInChildren<Transform>();
			for(int i=0;i<rs.Length;i++){
				if(rs[i] != ignoreTransform)
					rs[i].gameObject.layer = ignoreLayer;
			}
			if(ghostCarTrigger == null){
				Transform t = chassisBase.Find("Base");
				// The trigger copies the local pose and scale of the chassis "Base" child, so its
				// volume covers the same area as the car body.
				ghostCarTrigger = (Instantiate(prefabGhostTrigger) as GameObject).GetComponent<GhostTrigger>();
				ghostCarTrigger.carController = this;
				ghostCarTrigger.xForm.parent = chassisBase;
				ghostCarTrigger.xForm.localPosition = t.localPosition;
				ghostCarTrigger.xForm.localRotation = t.localRotation;
				ghostCarTrigger.xForm.localScale = t.localScale;
			}
			// Cleared because overlaps counted during an earlier ghost period may never have
			// received their exit events.
			ghostCarTrigger.collidersCount = 0;
			ghostCarTrigger.gameObject.active = true;
		}
		else{//return the car layer
			Transform[] rs = chassisBase.GetComponentsInChildren<Transform>();
			for(int i=0;i<rs.Length;i++){
				if(rs[i] != ignoreTransform)
					rs[i].gameObject.layer = CAR_LAYER;
			}
			ghostCarTrigger.gameObject.active = false;
		}
	}
		
	/// <summary>
	/// Collider slots are 0 front-left, 1 front-right, 2 back-left, 3 back-right; Update drives
	/// only 0 and 1 and reads all four for ground hits. The loop below needs all four found.
	/// </summary>
	public void SetupWheels(bool isStartSetup){
		
		if(isStartSetup){
			if(wheelColliders != null && wheelColliders[0] != null){
				return;
			}
		}
		
		wheelColliders = new WheelCollider[4];
		Transform wcFL = xForm.Find("wheel_fl/WheelCollider");
		Transform wcFR = xForm.Find("wheel_fr/WheelCollider");
		Transform wcBL = xForm.Find("wheel_bl/WheelCollider");
		Transform wcBR = xForm.Find("wheel_br/WheelCollider");
		
		if(wcFL != null){
			wheelColliders[0] = wcFL.GetComponent<WheelCollider>();
			Renderer wr = xForm.Find("wheel_fl").GetComponentInChildren<Renderer>();
			if(wr != null){
				// Rotation is reset to identity briefly so the world bounds follow the unrotated
				// mesh; half its z size becomes the radius used for every wheel.
				Quaternion r = wr.transform.rotation;
				wr.transform.rotation = Quaternion.identity;
				wheelsRadius = wr.bounds.size.z * 0.5f;
				wr.transform.rotation = r;
			}
			else{
				throw new UnityException("No Wheel Renderer for car: " + name);
			}
		}
		if(wcFR != null)
			wheelColliders[1] = wcFR.GetComponent<WheelCollider>();
		if(wcBL != null)
			wheelColliders[2] = wcBL.GetComponent<WheelCollider>();
		if(wcBR != null)
			wheelColliders[3] = wcBR.GetComponent<WheelCollider>();
		
		// One curve is reused for both friction directions; only stiffness differs, set to side or
		// forward friction before each assignment.
		WheelFrictionCurve f;
		f = new WheelFrictionCurve();
		f.extremumSlip = frictionExtremumSlip;
		f.extremumValue = frictionExtremumValue;
		f.asymptoteSlip = frictionAsymptoteSlip;
		f.asymptoteValue = frictionAsymptoteValue;
		
		JointSpring j;
		j = new JointSpring();
		j.damper = wheelsSuspensionDamper;
		j.spring = wheelsSuspensionForce;
		j.targetPosition = 0;

		wheelsTransforms = new	Transform[4];
		wheelsInitRotation = new Quaternion[4];								
		newWheelRotations = new Quaternion[4]; 

		// WHEEL HIT INFO
		wheelHitInfo = new WheelHit[4];
			
		for(int i=0;i<wheelColliders.Length;i++){
			f.stiffness = wheelsSideFriction;
			wheelColliders[i].sidewaysFriction = f;
			f.stiffness = wheelsForwardFriction;
			wheelColliders[i].forwardFriction = f;
			wheelColliders[i].suspensionSpring = j;
			wheelColliders[i].suspensionDistance = wheelsSuspensionDistance;
			wheelColliders[i].radius = wheelsRadius;
			wheelColliders[i].mass = 1.0f;
			// The first renderer under each collider's parent is the visible wheel; its starting
			// rotation is stored so Update can apply spin and steer on top of it.
			wheelsTransforms[i] = wheelColliders[i].transform.parent.GetComponentInChildren<Renderer>().transform;
			wheelsInitRotation[i] = wheelsTransforms[i].localRotation;								
		}

		rBody.centerOfMass = centerOfMass;
	}

	protected virtual void OnCollisionStay(Collision collision){		
		if(collision.gameObject.CompareTag("Road")){
			collidedWithRoad = true;
			return;
		}
		
		// Sparks need a speed above 5, fewer live particles than maxSparksCount and at least 0.15
		// seconds since this car's last burst.
		if(sparksParticles.particleCount < maxSparksCount && carSpeed > 5f && Time.time - lastSparksEmitTime >= sparksEmitFrequency){	
			collisionContacts = collision.contacts;
			if(collisionContacts.Length > 0){
				// Points the emitter along the contact normal plus the car's velocity, so sparks
				// lean in the direction of travel.
				sparksEmitterXForm.rotation = Quaternion.FromToRotation(Vector3.forward, collisionContacts[0].normal + rBody.velocity);
				sparksEmitterXForm.position = collisionContacts[0].point;
				sparksParticles.Emit();
				lastSparksEmitTime = Time.time;
			}
		}
	}
	
	protected virtual void OnCollisionExit(Collision collision){		
		if(collision.gameObject.CompareTag("Road")){
			collidedWithRoad = false;
		}
	}

	protected virtual void OnCollisionEnter(Collision collision){
		if(collision.gameObject.CompareTag("Road")){
			collidedWithRoad = true;
			return;
		}
				
		float velMagAfterHit = rBody.velocity.magnitude;
		// A hard crash sound needs a speed drop of at least 3 since the value saved in Update,
		// sound effects on, a gap over collisionSndInterval shared by all cars, and the other
		// object not being the car that just reported this impact.
		if(lastCarSpeed - velMagAfterHit >= 3f && Globals.soundFxOn 
		&& collision.gameObject != lastCarGameObjHit 
		&& Time.time - lastCollisionSndTime > collisionSndInterval){

			lastCollisionSndTime = Time.time;				
			fxAudioSrc.PlayOneShot(sounds[SND_CRASH_HARD],sndVolumes[SND_CRASH_HARD]);
			
			if(collision.gameObject.layer == CAR_LAYER){
				// Marks this car on the other car, so if that car's own callback runs next for the
				// same impact it skips a second crash sound.
				collision.gameObject.GetComponent<GenericCarController>().lastCarGameObjHit = gameObject;
			}
		}
		lastCarGameObjHit = null;//isn't very clean here..but serves!
	}			
	
	/// <summary>
	/// Keeps only the yaw of the given orientation, so the car lands upright. Zeroes input, wheel
	/// forces and velocities, then sleeps the body so it does not drift away on the first frame.
	/// </summary>
	public void ResetCarToPosAndOrientation(Vector3 pos, Quaternion orientation){
		xForm.position = pos;
		xForm.rotation = Quaternion.Euler(0, orientation.eulerAngles.y, 0);
		inputSteer = 0;
		inputTorque = 0;
		wheelsTransforms[0].localRotation = Quaternion.identity;
		wheelsTransforms[1].localRotation = Quaternion.identity;
		foreach(WheelCollider w in wheelColliders){
			w.motorTorque = 0;
			w.steerAngle = 0;
			w.brakeTorque = 0;
		}
		rBody.velocity = Vector3.zero;
		rBody.angularVelocity = Vector3.zero;
		rBody.Sleep();
	}
	
	public virtual void ResetCar(){
		ResetCarToPosAndOrientation(initialPos, initialRot);
	}

	/// <summary>
	/// Plays the start sound, then after 0.9 seconds loops the middle nitro clip on fxAudioSrc at
	/// its lower volume.
	/// </summary>
	protected virtual IEnumerator NitroPreApply(){ 
		fxAudioSrc.PlayOneShot(sounds[SND_NOS_START], sndVolumes[SND_NOS_START]);
		yield return waitSndNosStart;
		fxAudioSrc.clip = sounds[SND_NOS_MID];
		fxAudioSrc.volume = sndVolumes[SND_NOS_MID];
		fxAudioSrc.Play();		
	}
	
	/// <summary>
	/// Volume is set back to 1 because NitroPreApply lowered it, and it also scales later one-shots
	/// on this source.
	/// </summary>
	protected virtual IEnumerator NitroPostApply(){
		fxAudioSrc.volume = 1f;
		fxAudioSrc.Stop();
		fxAudioSrc.PlayOneShot(sounds[SND_NOS_END], sndVolumes[SND_NOS_END]);
		yield return null;
	}

	/// <summary>
	/// Raises engineTorque and the speed cap for nitroWaitTime, then removes the same extra torque.
	/// lastNitroTime is set at both ends, so the gauge refills from the moment nitro ends.
	/// </summary>
	public virtual IEnumerator ApplyNitro(){
		StartCoroutine(NitroPreApply());

		engineTorque += nitroExtraTorque;
		nitroActive = true;
	
		//Nitro
		nitroAnimModel.SetActiveRecursively(true);
		nitroAnim.Play("intro");
		nitroAnim.PlayQueued("idle", QueueMode.CompleteOthers);
		
		lastNitroTime = Time.time;
		yield return nitroWaitTime;
		StartCoroutine(NitroPostApply());
		lastNitroTime = Time.time;
		nitroActive = false;
		
		engineTorque -= nitroExtraTorque;
		// Nitro
		nitroAnim.Play("outro");
		yield return new WaitForSeconds(0.3f);
		nitroAnimModel.SetActiveRecursively(false);
	}

	/// <summary>
	/// Fraction of cooldown since lastNitroTime, limited to 0..1; with a 10 second cooldown, 5
	/// seconds after nitro ends it reads 0.5.
	/// </summary>
	public float NitroPercentageFill{
		get{
			return Mathf.Clamp01((Time.time - lastNitroTime) / nitroCooldownTime);
		}
	}
	
	public float SpeedPercentage{
		get{
			// Not clamped, so it goes above 1 whenever carSpeed exceeds maxCarSpeed, for example
			// under nitro.
			return carSpeed / maxCarSpeed;
		}
	}
	
	/// <summary>
	/// Uses the ground hit picked in Update; a value of −1 matches no layer, so no dust is made
	/// while airborne.
	/// </summary>
	protected void HandleGroundTypeHit() {		
		
		// Check for ground types	
		if(wheelHitInfoAvailable){
			currentGroundLayer = currentWheelHit.collider.gameObject.layer;
		}
		else{
			currentGroundLayer = -1; // Ground not detected -> Not a layer
		}
		
		// Handle ground type
		if(useDustEmitter && currentGroundLayer == ROAD_TYPE_DUST && carSpeed > 5f && Time.time - lastDustEmitTime >= dustEmitFrequency){
			// Copies the dummy's world rotation into the emitter's local rotation, so the
			// emitter's own parent decides how that rotation appears in the world.
			dustEmitterXForm.localRotation = dustEmitterDummy.rotation; 
			dustEmitterXForm.position = dustEmitterDummy.position;
			dustParticles.Emit();
			lastDustEmitTime = Time.time;
		}
	}
	
	/// <summary>
	/// Does nothing except save lastCarSpeed while carEnabled is false. When enabled, control input
	/// is read first, so the speed cap, catch-up and low-speed rules below can override
	/// inputTorque.
	/// </summary>
	protected virtual void Update(){
		
		lastCarSpeed = carSpeed;
		
		if(!carEnabled)return;
		
		UpdateControlInput();
		
		carSpeed = rBody.velocity.magnitude;
		// Drag grows with speed, for example 40/80 + 0.05 = 0.55 at half of maxCarSpeed.
		rBody.drag = (carSpeed / maxCarSpeed) + 0.05f;

		// limit car speed
		if(!nitroActive && carSpeed > maxCarSpeed || nitroActive && carSpeed > maxCarSpeed + nitroExtraMaxSpeed)
			inputTorque = 0;
			
		// calculate engine RPMs
		engineRPM = ((wheelColliders[0].rpm+wheelColliders[1].rpm) * 0.5f) * gearRatio[currentGear];
		
		// loose in gear
		if(wheelColliders[0].isGrounded && wheelColliders[1].isGrounded){
			//go up gear
			if(engineRPM >= gearShiftRPM[currentGear]){
				// Example: front wheels at 200 rpm in gear 0 give 200 × 4.31 = 862, at least 700,
				// so gear 1 is chosen. The next frame gives 542, above 500, so it stays.
				currentGear++;
				if(currentGear >= gearRatio.Length){
					currentGear = gearRatio.Length - 1;
				}
			}
			//go down gear
			else if(engineRPM <= minEngineRPM){
				currentGear--;
				if(currentGear < 0){
					currentGear = 0;
				}
			}
		}
		
		// Catch Up Mechanism
		if(catchUpEnabled && carSpeed > catchUpSpeedLimit){
			// Catch-up halves throttle and brakes hard while above catchUpSpeedLimit; the
			// low-speed rule just after runs later and wins when both apply.
			inputTorque = 0.5f;
			currentBrakeForce = brakeForce;
		}	
		if(engineRPM <= 0 || carSpeed < MIN_CAR_SPEED){
			inputTorque = 1.0f;
			currentBrakeForce = 0;
		}
		
		// SOUND
		audioSrc.pitch = Mathf.Clamp(Mathf.Abs(engineRPM/maxEngineRPM) + 1.0f + gearsPitchLevel[currentGear], 1.0f, 2.0f);
    	
		// Below a speed of 3 the engine uses clip level 0 at pitch 1; the check keeps it from
		// restarting the clip each frame.
		if(carSpeed <= 3f){ 
			if(curEngineSndLevel != 0){
				curEngineSndLevel = 0;			
				audioSrc.clip = sndEngineLevels[0];
				audioSrc.pitch = 1f;
				// The clip is restarted only when no EngineSndEmitter is linked or it reports the
				// engine enabled.
				if(engineSndEmitter == null || engineSndEmitter.engineEnabled) audioSrc.Play();
			}
		}
		else if(gearsSndLevel[currentGear] != curEngineSndLevel){
			curEngineSndLevel = gearsSndLevel[currentGear];
			audioSrc.clip = sndEngineLevels[curEngineSndLevel];	
			if(engineSndEmitter == null || engineSndEmitter.engineEnabled) audioSrc.Play();
		}
		
		// ADD POWER TO CAR
		float gearMulTorque = engineTorque / gearRatio[currentGear];
		float outTorque = gearMulTorque * inputTorque;
		
		wheelColliders[0].motorTorque = outTorque;
		wheelColliders[1].motorTorque = outTorque;
		
		//Brake Power
		wheelColliders[0].brakeTorque = currentBrakeForce;
		wheelColliders[1].brakeTorque = currentBrakeForce;
		
		// SET STEERING ANGLE
		wheelColliders[0].steerAngle = inputSteer;
		wheelColliders[1].steerAngle = inputSteer;

		// UPDATE WHEELS ROTATIONS
		newWheelRotations[0] = Quaternion.Euler(wheelSpinValue, inputSteer * extraWheelModelRotationFactor, 0);
		newWheelRotations[1] = Quaternion.Euler(360f - wheelSpinValue, inputSteer * extraWheelModelRotationFactor, 0);
		newWheelRotations[2] = Quaternion.Euler(wheelSpinValue, 0f, 0f);
		newWheelRotations[3] = Quaternion.Euler(360f - wheelSpinValue, 0f, 0f);
		
		// Wheel rpm × 6 converts revolutions per minute to degrees per second; the step is limited
		// to 0..360, so reversing wheels do not spin the model backward.
		wheelSpinValue += Mathf.Clamp(wheelColliders[0].rpm * 6f * Time.deltaTime, 0f, 360f);
		if(wheelSpinValue >= 360f || wheelSpinValue < 0f) wheelSpinValue = wheelSpinValue - (360f * Mathf.Sign(wheelSpinValue));

		wheelsTransforms[0].localRotation = wheelsInitRotation[0] * newWheelRotations[0];
		wheelsTransforms[1].localRotation = wheelsInitRotation[1] * newWheelRotations[1];
		wheelsTransforms[2].localRotation = wheelsInitRotation[2] * newWheelRotations[2];
		wheelsTransforms[3].localRotation = wheelsInitRotation[3] * newWheelRotations[3];
 		
		// Ground Layers Check
		if(wheelColliders[0].GetGroundHit(out wheelHitInfo[0])){
			currentWheelHit = wheelHitInfo[0];
			wheelHitInfoAvailable = true;
		}
		else if(wheelColliders[1].GetGroundHit(out wheelHitInfo[1])){
			currentWheelHit = wheelHitInfo[1];
			wheelHitInfoAvailable = true;
		}
		else if(wheelColliders[2].GetGroundHit(out wheelHitInfo[2])){
			currentWheelHit = wheelHitInfo[2];
			wheelHitInfoAvailable = true;
		}
		else if(wheelColliders[3].GetGroundHit(out wheelHitInfo[3])){
			currentWheelHit = wheelHitInfo[3];
			wheelHitInfoAvailable = true;
		}
		else{
			wheelHitInfoAvailable = false;
		}

		// Handle ground type
		HandleGroundTypeHit();
		
	}
}
