/*
 * Fires a missile and steers it toward the target plus a random offset, letting it go once it
 * starts moving away. Targetless units search at most every 5 seconds and sweep their aim at
 * random between searches.
 */
using UnityEngine;

public class AIEagleTruckController : AIControllerBase
{
	public EagleControllerBase ec;
	
	/// <summary>
	/// Offset of up to 20 units around the target, rolled again whenever no missile is in flight.
	/// </summary>
	Vector3 aimOffset = Random.onUnitSphere * Random.value * 20;
	
	float lastDistance = Mathf.Infinity;
	
	
	protected override void CombatInit ()
	{
	}
	
	protected override void HandleCombat ()
	{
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
			ec.aimDirection = currentTarget.position - (transform.position);
			if (Vector3.Angle(ec.aimDirection, ec.mainGunSightHelper.forward) < 5 && Vector3.Distance(transform.position, currentTarget.position) < vc.currentMuzzleVelocity*10){
				ec.FireWeapon();
			}
			aimOffset = Random.onUnitSphere * Random.value * 20;
			// The offset is forced to zero or above, so the missile aims level with or above the
			// target.
			aimOffset.y = Mathf.Abs(aimOffset.y);
			lastDistance = Mathf.Infinity;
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
		
		lastDistance = distance;
		
		Quaternion rotation = Quaternion.identity;
		// Looks toward the target one second ahead plus the offset, turning more slowly (rate 5)
		// than the close-range guidance of the other launchers.
		rotation.SetLookRotation(currentTarget.position - ec.currentMissile.position + currentTarget.rigidbody.velocity + (aimOffset));
		ec.currentMissile.rotation = Quaternion.Slerp(ec.currentMissile.rotation, rotation, Time.deltaTime*5);
		ec.currentMissile.rigidbody.velocity = ec.currentMissile.forward * ec.currentMissile.rigidbody.velocity.magnitude;
	}
}
