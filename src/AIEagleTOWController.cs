/*
 * Fires a missile at enemies and guides it by hand until it starts moving away from the target.
 * Targetless units search at most every 5 seconds and sweep their aim at random between searches.
 * A destroyed target is dropped at once.
 */
using UnityEngine;

public class AIEagleTOWController : AIControllerBase
{
	public EagleControllerTOW ec;
	
	float lastDistance = Mathf.Infinity;
	
	
	protected override void CombatInit ()
	{
	}
	
	protected override void HandleCombat (){
		ic.ShootMainGun = false;

		if(currentTargetController != null && currentTargetController.destroyed){
			ignoreVisual = false;
			currentTargetController = null;
			currentTarget = null;
			lastSearchTime = 0;
		}

		if (!currentTarget && lastSearchTime + 5 < Time.time){
			SearchForTarget();
		} else if (currentTarget){
			CombatTarget();
		} else {
			DoScanTurretMovementLookingCoolAndBusy();
		}
	}
	
	void DoScanTurretMovementLookingCoolAndBusy (){
		vc.aimDirection = (ec.mainGunSightHelper.forward * Random.Range(-1f, 1f)) + (ec.mainGunSightHelper.right * Random.Range(-1f, 1f));
	}
	
	protected override void CombatTarget (){
		if (!ec.currentMissile){
			float distance = Vector3.Distance(transform.position, currentTarget.position);
			ec.aimDirection = currentTarget.position - (transform.position);
			// Needs the sight within 5 degrees, range under 10 times muzzle velocity and a clear
			// line; lastDistance resets so the new missile's guidance starts fresh.
			if (Vector3.Angle(ec.aimDirection, ec.mainGunSightHelper.forward) < 5 && Vector3.Distance(transform.position, currentTarget.position) < vc.currentMuzzleVelocity*10 && !FriendlyInLineOfFire(ec.mainGunSightHelper, distance)){
				ec.FireWeapon();
				lastDistance = Mathf.Infinity;
			}
		} else {
			SteerMissile();
		}
	}
	
	void SteerMissile (){
		float distance = Vector3.Distance(ec.currentMissile.position, currentTarget.position);
		if (lastDistance < distance){
			ec.currentMissile.rigidbody.drag = 1;
			ec.currentMissile.rigidbody.useGravity = true;
			ec.currentMissile = null;
			return;
		}
		
		Vector3 aimOffset = Vector3.zero;
		Quaternion rotation;
		
		// Beyond 250 units the missile keeps its heading but is held at the shooter's height plus
		// 40; closer in it aims at the target one second ahead plus up to 30 units of random
		// horizontal scatter.
		if (distance > 250){
			aimOffset = ec.currentMissile.position + ec.currentMissile.rigidbody.velocity;
			aimOffset.y = transform.position.y+40;
		} else {
			Vector3 centreOffset = currentTarget.position;
			Vector3 jiggleOffset = new Vector3(Random.Range(-30, 30), 0, Random.Range(-30, 30));
			aimOffset = centreOffset + jiggleOffset + currentTarget.rigidbody.velocity;
		}
		
		
		lastDistance = distance;
		
		rotation = Quaternion.identity;
		rotation.SetLookRotation(aimOffset - ec.currentMissile.position);
		// Turns a fraction of the way each tick, then keeps the speed but points it along the new
		// nose direction.
		ec.currentMissile.rotation = Quaternion.Slerp(ec.currentMissile.rotation, rotation, Time.deltaTime*15);
		ec.currentMissile.rigidbody.velocity = ec.currentMissile.forward * ec.currentMissile.rigidbody.velocity.magnitude;
	}
}
