/*
 * Drives wheeled vehicles built on VehicleController. SubStart gathers the child WheelColliders
 * and their "Wheel" graphics, FixedUpdate pushes the rigidbody forward or halts it, and LateUpdate
 * steers the front wheels and moves each graphic to its ground contact. Hit handlers darken the
 * body with vertex colour and may shrink or blow off wheels or call Destroyed, which brakes the
 * wheels, disables this component and tells the AI. Subclasses set the weapon, centre of mass and
 * suspension around base.SubStart. The wheels and wheelGfx arrays share indexes, so RemoveWheel
 * shrinks both together.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class EagleControllerBase : VehicleController {
	/// <summary>
	/// cannotMove is set when the count equals this value exactly, so with the default of 2 the
	/// second wheel hit stops movement.
	/// </summary>
	public int WheelDisableLimit = 2;
	private int currentDisableWheelCount = 0;
	public GameObject destroyedSmokeEffect;
	
	private Transform bodyRenderer, decalRenderer;

	private CombineChildren cc;

	private AIControllerBase aic;	// AI
	
	private WheelFrictionCurve drivingFriction, stoppedFriction;
	
	protected Vector3[] orgLocalGfxPos;
	
	protected Rigidbody myRigidbody;
	
	public Transform weapon;
	public Transform WeaponLaunchPosition;
	public Transform currentMissile;

	public float reloadDelay = 30f;
	/// <summary>
	/// Starting at negative infinity makes the first reload check pass at once, because -Infinity +
	/// 30 is never greater than Time.time.
	/// </summary>
	public float reloadTimer = -Mathf.Infinity;

	protected WheelCollider[] wheels;
	protected Transform[] wheelGfx;
		
	protected override void SubStart () {
		
		// Reads the muzzle velocity from the first round's projectile prefab; with no rounds the
		// inherited value is left as it was.
		if( MainGunRounds.Length > 0 )
			currentMuzzleVelocity = (MainGunRounds[0].projectilePrefab.GetComponent(typeof(Projectile)) as Projectile).mussleVelocity;
		
		myRigidbody = rigidbody;
		
		bodyRenderer = transform.Find("BodyRenderer");

		// weapon may be unset, as on the truck; the SAM subclass assigns it before calling this
		// method so both fields pick it up.
		if( weapon )
			aimDirection = weapon.forward;
		
		if( weapon )
			mainGunSightHelper	= weapon;
		
		decalRenderer = transform.Find("DecalRenderer");

		// AttachDecal uses this CombineChildren to merge decals parented under DecalRenderer.
		cc = transform.Find("DecalRenderer").GetComponent(typeof(CombineChildren)) as CombineChildren;

		aic = transform.GetComponent(typeof(AIControllerBase)) as AIControllerBase;

		// The order of this array fixes the wheel indexes, and LateUpdate steers indexes 0 and 1.
		Component[] wheelColliders = GetComponentsInChildren(typeof(WheelCollider));
		
		wheels 			= new WheelCollider[wheelColliders.Length];
		wheelGfx 		= new Transform[wheelColliders.Length];
		orgLocalGfxPos 	= new Vector3[wheelColliders.Length];

		for( int i=0; i<wheels.Length; i++ )
			wheels[i] 		= wheelColliders[i] as WheelCollider;
		
		for( int i=0; i<wheels.Length; i++ )
			wheelGfx[i] 	= wheels[i].transform.Find("Wheel");

		for( int i=0; i<wheels.Length; i++ )
			orgLocalGfxPos[i] = wheelGfx[i].localPosition;
	}
	
	protected virtual void FixedUpdate () {
		if( inputController.accelerationInput > 0 ) {
			// Force is scaled by mass, so the resulting acceleration is (accel - steer) * 10; with
			// accel 1 and steer 0.5 that is 5 units/s², meaning positive steer reduces thrust.
			myRigidbody.AddForce( transform.forward*(inputController.accelerationInput-inputController.steerInput)*10*myRigidbody.mass );
			
			myRigidbody.drag = 0.5f;
		}
		else {
			// Without positive input the velocity is zeroed on every physics step, so the vehicle
			// stops instantly instead of coasting.
			myRigidbody.velocity = Vector3.zero;
			
			myRigidbody.drag = 1;
		}
	}
	
	void LateUpdate () {
		float velocity = myRigidbody.velocity.magnitude;
		
		int i;
		for( i=0; i<wheels.Length; i++ ) {
			// The first two wheels yaw by steerInput * 15 degrees, which is 15 at full input.
			if( i<2 )
				wheels[i].transform.localRotation = Quaternion.Euler(0,inputController.steerInput*15,0);
			
			if( wheels[i].isGrounded == true ) {
				WheelHit wheelHit;
				wheels[i].GetGroundHit( out wheelHit );
				
				// Puts the contact point in wheel space, so y is negative when the ground lies
				// below the wheel centre.
				Vector3 groundPl = wheels[i].transform.InverseTransformPoint(wheelHit.point);
				
				// With radius 0.5 and a contact at y = -0.7, the graphic is offset by -0.2 along
				// up from its original position.
				wheelGfx[i].localPosition = transform.up*(wheels[i].radius+groundPl.y)+orgLocalGfxPos[i];
				
				// Spin depends on speed magnitude only, so the wheels turn the same way when
				// reversing.
				wheelGfx[i].Rotate(velocity*1.5f,0,0);
			}
		}
	}


	public override void HitArmorDefeatingImpact (RaycastHit hit, Vector3 hitDirection, Projectile p) {		
		ApplyVertexColorAtHitPoint(hit.point, 0.1f);
		bool wheelHit = false;
		// Only the first wheel graphic within 0.3 of the hit takes damage; its collider radius
		// drops to 0.3.
		for( int i=0; i<wheels.Length; i++ ) {
			if(Vector3.Distance(wheelGfx[i].position, hit.point) < 0.3) {
				if( p.myDecal )
					Destroy(p.myDecal.gameObject);
				currentDisableWheelCount++;
				
				if (currentDisableWheelCount == WheelDisableLimit){
					cannotMove = true;
				}
				
				wheels[i].radius = 0.3f;
				wheelHit = true;
				break;
			}
		}
		// A penetrating hit that misses the wheels destroys the vehicle; wheel hits never do.
		if (!wheelHit && p.projectileState == Projectile.ProjectileState.Penatrated){
			Destroyed();
		}
		
	}
	
	/// <summary>
	/// hitCount shifts the entries after the removed one down by one; removing index 1 of four
	/// moves entries 0, 2 and 3 into slots 0, 1 and 2.
	/// </summary>
	private void RemoveWheel(int index)
	{
		int hitCount = 0;
		WheelCollider[] newWheels = new WheelCollider[wheels.Length - 1];
		Transform[] newWheelsGfx = new Transform[wheels.Length - 1];
		
		for( int i= 0;i < wheels.Length; i++ ) {
			if (i == index)
			{
				hitCount += 1;
			}
			else
			{
				newWheels[i - hitCount] = wheels[i];
				newWheelsGfx[i - hitCount] = wheelGfx[i];
			}
		}
		wheels = newWheels;
		wheelGfx = newWheelsGfx;
	}
	
	public override void HitExplosion(Vector3 hitPoint, ProjectileExplosive p) {
		// The explosion counts only within half its radius of the vehicle's pivot.
		if (Vector3.Distance(hitPoint, transform.position) < p.explosiveRadius * 0.5f)
		{
			ApplyVertexColorAtHitPoint(hitPoint, 3);
			// Walking backwards keeps the indexes still to be visited valid after RemoveWheel
			// shifts the later entries.
			for( int i=wheels.Length-1; i>-1; i-- ) {
				
				if( UnityEngine.Random.value >= 0.5f ) {
					// Each wheel has a 50% chance of leaving as light physics debris, with random
					// force and torque applied.
					wheelGfx[i].parent = null;
					
					Rigidbody rb = wheelGfx[i].gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
					rb.mass = 0.0001f;
					rb.AddForce(UnityEngine.Random.onUnitSphere*2000);
					rb.AddTorque(UnityEngine.Random.onUnitSphere*3000);

					wheelGfx[i].gameObject.AddComponent(typeof(BoxCollider));
					wheelGfx[i].gameObject.AddComponent(typeof(WheelBlowoffController));
					
					Destroy(wheels[i].gameObject);
					RemoveWheel(i);
				}
			}		
			Destroyed();
		}
	}
	
	public override void HitTOW(RaycastHit hit, Vector3 hitDirection, ProjectileExplosive p) {	
		ApplyVertexColorAtHitPoint(hit.point, 3);
		Destroyed();
	}
	
	private void Destroyed () {
		// The guard keeps repeated hits from spawning more smoke or notifying the AI twice.
		if( destroyed )
			return;
		
		Component[] wheelColliders = GetComponentsInChildren(typeof(WheelCollider));
		
		foreach( WheelCollider wc in wheelColliders ) {
			wc.brakeTorque = 20000;
		}
		
		// Sets the centre of mass height to 0 and keeps its x and z.
		rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, 0, rigidbody.centerOfMass.z);
		
		if( destroyedSmokeEffect )
			(Instantiate(destroyedSmokeEffect, transform.position, transform.rotation) as GameObject).transform.parent = transform;
		
		// A disabled component no longer receives FixedUpdate or LateUpdate, so driving and wheel
		// animation stop.
		enabled = false;
		
		destroyed = true;
		
		
		aic.SetDestroyed(true);
		
		// A missile still tracked here starts falling under gravity.
		if( currentMissile)
			currentMissile.rigidbody.useGravity = true;	
	}
	
	/// <summary>
	/// Does nothing here; the SAM and TOW subclasses override it.
	/// </summary>
	public virtual void FireWeapon () {
	}
	
	
	protected virtual void ApplyVertexColorAtHitPoint(Vector3 hitPoint, float strength)
	{
		ApplyVertexColorToTransform(bodyRenderer, hitPoint, strength);	
	}
	
	public override void AttachDecal (Transform decal, Transform colliderTransformHit) {
		if( decal.name.Contains("120") ) { // Attaches Tank decal low
			decal.parent = transform;
		}
		else { // Attaches Tank decal - common enough to be combined
			decal.parent = decalRenderer;
			// Calls cc.Start() again after reparenting so the new decal is included.
			cc.Start();
		}
	}
}

public class EagleControllerSAM : EagleControllerBase {
	
	protected override void SubStart ()
	{
		// Assigned before base.SubStart so the base sets aimDirection and mainGunSightHelper from
		// it.
		weapon = transform.Find("SAM");
		aimDirection = weapon.forward;		
		WeaponLaunchPosition = weapon.Find("MissileSpawnPoints");
		base.SubStart ();
		
		rigidbody.centerOfMass = new Vector3(0, -1.0f, -0.15f);
		
		for( int i=0; i<wheels.Length; i++ ) {
			
			JointSpring spring = new JointSpring();
			// Spring and damper scale with mass, so the suspension acts the same at any vehicle
			// weight.
			spring.spring = myRigidbody.mass * 0.675f;
			spring.damper = myRigidbody.mass*0.01f;
			spring.targetPosition = 0.65f;
			wheels[i].suspensionSpring = spring;
			wheels[i].suspensionDistance = 0.2f;
						
		}
		
		
	}
	
	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();	
		// The launcher turns continuously, regardless of aimDirection.
		weapon.RotateAround(weapon.up, Time.deltaTime*0.3f);
	}
	
	public override void FireWeapon ()
	{
		// If the last shot was at 10 s with a 30 s delay, the next one is allowed at 40 s.
		if(reloadTimer+reloadDelay <= Time.time && !mainWeaponDestroyed)
		{						
			reloadTimer = Time.time;
			Quaternion myRotation = Quaternion.identity;
			myRotation.SetLookRotation(aimDirection);
			
			// Keeps the newest projectile so Destroyed can make it fall.
			currentMissile = (Instantiate(MainGunRounds[0].projectilePrefab, WeaponLaunchPosition.position, myRotation) as GameObject).transform;
			
		}
	}
	
	protected override void ApplyVertexColorAtHitPoint(Vector3 hitPoint, float strength)
	{
		base.ApplyVertexColorAtHitPoint(hitPoint, strength);
		ApplyVertexColorToTransform(weapon, hitPoint, strength);
	}
}
	
public class EagleControllerTOW : EagleControllerBase {
	
	protected override void SubStart ()
	{
		// weapon must already be assigned, because this runs before base.SubStart.
		aimDirection = weapon.forward;
		WeaponLaunchPosition = weapon.Find("TOWLaunchPosition");
		base.SubStart ();
		
		rigidbody.centerOfMass = new Vector3(0, -1.50f, -0.15f);
		
		for( int i=0; i<wheels.Length; i++ ) {
			
			JointSpring spring = new JointSpring();
			spring.spring = myRigidbody.mass * 0.675f;
			spring.damper = myRigidbody.mass*0.01f;
			spring.targetPosition = 0.65f;
			wheels[i].suspensionSpring = spring;
			wheels[i].suspensionDistance = 0.2f;
						
		}
		
		
	}
	
	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();		
		
		// Turn is proportional to the angle off aim, and the sign comes from which side
		// aimDirection lies on; at 90° this gives 0.018 per step.
		weapon.RotateAround(weapon.up, 0.0002f * Vector3.Angle(aimDirection, weapon.forward) * Mathf.Sign(Vector3.Dot(weapon.right, aimDirection)));
	}
	
	public override void FireWeapon ()
	{
		if(reloadTimer+reloadDelay <= Time.time && !mainWeaponDestroyed)
		{						
			reloadTimer = Time.time;
			Quaternion myRotation = Quaternion.identity;
			myRotation.SetLookRotation(aimDirection);
			
			currentMissile = (Instantiate(MainGunRounds[0].projectilePrefab, WeaponLaunchPosition.position, myRotation) as GameObject).transform;
			
		}
	}
	
	protected override void ApplyVertexColorAtHitPoint(Vector3 hitPoint, float strength)
	{
		base.ApplyVertexColorAtHitPoint(hitPoint, strength);
		ApplyVertexColorToTransform(weapon.Find("TOW"), hitPoint, strength);
	}
}

public class EagleControllerTruck : EagleControllerBase {
	private Transform boxes;
	
	protected override void SubStart ()
	{
		base.SubStart ();
		
		rigidbody.centerOfMass = new Vector3(0, -1.50f, -1.00f);
		
		for( int i=0; i<wheels.Length; i++ ) {
			
			JointSpring spring = new JointSpring();
			spring.spring = myRigidbody.mass * 0.475f;
			spring.damper = myRigidbody.mass*0.05f;
			spring.targetPosition = 0.65f;
			wheels[i].suspensionSpring = spring;
			wheels[i].suspensionDistance = 0.2f;
		}
		// Looks up the TruckBoxes child that HitExplosion breaks apart.
		boxes = transform.Find("TruckBoxes");
	} // end function
	
	public override void HitExplosion (Vector3 hitPoint, ProjectileExplosive p)
	{
		if (boxes)
		{
			// Each box is shown and given a body and a collider so it falls as debris.
			foreach(Transform child in boxes)
			{
				child.renderer.enabled = true;
				child.gameObject.AddComponent(typeof(Rigidbody));
				child.gameObject.AddComponent(typeof(BoxCollider));
			}
			// Detaching before Destroy keeps the boxes alive when their parent is removed.
			boxes.DetachChildren();
			Destroy(boxes.gameObject);
		}		
		base.HitExplosion (hitPoint, p);
	} // end function
	/// <summary>
	/// After one second, makes the given transform's collider solid instead of a trigger.
	/// </summary>
	private IEnumerator MakeCollider(Transform t)
	{
		yield return new WaitForSeconds(1);
		t.collider.isTrigger = false;
	} // end function
	
	
}
