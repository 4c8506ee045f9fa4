/*
 * Runs one tank: drive physics, turret and gun aiming, three weapons, firing effects and damage
 * handling, building on VehicleController. SubStart caches child transforms by fixed path names,
 * spawns the muzzle emitters and starts two endless coroutines: one removes sideways slip and one
 * animates the tracks. FixedUpdate pushes the hull forward. LateUpdate steers, turns player mouse
 * input into sight angles, adds lead and ballistic elevation to get aimDirection, slews the turret
 * and barrel towards it, and fires. The hit callbacks lead into Destroyed, armor-tile detachment
 * and vertex-colour damage marks, which share the cannotMove and destroyed flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankController : VehicleController
{

	/// <summary>
	/// Switched by the toggleTargetAssist input. When on, the mouse sets a sight tracking rate
	/// instead of moving the sight directly, and horizontal lead is added to the aim.
	/// </summary>
	public bool targetAssistEnabled;

	/// <summary>
	/// Divided by 14 in FixedUpdate, so 14 grounded wheels give full drive force and 7 give half.
	/// </summary>
	[HideInInspector] public int wheelsOnGround;//var for driving physics

	void FixedUpdate()
	{
        // An immobilised tank (engine or tracks hit) gets no drive force, and LateUpdate skips
        // steering.
        if (cannotMove) return;

        if (inputController.AccelerationInput != 0f) {
			// Force falls off linearly with speed and reverses above 20 m/s. Example: 10 m/s, 14
			// wheels, full input: (1-0.5)*1*1.5*60*12 = 540 along forward.
			Vector3 extraForce=(1f-myRigidbody.velocity.magnitude/20)*(wheelsOnGround/(float)14)*1.5f*myTransform.forward*intendedMass*engineFactor*inputController.AccelerationInput;
			// The count is cleared only after it has been used, so each push uses the wheels
			// counted since the last push.
			wheelsOnGround=0;
			// Scaling by deltaTime*50 gives a factor of 1 at a 0.02 s fixed step. The force is
			// applied 1.4 units below the pivot, along the hull's up axis.
			myRigidbody.AddForceAtPosition(extraForce*Time.deltaTime*50, myTransform.position-myTransform.up*1.4f);
		}

	
	}

	/// <summary>
	/// Seconds between main-gun shots. It also sets the firing animation speed in SubStart and the
	/// barrel phases in LateUpdate.
	/// </summary>
	public float mainGunReloadDelay=8f;
	
	public GameObject DirtSprayParticlePrefab;
	[HideInInspector] public Transform dirtSpray;
	

	//random gun vars
	[HideInInspector] public int selectedProjectileIndex = 0;
	/// <summary>
	/// The Projectile component on the prefab of the selected round. Its muzzle velocity feeds the
	/// range and lead calculations.
	/// </summary>
	public Projectile selectedProjectile;


	[Serializable]
	public enum ActivePosition
	{
		Gunner,
		Commander,
		CommanderFiftyCal,
		Driver,
		Loader,
		ThirdPerson
	}

	/// <summary>
	/// Crew seat in use. LateUpdate branches on it for sight mode, gunner-only ranging and the
	/// commander's machine gun.
	/// </summary>
	public ActivePosition activePosition=ActivePosition.ThirdPerson;



	public string GetProjectileName() {
		return selectedProjectile.projectileDescription;
	}

	public bool IsDriver()
	{
		return activePosition == ActivePosition.Driver;
	}

	public bool IsGunner()
	{
		return activePosition == ActivePosition.Gunner;
	}

	public bool IsLoader()
	{
		return activePosition == ActivePosition.Loader;
	}

	public bool IsCommander()
	{
		return activePosition == ActivePosition.Commander;
	}

	public bool IsCommanderFiftyCal()
	{
		return activePosition == ActivePosition.CommanderFiftyCal;
	}

	public bool IsThirdPerson(){
		return activePosition == ActivePosition.ThirdPerson;
	}

	private void SetMuzzleVelocity()
	{
        // Copies the selected round's speed into the value used by the lead and elevation
        // calculations. It must run again whenever selectedProjectile changes.
        currentMuzzleVelocity = selectedProjectile.mussleVelocity;
	}

	public bool GunLimited()
	{
		// localEulerAngles.x lies in 0..360, so the upward limit -20 is compared as 340. The angle
		// is truncated to an int before comparing.
		return (int)mainGunRotationHelper.localEulerAngles.x == 360f+maxUp || (int)mainGunRotationHelper.localEulerAngles.x == maxDown;
	}

	/// <summary>
	/// Written into the rigidbody mass in SubStart, and it scales drive force, recoil and turret
	/// blow-off force.
	/// </summary>
	int intendedMass=60;//60t tank

	public GameObject impactFx;

	//fire fx referense
	public GameObject mainGunFireFlash;
	public GameObject mainGunFireBlowbackSmoke;
	public GameObject mainGunFireInitialSmoke;

	ParticleEmitter mainGunFireFlashEffect;
	ParticleEmitter mainGunFireBlowbackSmokeEffect;
	ParticleEmitter mainGunFireInitialSmokeEffect;

	//other effects
	public Transform machineGunFireFXPrefab;
	ParticleEmitter coaxialFx;
	ParticleEmitter fiftyCalFx;

	//Armor and State
	bool currentlyRanging=false;

	//PREFABS
	public GameObject coaxialBulletPrefab;
	public GameObject fiftyCalBulletPrefab;
	public GameObject[] fiftyCalDebrisPrefabs;

	public Transform TurretExplodeEffect;
	public Transform DestroyedSmokeEffect;
	public Transform EngineDestroyedEffect;
	public Transform BlowoutHatchEffect;

	Transform blowoutHatch1;
	Transform blowoutHatch2;
	Transform armorTileTransform;
	Transform turretRendererTransform;

	[HideInInspector]
	public Transform turret;
	Transform bodyRendererTransform;
	Transform myCamera;
	[HideInInspector]
    public Transform myTransform;

	//transforms for orientation and fx
	Transform CommanderFiftyCal;
	Transform CommanderFiftyCalBody;
	Transform CommanderFiftyCalBarrelTip;
	Transform CoaxialBarrelTip;
	[HideInInspector]
	public Transform mainGunBarrel;
	Transform mainGunRotationHelper;
	Transform mainGunRendererTransform;
	[HideInInspector]public Transform mainGunBarrelTip;


	//pos
	float maxUp=-20f;
	/// <summary>
	/// Local barrel pitch limits; negative pitches up. LateUpdate lowers maxDown when the turret
	/// points over the rear deck.
	/// </summary>
	float maxDown=10f;

	//transforms for drawing of movements and spawning of effects
	Transform leftDriveWheel;
	Transform rightDriveWheel;

	float currentTurretAngle=0;

	//Animation
	Animation mainGunFiring;

	//local vars gunsight
	[HideInInspector]public float gunSightX=10f;
	/// <summary>
	/// gunSightX and gunSightY act as tracking rates in degrees per second. LateUpdate adds them
	/// into gunSightRotationY and gunSightRotationX every frame.
	/// </summary>
	[HideInInspector]public float gunSightY=0;//sight y rotation var -20f is min
	/// <summary>
	/// Set by Range with a 20 m floor. Used as the distance in every lead and elevation formula.
	/// </summary>
	[HideInInspector]public float currentTargetRange=100f;

	[HideInInspector]public float maxTurretAnglePrSecond=36f;
	[HideInInspector]public float maxSightAnglePrSecond=36f;


	//Vectors to draw track movement
	Vector3 rightLastPos=Vector3.zero;
	Vector3 leftLastPos=Vector3.zero;

	//materials
	Material rightTrack;
	Material leftTrack;
	Material leftRoadWheels;
	Material rightRoadWheels;

	[HideInInspector]
	public float gunSightRotationX=0;
	/// <summary>
	/// World yaw and pitch of the sight in degrees. They drive currentTurretAngle and
	/// mainGunSightHelper.
	/// </summary>
	float gunSightRotationY=180;

	/// <summary>
	/// Multiplies the drive force in FixedUpdate together with intendedMass.
	/// </summary>
	float engineFactor=12;

	[HideInInspector]
	public float reloatimer=-10f; // reloadtimer actually counts since last shot
	float CoaxialReloatimer=0f;
	float CommanderFiftyCalReloadtimer=0f;
	/// <summary>
	/// Per-axis random deviation added to a unit forward vector, about ±0.14 degrees.
	/// </summary>
	float maximumMachineGunSpread=0.0025f;


	float commanderFiftyCalYrotation=35f;
	float commanderFiftyCalXrotation=-10f;

	//componentents/scripts
	Rigidbody myRigidbody = null;
	AITankController aiController = null;
	SoundController soundController = null;
	CameraController cameraController = null;
	CombineChildren bodyCombineChildren = null;
	CombineChildren turretCombineChildren = null;

	/// <summary>
	/// Pivot for the road-wheel UV rotation. R*offset - offset rotates texture coordinates about
	/// (0.5, 0.5).
	/// </summary>
	Vector3 offset=new Vector3(-0.5f,-0.5f,0);

	float currentRightWheelRotation=0;
	float currentLeftWheelRotation=0;

	// Use this for initialization
	protected override void SubStart() {
		// Every lookup below uses a fixed hierarchy path. Transform.Find returns null when a path
		// is missing, and the chained Find and GetComponent calls then throw.
		myTransform = transform;

		myRigidbody = rigidbody;
		myCamera = myTransform.Find("Camera");
		turret = myTransform.Find("CannonHouse");
		turretRendererTransform = myTransform.Find("CannonHouse/TurretRenderers");
		blowoutHatch1 = turretRendererTransform.Find("BlastDoor1");
		blowoutHatch2 = turretRendererTransform.Find("BlastDoor2");
		turretCombineChildren = turretRendererTransform.GetComponent(typeof(CombineChildren)) as CombineChildren;
		bodyRendererTransform = myTransform.Find("lmudguard/lmudguard");
		armorTileTransform = myTransform.Find("lmudguard").Find("ArmorTiles");
		bodyCombineChildren = myTransform.Find("lmudguard").GetComponent(typeof(CombineChildren)) as CombineChildren;

		CommanderFiftyCal = turret.Find("M2_Dummy");
		CommanderFiftyCalBody = turret.Find("M2_Dummy/M2 new");
		CommanderFiftyCalBarrelTip = turret.Find("M2_Dummy/M2 new/M2 Barerel Tip");
		CoaxialBarrelTip = turret.Find("Cannon/CannonDummy/TurretCoeaxial/Coeaxial_Dummy");
		mainGunSightHelper = turret.Find("MainGunSight helper");
		mainGunBarrel = turret.Find("Cannon/CannonDummy/Cannon 1");
		mainGunRotationHelper = turret.Find("Cannon/CannonDummy");
		mainGunRendererTransform = turret.Find("Cannon/CannonDummy/TurretCoeaxial");
		mainGunBarrelTip = turret.Find("Cannon/CannonDummy/Cannon 1/Granate_Dummy");
		aiController = myTransform.GetComponent(typeof(AITankController)) as AITankController;
		soundController = myTransform.GetComponent(typeof(SoundController)) as SoundController;

		// Only a tank with a Camera child gets a cameraController; the blur and projectile-camera
		// calls check it first.
		if (myCamera) {
			cameraController = myCamera.GetComponent(typeof(CameraController)) as CameraController;
			cameraController.Init();
		}


		// fix physics

		myRigidbody.mass = intendedMass; // Very important for physicsmodel to work

		//we are offseting the center of mass manually instead for sight of performance
		myRigidbody.centerOfMass+=new Vector3(0,-1,0);
		// Element 0 of the belt renderer's materials is the scrolling track, and element 1 carries
		// the road-wheel rotation matrix.
		rightTrack = myTransform.Find("Track_Right/Bones/Belt").renderer.material;
		leftTrack = myTransform.Find("Track_Left/Bones/Belt").renderer.material;

		leftDriveWheel = myTransform.Find("Track_Left/Drive Wheel");
		rightDriveWheel = myTransform.Find("Track_Right/Drive Wheel");

		// The last positions start at the current wheel positions, so the first animation frame
		// sees no movement.
		leftLastPos=leftDriveWheel.position;
		rightLastPos=rightDriveWheel.position;

		rightRoadWheels= myTransform.Find("Track_Right/Bones/Belt").renderer.materials[1];
		leftRoadWheels =  myTransform.Find("Track_Left/Bones/Belt").renderer.materials[1];

		//transforms etc.
		mainGunFiring = myTransform.Find("CannonHouse/Cannon").animation;

		if (mainGunFiring){
			mainGunFiring.Play();

			foreach (AnimationState state in mainGunFiring){
				// Playback is slowed so the clip spans the reload delay, with 0.5 as the lowest
				// speed. Example: a 4 s clip with an 8 s delay gives 0.5, and a 2 s clip would
				// give 0.25, which is raised to 0.5.
				state.speed=Mathf.Clamp(state.length/mainGunReloadDelay,0.5f,float.PositiveInfinity);
			}
		}

		aimDirection=myTransform.forward;

		if (CoaxialBarrelTip) {
			Transform fx = Instantiate(machineGunFireFXPrefab, CoaxialBarrelTip.position, CoaxialBarrelTip.rotation) as Transform;
			// Each flash emitter is parented to the barrel tip's parent so it follows the gun as
			// it rotates.
			fx.parent = CoaxialBarrelTip.parent;
			coaxialFx = fx.particleEmitter;
		}

		if (CommanderFiftyCalBarrelTip) {
			Transform fx = Instantiate(machineGunFireFXPrefab, CommanderFiftyCalBarrelTip.position, CommanderFiftyCalBarrelTip.rotation) as Transform;
			fx.parent = CommanderFiftyCalBarrelTip.parent;//Ugly way of doing this but I can animatie my fx then :) to simulate fastrof
			fiftyCalFx = fx.particleEmitter;
		}

		//find current rotation of turret
		currentTurretAngle = Vector3.Angle(myTransform.forward, Vector3.forward) * -Mathf.Sign(Vector3.Dot(Vector3.forward, myTransform.right));
		if(currentTurretAngle<0){
			currentTurretAngle+=360;
		}
		gunSightRotationY=currentTurretAngle;

		//dirt
		if (DirtSprayParticlePrefab) {
			dirtSpray = (Instantiate(DirtSprayParticlePrefab,myTransform.position,myTransform.rotation) as GameObject).transform;
			dirtSpray.parent = myTransform;
			// The dirt emitter is spawned switched off.
			dirtSpray.particleEmitter.emit = false;
		}

		// The three muzzle emitters start with emit off and are parented to the barrel tip. Firing
		// uses Emit bursts or toggles emit for a time.
		mainGunFireFlashEffect =((GameObject)Instantiate(mainGunFireFlash,mainGunBarrelTip.position,mainGunBarrelTip.rotation)).transform.particleEmitter;
		mainGunFireFlashEffect.emit=false;
		mainGunFireFlashEffect.transform.parent= mainGunBarrelTip;

		mainGunFireBlowbackSmokeEffect =((GameObject)Instantiate(mainGunFireBlowbackSmoke,mainGunBarrelTip.position,mainGunBarrelTip.rotation)).transform.particleEmitter;
		mainGunFireBlowbackSmokeEffect.emit=false;
		mainGunFireBlowbackSmokeEffect.transform.parent= mainGunBarrelTip;

		mainGunFireInitialSmokeEffect =((GameObject)Instantiate(mainGunFireInitialSmoke,mainGunBarrelTip.position,mainGunBarrelTip.rotation)).transform.particleEmitter;
		mainGunFireInitialSmokeEffect.emit=false;
		mainGunFireInitialSmokeEffect.transform.parent= mainGunBarrelTip;

		//select projectile 
		selectedProjectile = MainGunRounds [selectedProjectileIndex].projectilePrefab.GetComponent(typeof(Projectile)) as Projectile;
		SetMuzzleVelocity ();

		StartCoroutine (HandleTrackAVAnimation());
		StartCoroutine (HandleSidewaysLimiter());
	}


	//Side Limiter Force
	IEnumerator HandleSidewaysLimiter(){

		// Runs once per physics step for the tank's life, including after Destroyed disables the
		// component, since disabling does not stop coroutines.
		while (true) {
			//Calculate unwanted sideways velocity from current speed

			Vector3 localVelocity = myTransform.InverseTransformDirection (myRigidbody.velocity);

			//Apply force in sideways direction
			myRigidbody.AddForce (-localVelocity.x * myTransform.right * myRigidbody.mass * 50);

			//Lets reset local velocity
			localVelocity.x = 0;

			//transform new local velocity		
			Vector3 realVelocity = myTransform.TransformDirection (localVelocity);
			
			// The local sideways velocity is zeroed outright, so the hull never slides sideways.
			// The opposing force added above acts on top of this.
			myRigidbody.velocity = realVelocity;
			
			yield return new WaitForFixedUpdate();
		}
	}

	//Animations for the wheel like tracks
	IEnumerator HandleTrackAVAnimation(){
		while (true) {

			// Only AI tanks and the third-person view animate tracks; in crew seats the tracks are
			// not visible.
			if (tanktype == TankType.AI || IsThirdPerson()) {
				Vector3 leftLinearMovement = (leftDriveWheel.position - leftLastPos);

				// Movement up to 0.02 units is carried over until it adds up past the threshold,
				// because leftLastPos updates only inside this branch.
				if (leftLinearMovement.magnitude > 0.02f) {
					float leftWheelRevolutionsPrSec = Mathf.Abs (myTransform.InverseTransformPoint (leftLastPos).z
					- myTransform.InverseTransformPoint (leftDriveWheel.position).z); //relative speed
					leftLastPos = leftDriveWheel.position;
                
					// The hull-local z distance gives the amount; the sign of the movement along
					// forward gives the direction.
					float leftTrackSpeed = leftWheelRevolutionsPrSec * Mathf.Sign (Vector3.Dot (leftLinearMovement, myTransform.forward)); //speed for rotating wheels (need correct direction)


					// Scrolling the texture offset by the distance times the tiling makes the belt
					// appear to run.
					leftTrack.mainTextureOffset += new Vector2 (0, leftTrackSpeed) * leftTrack.mainTextureScale.y; //scroll in tracks
					

					leftDriveWheel.RotateAround (leftDriveWheel.right, leftTrackSpeed * 2.110f); //rotate drivewheel
					


					Vector3 rightLinearMovement = (rightDriveWheel.position - rightLastPos);

					// The right-track update sits inside the left-track branch, so it runs only on
					// frames where the left wheel passed its threshold.
					if (rightLinearMovement.magnitude > 0.02f) {
						float rightWheelRevolutionsPrSec = Mathf.Abs (myTransform.InverseTransformPoint (rightLastPos).z
					- myTransform.InverseTransformPoint (rightDriveWheel.position).z); //relative speed
						rightLastPos = rightDriveWheel.position;
                    
						float rightTrackSpeed = rightWheelRevolutionsPrSec * Mathf.Sign (Vector3.Dot (rightLinearMovement, myTransform.forward)); //speed for rotating wheels (need correct direction

						rightTrack.mainTextureOffset += new Vector2 (0, rightTrackSpeed) * rightTrack.mainTextureScale.y; //scroll in tracks

						rightDriveWheel.RotateAround (rightDriveWheel.right, rightTrackSpeed * 2.110f); //rotate drivewheel


						// The accumulated angle is -70 degrees per unit of track travel. The TRS
						// matrix turns the UVs about the texture centre, and the shader reads it
						// as _Rotation.
						Quaternion rotation = Quaternion.Euler (0, 0, currentRightWheelRotation += rightTrackSpeed * -70f);
						Vector3 position = rotation * offset - offset;

						Matrix4x4 m = Matrix4x4.TRS (position, rotation, new Vector3 (1.0f, 1.0f, 1.0f));
						rightRoadWheels.SetMatrix ("_Rotation", m);


						rotation = Quaternion.Euler (0, 0, currentLeftWheelRotation += leftTrackSpeed * -70f);
						position = rotation * offset - offset;

						m = Matrix4x4.TRS (position, rotation, new Vector3 (1.0f, 1.0f, 1.0f));
						leftRoadWheels.SetMatrix ("_Rotation", m);
					
					}
				}
			}
			yield return 0;	
		}
	}


    //Plugin_Range
    IEnumerator Range(){
        // The loop body runs once and ends at the break. LateUpdate starts it only while
        // currentlyRanging is false, so at most one run is active.
        while (true) {
			currentlyRanging = true;

			// Casts up to 4000 units along the gunner's camera on the player range mask,
			// collecting every hit.
			RaycastHit[] hits = Physics.RaycastAll(myCamera.position,myCamera.forward,4000f,LayerController.playerTankRangeMask);

			//sort collection
			for(int i=0; i< hits.Length - 1; i++){
			// Bubble sort by distance, yielding a frame after each swap, so sorting many hits
			// spreads over several frames.
			for( int j=0; j < hits.Length - 1; j++){
				if (hits[j].distance > hits[j+1].distance){
						RaycastHit tmp = hits[j];
						hits[j] = hits[j+1];
						hits[j+1]=tmp;	
						yield return 0;
					}
				}
			}

			foreach(RaycastHit hit in hits){//select first hit that make sense

				// A destructible building counts only where WallBlockingAtPoint is true there;
				// otherwise the next hit is tried.
				if(hit.collider.gameObject.layer==LayerController.destructableBuildingLayer){
					WallController wall = hit.collider.GetComponent(typeof(WallController)) as WallController;
					if(wall && wall.WallBlockingAtPoint(hit.point)){
						currentTargetRange=Mathf.Clamp(hit.distance,20f,float.PositiveInfinity);
						break;
					}
				}else{
					// The nearest hit wins, with a 20 m floor. Example: a hit at 12 m sets the
					// range to 20. With no hits the old range stays.
					currentTargetRange=Mathf.Clamp(hit.distance,20f,float.PositiveInfinity);
					break;
				}

				yield return 0;

			}

            currentlyRanging=false;
            break; //allways break! we dont want the same coorotine running twice!!

        }
    }


    void LateUpdate(){

		// Steering turns the transform directly at 40 degrees per second at full input, not
		// through physics.
		if (!cannotMove && Mathf.Abs (inputController.steerInput) > 0.02f) {

			myTransform.Rotate (new Vector3 (0, inputController.steerInput * Time.deltaTime * 40, 0));

        }

		if (IsPlayer()) {

			if(!IsThirdPerson()){

				// Resetting zeroes only the tracking rates, so the sight stops moving where it is.
				if(inputController.resetTurretRotation){
					gunSightY=0;//sight y rotation var -20f is min
					gunSightX=0;
				}

				if(IsGunner()){
					if(targetAssistEnabled && (inputController.MouseX!=0 || inputController.MouseY!=0)){
					
						// Mouse input scaled by field of view over 80, so zooming in slows the
						// tracking. The step is capped at ±3 before the time scaling, and the rate
						// is then limited to ±36 degrees per second.
						gunSightX+=Mathf.Clamp(inputController.MouseX*(myCamera.camera.fieldOfView/80),-3f,3f)*Time.deltaTime*10;
						gunSightY+=Mathf.Clamp(inputController.MouseY*(myCamera.camera.fieldOfView/80),-3f,3f)*Time.deltaTime*10;
                        
						gunSightX=Mathf.Clamp(gunSightX,-maxSightAnglePrSecond,maxSightAnglePrSecond);
						gunSightY=Mathf.Clamp(gunSightY,-maxSightAnglePrSecond,maxSightAnglePrSecond);

					}else if((inputController.MouseX!=0 || inputController.MouseY!=0)){//Free flying gunsight

						// Free mode clears any tracking rate and moves the sight angles directly,
						// at most 36 degrees per second.
						gunSightY=0;
						gunSightX=0;
						gunSightRotationY+=Mathf.Clamp(inputController.MouseX*(myCamera.camera.fieldOfView/80)*Time.deltaTime*10,-maxSightAnglePrSecond*Time.deltaTime,maxSightAnglePrSecond*Time.deltaTime);
						gunSightRotationX+=Mathf.Clamp(inputController.MouseY*(myCamera.camera.fieldOfView/80)*Time.deltaTime*10,-maxSightAnglePrSecond*Time.deltaTime,maxSightAnglePrSecond*Time.deltaTime);
					}

					if(inputController.findTargetRange && !currentlyRanging){
						StartCoroutine(Range());
					}
				}

				

				// Tracking rates turn into sight movement here. A rate of 2 degrees per second
				// moves the sight 2 degrees each second until it is reset.
				gunSightRotationY+=gunSightX*Time.deltaTime;
				gunSightRotationX+=gunSightY*Time.deltaTime;
				

			}else{//third person sight

				gunSightY=0;//sight y rotation var -20f is min
				gunSightX=0;
				// The sight pitch follows the camera. Looking level gives 0, and looking 10
				// degrees down gives an angle of 100 from up, so 10.
				gunSightRotationX=Vector3.Angle(Vector3.up, myCamera.forward)-90;
				gunSightRotationY+=Mathf.Clamp(inputController.MouseX*0.2f,-maxSightAnglePrSecond*Time.deltaTime*2,maxSightAnglePrSecond*Time.deltaTime*2);

			}



			//USE TO LIMIT SIGHT ELEVATION

			//find abs vertical rotatrion of gunbarrel - minus are for rotating down as an absolute number
			Vector3 verticalVector = turret.InverseTransformDirection(mainGunSightHelper.forward);
			verticalVector.y = 0;
			verticalVector = turret.TransformDirection(verticalVector);
			float verticalAngle = Vector3.Angle(Vector3.up, verticalVector)-90;//this is the absolute elevation of gun

			//find max and min elevation for sight
			gunSightRotationX = Mathf.Clamp(gunSightRotationX, -20f+verticalAngle, 20f+verticalAngle);

			// At either limit the vertical tracking rate is cleared, so it cannot keep pushing
			// against the clamp.
			if ((gunSightRotationX== 20f+verticalAngle || gunSightRotationX== -20f+verticalAngle)){
				gunSightY=0;
			}

			//GUNSIGHT COMPENSATION		
			//horizontal movement
			float projectileTOI = currentTargetRange/currentMuzzleVelocity;
			// Target crossing speed implied by the tracking rate: 1 degree per second at 1000 m is
			// about 17.45 m/s, giving about 11.6 m of lead over 0.667 s.
			float targetMovementPerSec = currentTargetRange*Mathf.Tan(gunSightX*Mathf.Deg2Rad) ;
			// The tank's own velocity across the sight line is scaled by the flight time, then
			// signed by which side of the hull the sight points to.
			float tankMovementInterferenceAmountHorizontal=Vector3.Project(myRigidbody.velocity, Vector3.Cross(mainGunSightHelper.forward, Vector3.up)).magnitude*projectileTOI;
			tankMovementInterferenceAmountHorizontal = tankMovementInterferenceAmountHorizontal*-Mathf.Sign(Vector3.Dot(transform.right, mainGunSightHelper.forward));
			float horizontalMovementComp = targetMovementPerSec*projectileTOI;
			horizontalMovementComp += tankMovementInterferenceAmountHorizontal;




			// A base correction for a 1 m offset at range: 0.057 degrees at 1000 m.
			float bulletTimeComp = Mathf.Atan(1/currentTargetRange)*Mathf.Rad2Deg;

			//adding target led with projectile time of travel
			if (targetAssistEnabled) {
					// Lead is added only with target assist. 11.6 m at 1000 m adds about 0.66
					// degrees.
					bulletTimeComp += (Mathf.Atan (horizontalMovementComp / currentTargetRange) * Mathf.Rad2Deg); 
			}

		
			//move the coorotate point towards the target

			float extraAngle = gunSightRotationY-currentTurretAngle;
			// Only the upper wrap is handled. Adding extraAngle leaves currentTurretAngle equal to
			// the sight yaw plus the horizontal correction.
			if(extraAngle>180){
				extraAngle-=360;
			}
			extraAngle += bulletTimeComp;
			
			currentTurretAngle += extraAngle;

			// Low-angle ballistic elevation, half of asin(g*R/v^2): 1000 m at 1500 m/s gives about
			// 0.125 degrees. If 9.81*R exceeds v^2, Asin gets an argument above 1 and returns NaN.
			float neededAngle = Mathf.Rad2Deg*((Mathf.Asin(9.81f*currentTargetRange/(currentMuzzleVelocity*currentMuzzleVelocity)))/2);


			//vertical
			targetMovementPerSec = currentTargetRange*Mathf.Tan(gunSightY*Mathf.Deg2Rad);
			projectileTOI = currentTargetRange/currentMuzzleVelocity;
			horizontalMovementComp = targetMovementPerSec*projectileTOI;

			bulletTimeComp = Mathf.Atan(horizontalMovementComp/currentTargetRange)*Mathf.Rad2Deg;


			neededAngle -= bulletTimeComp;
			// Angle subtended by a 0.66 offset at the target range, 0.038 degrees at 1000 m.
			float overBarrelDeviation = Mathf.Atan(0.66f/currentTargetRange) * Mathf.Rad2Deg;
			// In Unity a negative X rotation pitches up, so subtracting the elevation and
			// corrections raises the barrel above the sight line.
			neededAngle = gunSightRotationX-overBarrelDeviation-neededAngle ;


			aimDirection = Quaternion.Euler(neededAngle, currentTurretAngle, 0)*Vector3.forward;

		}


		// Non-player tanks skip the sight block and reach this point with whatever aimDirection
		// they already hold.
		Vector3 transformedDirection = myTransform.InverseTransformDirection(aimDirection);//local coordinates of aim direction
		float xAngle = -90+Vector3.Angle(Vector3.up, transformedDirection);

		float yAngle = Vector3.Angle(Vector3.forward, new Vector3(transformedDirection.x, 0, transformedDirection.z)) * Mathf.Sign(Vector3.Dot(Vector3.right, new Vector3(transformedDirection.x, 0, transformedDirection.z)));
		if(yAngle<0){
			yAngle+=360;
		}

		//gun traverse lock
		float dirWanted = (turret.localEulerAngles.y-yAngle);
		// Wraps the yaw error into -180..180 so the turret takes the short way. Example: turret
		// 350 and wanted 10 gives 340, then -20, so it turns 20 degrees through 0.
		if(dirWanted<-180){
			dirWanted=360+dirWanted;
		}
		if(dirWanted>180){
			dirWanted-=360;
		}

		// Traverse is limited to 36 degrees per second.
		turret.localEulerAngles -= new Vector3(0, Mathf.Clamp(dirWanted, -maxTurretAnglePrSecond*Time.deltaTime, maxTurretAnglePrSecond*Time.deltaTime), 0);

		//limit barrel to elevation
		if (reloatimer + mainGunReloadDelay * 0.75f < Time.time) {

			// 0 means the turret points straight back over the hull.
			float turretCenterLocalAngle = Mathf.Abs(turret.localEulerAngles.y-180);

			//back
			if(turretCenterLocalAngle<40){
				maxDown=0;//limit so we dont go through ground
			}
			if(turretCenterLocalAngle>40 && turretCenterLocalAngle<55){
				// Over the back deck depression is ramped from 0 at 40 degrees off the rear to 9
				// at 55. Example: 47.5 gives 4.5.
				maxDown=9*((turretCenterLocalAngle-40)/(55-40));
			}

			mainGunRotationHelper.localEulerAngles = new Vector3(Mathf.Clamp(xAngle,maxUp,maxDown),0 , 0);
		} else if (reloatimer + mainGunReloadDelay * 0.6f < Time.time) {
			
			float turretCenterLocalAngle = Mathf.Abs(turret.localEulerAngles.y-180);
			
			//back
			if(turretCenterLocalAngle<40){
				maxDown=0;//limit so we dont go through ground
			}
			if(turretCenterLocalAngle>40 && turretCenterLocalAngle<55){
				maxDown=9*((turretCenterLocalAngle-40)/(55-40));
			}

			// LerpAngle handles the 0/360 wrap of localEulerAngles.x while easing toward the
			// target.
			mainGunRotationHelper.localEulerAngles = new Vector3(Mathf.LerpAngle(mainGunRotationHelper.localEulerAngles.x, Mathf.Clamp(xAngle, maxUp, maxDown), Time.deltaTime*3) , 0 , 0);
		}else if(reloatimer + 0.5f < Time.time){
			mainGunRotationHelper.localEulerAngles = new Vector3(Mathf.LerpAngle(mainGunRotationHelper.localEulerAngles.x, maxUp*0.5f, Time.deltaTime*1), 0, 0);
		}

		//make the gunsigt of the tank follow the turret correctly
		if(IsPlayer()){
			mainGunSightHelper.rotation=Quaternion.Euler(gunSightRotationX, gunSightRotationY, 0 );
			// The world rotation is set first, then the local roll is cleared so the sight keeps
			// no roll the hull tilt might add.
			mainGunSightHelper.localEulerAngles=new Vector3(mainGunSightHelper.localEulerAngles.x,mainGunSightHelper.localEulerAngles.y,0);
		}

		if (inputController.ChangeMainGunAmmo) {
			selectedProjectileIndex++;
			// Cycles through the rounds, wrapping from the last back to 0.
			if (selectedProjectileIndex == MainGunRounds.Length) {
				selectedProjectileIndex = 0;
			}
			selectedProjectile = MainGunRounds [selectedProjectileIndex].projectilePrefab.GetComponent(typeof(Projectile)) as Projectile;
			SetMuzzleVelocity ();

			// Changing rounds restarts the whole reload timer.
			reloatimer=Time.time;
			soundController.StartCoroutine(soundController.PlayMainGunReadySound(1f));
		}

        // Fires only after the full delay, never from the commander's machine-gun seat, and only
        // while the selected round count is above 0.
        if (inputController.ShootMainGun && reloatimer + mainGunReloadDelay < Time.time && !IsCommanderFiftyCal() && (MainGunRounds[selectedProjectileIndex].count>0)) { 
			MainGunRounds[selectedProjectileIndex].count--;
			reloatimer=Time.time;

			soundController.FireMainGun();
			if(cameraController){
				cameraController.AddBlur(4);
			}

			// Spawned 1 unit ahead of the tip along the barrel, with the barrel's rotation.
			GameObject bullet = Instantiate(MainGunRounds[selectedProjectileIndex].projectilePrefab, mainGunBarrelTip.position+mainGunBarrel.forward, mainGunBarrel.rotation) as GameObject;
			(bullet.GetComponent(typeof(Projectile)) as Projectile).firedBy = this;


			//other effects
			mainGunFireInitialSmokeEffect.Emit();
			StartCoroutine(HandleMainGunFireBlowbackSmokeEffect());

			StartCoroutine(HandleMainGunFireFlashEffect());

			//bullettimecamera
			if(inputController.ToggleBulletCamera && cameraController){
				// With the bullet camera toggled, the camera follows this shell.
				cameraController.SetProjectileCamera(bullet.transform);
			}


			Instantiate (impactFx, myTransform.position - myTransform.up*1.25f, myTransform.rotation); //place in trackwheels root

			//animation
			if(mainGunFiring){
				mainGunFiring.Play();
			}

			//add sideway forces for opposite direction of fire direction
			float recoilFactor = 0.5f+Mathf.Abs(Vector3.Dot(mainGunBarrelTip.forward, myTransform.forward));

			myRigidbody.AddForceAtPosition(mainGunBarrelTip.forward*-40*recoilFactor*myRigidbody.mass, mainGunBarrelTip.position);

		}

		// Everything below is player-only: assist toggle, coaxial gun, commander's gun and camera
		// update.
		if(IsAI()){
			return;
		}


		if (inputController.toggleTargetAssist) {
			targetAssistEnabled=!targetAssistEnabled;
		}

	


		// One coaxial round every 0.09 s, about 11 per second, while the fire input is held.
		if (inputController.ShootMachineGun && CoaxialReloatimer + 0.09f < Time.time) {
			CoaxialReloatimer = Time.time;

			Vector3 direction = CoaxialBarrelTip.forward + UnityEngine.Random.Range (-maximumMachineGunSpread, maximumMachineGunSpread) * CoaxialBarrelTip.right + UnityEngine.Random.Range (-maximumMachineGunSpread, maximumMachineGunSpread) * CoaxialBarrelTip.up; 
			
			GameObject bullet = Instantiate (coaxialBulletPrefab, CoaxialBarrelTip.position, Quaternion.LookRotation(direction)) as GameObject;
			(bullet.GetComponent(typeof(Projectile)) as Projectile).firedBy = this;
			

			//other effects
			coaxialFx.Emit ();
			StartCoroutine (HandleCoaxialLight ());

			soundController.FireCoaxial ();

		} else if (CoaxialReloatimer + 0.2f < Time.time) {
			soundController.StopCoaxial();
		}




		if (IsCommanderFiftyCal()) {
			// Commander gun yaw is not clamped; pitch is held between -25 and 12 degrees.
			commanderFiftyCalYrotation+=inputController.MouseX*Time.deltaTime*15;
			CommanderFiftyCal.localRotation = Quaternion.Euler(0, commanderFiftyCalYrotation, 0);
			commanderFiftyCalXrotation=Mathf.Clamp(commanderFiftyCalXrotation+=inputController.MouseY*Time.deltaTime*35, -25f, 12f);
			CommanderFiftyCalBody.localRotation = Quaternion.Euler(commanderFiftyCalXrotation, 0, 0);

			if (inputController.ShootCommander50Cal) {

				//shake camera
				myCamera.localPosition = UnityEngine.Random.Range(-0.02f,0.02f)*myCamera.up+ UnityEngine.Random.Range(-0.02f,0.02f)*myCamera.right;

				// One round every 0.2 s, with spent-case debris spawned 1.5 units behind the tip.
				if (CommanderFiftyCalReloadtimer + 0.2f < Time.time) {
					CommanderFiftyCalReloadtimer = Time.time;
					cameraController.AddBlur(0.05f);

					Vector3 direction = CommanderFiftyCalBarrelTip.forward + UnityEngine.Random.Range (-maximumMachineGunSpread, maximumMachineGunSpread)*CommanderFiftyCalBarrelTip.right + UnityEngine.Random.Range (-maximumMachineGunSpread, maximumMachineGunSpread)*CommanderFiftyCalBarrelTip.up; 

					GameObject bullet = Instantiate (fiftyCalBulletPrefab, CommanderFiftyCalBarrelTip.position+CommanderFiftyCalBarrelTip.forward, Quaternion.LookRotation(direction)) as GameObject;
					(bullet.GetComponent(typeof(Projectile)) as Projectile).firedBy = this;
					
					//other effects
					fiftyCalFx.Emit ();

					if (!CommanderFiftyCalBarrelTip.audio.isPlaying) {
						CommanderFiftyCalBarrelTip.audio.Play ();
					}

					foreach(GameObject debris in fiftyCalDebrisPrefabs){
						Instantiate (debris, CommanderFiftyCalBarrelTip.position - CommanderFiftyCalBarrelTip.forward*1.5f, CommanderFiftyCalBarrelTip.rotation);
					}
				}


			} 
		}

		// The gun's audio loop stops 0.2 s after the last shot.
		if ((CommanderFiftyCalReloadtimer + 0.2f < Time.time) && (CommanderFiftyCalBarrelTip.audio.isPlaying)) {
			CommanderFiftyCalBarrelTip.audio.Stop ();
		}

		cameraController.LUpdate ();
	}

	IEnumerator HandleMainGunFireBlowbackSmokeEffect(){
		// Blowback smoke emits from 0.5 s to 2.5 s after the shot.
		yield return new WaitForSeconds(0.5f);
		mainGunFireBlowbackSmokeEffect.emit = true;
		yield return new WaitForSeconds(2f);
		mainGunFireBlowbackSmokeEffect.emit = false;
	}

	IEnumerator HandleMainGunFireFlashEffect(){
		
		mainGunFireFlashEffect.Emit();
		
		mainGunFireFlashEffect.light.enabled = true;
		mainGunFireFlashEffect.light.intensity = 5;
		// Intensity falls 0.2 per physics step from 5, so it takes 25 steps, 0.5 s at a 0.02 s
		// step.
		while (mainGunFireFlashEffect.light.intensity > 0) {
			mainGunFireFlashEffect.light.intensity -= 0.2f; 
			yield return new WaitForFixedUpdate();
		}
		mainGunFireFlashEffect.light.enabled = false;
	}


	IEnumerator HandleCoaxialLight(){
		coaxialFx.light.enabled = true;
		// The coaxial light stays on for a single frame per shot.
		yield return 0;
		coaxialFx.light.enabled = false;	
	}




	public override void HitArmorDefeatingImpact (RaycastHit hit, Vector3 hitDirection, Projectile p)
	{
		if (cameraController) {//motion blurr
			cameraController.AddBlur(100.5f);
		}
		
		// Only impacts above 35000 knock off an armor tile.
		if(p.impactForce>35000f){
			DetachArmorTilesDirectImpact(hit.point,p);
		}
		
		if(aiController){
			soundController.TakingFire();
			aiController.SetHit(p.firedBy);
		}
		
		//check if penetration went well or not
		if (p.projectileState == Projectile.ProjectileState.Stopped) {
			ApplyVertexColorAtHitPoint(hit.point, 1f);
		} else if (p.projectileState == Projectile.ProjectileState.Penatrated) {
			if(!destroyed){
				Destroyed ();

			}
			ApplyVertexColorAtHitPoint(hit.point, 2f);
		}
		
	}

	void Destroyed (){
		destroyed = true;
		// Disabling the component stops FixedUpdate and LateUpdate but not the running coroutines.
		enabled = false;

		Transform smoke = Instantiate (DestroyedSmokeEffect, myTransform.position, myTransform.rotation) as Transform;
		smoke.parent = myTransform;

		foreach (ZWheel wheel in gameObject.GetComponentsInChildren(typeof(ZWheel))) {
			wheel.SetDestroyed ();
		}



		//disable soundControllers
		if(soundController){
			soundController.SetDestroyed(true);
		}

		if(aiController){
			aiController.SetDestroyed(true);
		}
		if (cameraController) {
			cameraController.SetDestroyed (true);
		}

		// Independent rolls: about a 50% chance of an extra explosion effect, then about 10% that
		// the turret is blown off.
		if (UnityEngine.Random.value > 0.5f) {
			Transform explosion = Instantiate(TurretExplodeEffect,turret.position,turret.rotation) as Transform; 
			explosion.parent = myTransform;
		}	
		
		if (UnityEngine.Random.value > 0.9f) {
			Transform explosion = Instantiate(TurretExplodeEffect,turret.position,turret.rotation) as Transform; 
			explosion.parent = myTransform;
			Rigidbody turretBody = turret.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody ;
			// Unparenting with a new rigidbody at a tenth of the hull mass lets the turret fly
			// free.
			turret.parent = null;
			
			turretBody.mass = intendedMass*0.1f;
			turretBody.AddForce ( Vector3.up * intendedMass * 50 * UnityEngine.Random.Range(-2,2));
			turretBody.AddTorque ( Mathf.Sign(UnityEngine.Random.Range(-1,1))*Vector3.up * 100 * intendedMass);
		}else{
			// A turret that stays on is tilted up to 5 degrees about two axes and its barrel bent.
			turret.RotateAround(turret.right, UnityEngine.Random.Range(-5f,5f) * Mathf.Deg2Rad);
			turret.RotateAround(turret.forward, UnityEngine.Random.Range(-5f,5f) * Mathf.Deg2Rad);

			//warping the gun tube
			WarpGunBarrel();
			
			// Each hatch has its own 50% roll: it gets a body and collider, turns its renderer on,
			// is unparented and lifted 0.5 before being pushed.
			if(UnityEngine.Random.value>0.5f){
				Transform hatchEffect = Instantiate(BlowoutHatchEffect,blowoutHatch1.position,turret.rotation) as Transform; 
				hatchEffect.parent = turret;
				Rigidbody hatchBody = blowoutHatch1.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody ;
				blowoutHatch1.gameObject.AddComponent(typeof(BoxCollider)) ;
				blowoutHatch1.renderer.enabled = true;
				blowoutHatch1.parent=null;
				blowoutHatch1.position += myTransform.up*0.5f;
				hatchBody.mass = 0.1f ;
				hatchBody.AddForce ( Vector3.up * 100 * UnityEngine.Random.Range(0.5f, 1.0f));
				hatchBody.AddTorque(UnityEngine.Random.onUnitSphere*200);
			}
			
			if(UnityEngine.Random.value>0.5f){
				Transform hatchEffect = Instantiate(BlowoutHatchEffect,blowoutHatch2.position,turret.rotation) as Transform; 
				hatchEffect.parent = turret;
				Rigidbody hatchBody = blowoutHatch2.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody ;
				blowoutHatch2.gameObject.AddComponent(typeof(BoxCollider)) ;
				blowoutHatch2.renderer.enabled = true;
				blowoutHatch2.parent=null;
				blowoutHatch2.position += myTransform.up*0.5f;
				hatchBody.mass = 0.1f ;
				hatchBody.AddForce ( Vector3.up * 100 * UnityEngine.Random.Range(0.5f, 1.0f));
				hatchBody.AddTorque(UnityEngine.Random.onUnitSphere*200);
			}
		}

	}

	void DetachArmorTilesDirectImpact (Vector3 hitPoint, Projectile p)
	{
		// Only the first tile whose renderer bounds contain the hit point comes off.
		foreach (Transform armorTile in armorTileTransform) {
			if(armorTile.renderer.bounds.Contains(hitPoint)){
			
			// The tile gets physics, is unparented and pushed back along the shell's path and up,
			// with a random spin.
			armorTile.gameObject.AddComponent(typeof(Rigidbody));
			armorTile.gameObject.AddComponent(typeof(BoxCollider));
				armorTile.parent = null;
				armorTile.rigidbody.AddForce(-p.transform.forward * 200+Vector3.up*300);
				armorTile.rigidbody.AddTorque(UnityEngine.Random.onUnitSphere*1000);
				armorTile.renderer.enabled=true;
				
				break;
			}
		}
		// Rerun so the combined body mesh is rebuilt without the detached tile.
		bodyCombineChildren.Start ();
		
	}

	void DetachArmorTilesExplosion (Vector3 hitPoint, Projectile p)
	{
		foreach (Transform armorTile in armorTileTransform) {
			// Every tile within a quarter of the explosive radius comes off. The cast throws if p
			// is not a ProjectileExplosive.
			if(Vector3.Distance(armorTile.position,hitPoint)<((ProjectileExplosive)p).explosiveRadius*0.25f){
				
				armorTile.gameObject.AddComponent (typeof(Rigidbody));
				armorTile.gameObject.AddComponent (typeof(BoxCollider));
				armorTile.parent = null;
				armorTile.rigidbody.AddForce (-p.transform.forward * 200 + Vector3.up * 300);
				armorTile.rigidbody.AddTorque (UnityEngine.Random.onUnitSphere * 1000);
				armorTile.renderer.enabled = true;

			}
		}
		bodyCombineChildren.Start ();
		
	}
	
	public override void HitTOW (RaycastHit hit, Vector3 hitDirection, ProjectileExplosive p)
	{

		DetachArmorTilesExplosion(hit.point, p);
		

		if(!cannotMove){
			
			// A hit more than 4.5 units behind the hull centre only immobilises the tank and adds
			// an engine effect 3.5 units back; any other hit destroys it.
			if(myTransform.InverseTransformPoint(hit.point).z<-4.5f){
				
				cannotMove=true;
				
				Transform engineEffect = Instantiate(EngineDestroyedEffect,myTransform.position-myTransform.forward*3.5f,myTransform.rotation) as Transform; 
				engineEffect.parent = myTransform;
				
			}else{//killed  
				if(!destroyed){
					Destroyed ();
				}
				
			}
			
		}else{
			// An already immobile tank is destroyed by any such hit.
			if(!destroyed){
				Destroyed ();
				
			}
			
			
		}

		ApplyVertexColorAtHitPoint (hit.point, 2f);
	}

	public void TracksHit(){
		// Immobilises the tank and marks every ZWheel destroyed, without destroying the tank.
		cannotMove=true;
		foreach (ZWheel wheel in gameObject.GetComponentsInChildren(typeof(ZWheel))) {
			
			wheel.SetDestroyed();
		}
	}

	public override void HitExplosion (Vector3 hitPoint, ProjectileExplosive p)
	{

		if(aiController){
			soundController.TakingFire();
			aiController.SetHit(p.firedBy);
		}
		DetachArmorTilesExplosion (hitPoint, p);
		// Mark strength scales with blast size: radius 10 gives 0.5.
		ApplyVertexColorAtHitPoint (hitPoint, p.explosiveRadius/20f);
	}


	Color[] SetUpColorArray(int l){
		
		Color[] colors= new Color[l];
		// Returns l entries, all white.
		for(int i=0; i<colors.Length;i++){colors[i]=Color.white;}
		return colors;
		
	}

	void ApplyVertexColorAtHitPoint(Vector3 hitPoint, float strength){

		// Marks the hull, each direct child of the turret renderers, and each armor tile.
		ApplyVertexColorToTransform(bodyRendererTransform, hitPoint, strength);


		foreach (Transform turrentMesh in turretRendererTransform) {
			//apply color damage
			
			ApplyVertexColorToTransform(turrentMesh, hitPoint, strength);

		}
		
		foreach (Transform armorTile in armorTileTransform) {
			ApplyVertexColorToTransform(armorTile, hitPoint, strength);
		}
		
		//update all available combine childrens
		turretCombineChildren.Start();
		bodyCombineChildren.Start();
		
	}

	public void WarpGunBarrel(){

		// MeshFilter.mesh gives this object its own mesh instance, so the shared asset is not
		// altered.
		Mesh mesh = (mainGunRendererTransform.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		Vector3[] vertices = mesh.vertices;

		// Random.Range(-1,1) on ints returns -1 or 0, and Mathf.Sign(0) is 1, so angleway is -1 or
		// 1.
		float angleway = Mathf.Sign(UnityEngine.Random.Range(-1,1));
		float angleheight = Mathf.Sign(UnityEngine.Random.Range(1,1));

		for(int i=0;i<vertices.Length;i++){

			float compareRange=1.2f;
			// Vertices more than 1.2 from the mesh origin bend in proportion to the excess.
			// Example: at 4.2 the excess is 3, so y moves by 0.667 and x by ±1.
			if( vertices[i].magnitude > compareRange){
				vertices[i].y += (vertices[i].magnitude-compareRange)/4.5f * angleheight ;
				vertices[i].x += (vertices[i].magnitude-compareRange)/3f * angleway ;
				}
		}
		mesh.vertices= vertices;

	}

	public override void AttachDecal(Transform decal, Transform colliderTransformHit){

		// Parenting to the hit collider makes the decal move with it, including a detached tile or
		// hatch.
		decal.parent = colliderTransformHit;

	}
}
