/*
 * Drives a computer tank's turret on each combat tick. It clears the fire request and drops a
 * destroyed target so a new search can start. It searches at most once every five seconds and
 * otherwise either engages the current target or sweeps the turret from side to side. Engaging
 * leads the target by its velocity times the shell's flight time and lifts the aim by a ballistic
 * angle. Fire is requested only when the barrel's horizontal heading nearly matches the sight's
 * and no friendly is in the line of fire.
 */
using UnityEngine;

public class AITankController : AIControllerBase {
	public TankController tc;
	protected override void CombatInit() {
		// Nothing ^^
	}
	protected override void HandleCombat() {
		// Cleared on every tick, so the flag stays true only on a tick where CombatTarget sets it
		// again.
		ic.ShootMainGun = false;
		
		// if we killed our target, look for another..
		if (currentTargetController != null && currentTargetController.destroyed) {
			sc.TargetDestroyed();
			ignoreVisual = false;
			currentTargetController = null;
			currentTarget = null;
			// Zeroing the search time makes the five-second check pass at once, so a new target is
			// searched for on the next tick.
			lastSearchTime = 0;
		}
		
		// Target found?
		if (currentTarget == null && lastSearchTime + 5 < Time.time) {
			SearchForTarget();
		} else if (currentTarget != null) {
			// Combat ! @ WORK
			CombatTarget();
		} else {
			// No target available, move Main Gun coolly and pointlessly to handle targets flanking us.
			DoScanTurretMovementLookingCoolAndBusy();
		}
	}
	
	private void DoScanTurretMovementLookingCoolAndBusy() {
		// The sign of sin(time * 0.35) flips about every 9 seconds, so the aim jumps between 45
		// degrees left and 45 degrees right of the hull's forward.
		tc.aimDirection = transform.forward + transform.right * Mathf.Sign(Mathf.Sin(Time.time * 0.35f));
	}
	
	protected override void CombatTarget() {
		float dist = Vector3.Distance(transform.position, currentTarget.position);
		if (!Physics.Raycast(tc.mainGunSightHelper.position, currentTarget.position - tc.mainGunSightHelper.position, dist, LayerController.aiViewBlockerMask) || ignoreVisual) {
			tc.currentTargetRange = dist;
			// Leads by flight time. For example, at 1000 m with a 1000 m/s muzzle velocity, the
			// sight points at where the target will be one second later, raised by 0.3.
			tc.mainGunSightHelper.LookAt(currentTarget.position + Vector3.up * 0.3f + currentTarget.rigidbody.velocity * (dist / tc.currentMuzzleVelocity));
			tc.aimDirection = tc.mainGunSightHelper.forward;
			// Magic, Physics and Trigonometry, oh my!
			tc.aimDirection.y -= (Quaternion.Euler(Mathf.Atan(0.8f / dist) * Mathf.Rad2Deg + 0.5f * Mathf.Rad2Deg * Mathf.Asin(9.81f * dist / (tc.currentMuzzleVelocity*tc.currentMuzzleVelocity)), 0, 0) * Vector3.forward).y;
			// If the angle is < 10 degrees, we should try and fire ;)
			if (Vector3.Dot(new Vector3(tc.mainGunSightHelper.forward.x, 0, tc.mainGunSightHelper.forward.z), new Vector3(tc.mainGunBarrel.forward.x, 0, tc.mainGunBarrel.forward.z)) > 0.98f) {
				if (!FriendlyInLineOfFire(tc.mainGunSightHelper, dist)) {
					ic.ShootMainGun = true;
				}
			}
		}
	}
}
