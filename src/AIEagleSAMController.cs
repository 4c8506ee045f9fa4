/*
 * Engages targets with a missile that this AI steers in flight. Each combat tick searches for a
 * target at most every 5 seconds while it has none, aims and fires when lined up, guides a missile
 * already in the air, or otherwise sweeps its aim at random. While ec.currentMissile is set, no
 * new shot is fired.
 */
using UnityEngine;

public class AIEagleSAMController : AIControllerBase
{
	public EagleControllerSAM ec;
	
	float lastDistance = Mathf.Infinity;
	
	
	protected override void CombatInit ()
	{
	}
	
	protected override void HandleCombat ()
	{
		ic.ShootMainGun = false;

		// Clearing a destroyed target and zeroing lastSearchTime lets the search below run in this
		// same tick.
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
			// Fires only with the sight within 5 degrees, range under 10 times muzzle velocity
			// (2000 units at 200) and no friendly in the way.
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
		// Once the distance grows, the missile has passed the target: it gets drag and gravity and
		// is let go, which frees the launcher to fire again.
		if (lastDistance < distance){
			ec.currentMissile.rigidbody.drag = 1;
			ec.currentMissile.rigidbody.useGravity = true;
			ec.currentMissile = null;
			return;
		}
		
		Vector3 aimOffset = Vector3.zero;
		Quaternion rotation;
		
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
		ec.currentMissile.rotation = Quaternion.Slerp(ec.currentMissile.rotation, rotation, Time.deltaTime*15);
		ec.currentMissile.rigidbody.velocity = ec.currentMissile.forward * ec.currentMissile.rigidbody.velocity.magnitude;
	}
}
