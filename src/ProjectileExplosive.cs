/*
 * An explosive shell: after the normal per-layer hit handling it also affects everything within
 * explosiveRadius of the impact. It pushes root rigidbodies, passes the explosion to vehicles that
 * a ray from the impact reaches, and passes it directly to nearby destructible buildings. Direct
 * vehicle hits compare the armour texture's red value with the shell's penetration.
 */
using System.Collections;
using UnityEngine;

public class ProjectileExplosive : Projectile {

	public float explosiveRadius = 1.5f;
	
	
	protected override void HandleHit (RaycastHit hit)
	{
		base.HandleHit (hit);
		// A shell that flies on has not exploded.
		if (projectileState == ProjectileState.Live) {
			return;
		}
		
		Collider[] targets  = Physics.OverlapSphere(hit.point, explosiveRadius);
		// Each root is pushed once and each vehicle takes the explosion once, however many colliders
		// it has; the vehicle hit directly has taken it already.
		ArrayList pushed = new ArrayList();
		ArrayList exploded = new ArrayList();
		exploded.Add(hit.transform);
		
		foreach (Collider target in targets) {
			
			if (target.transform.root.rigidbody && !pushed.Contains(target.transform.root)) {
				pushed.Add(target.transform.root);
				AddExplosionForceToTarget(target.transform.root.rigidbody,hit.point);
			}
			
			if (target != hit.collider) {
				if (target.gameObject.layer == LayerController.vehicleRaycastLayer) {
					RaycastHit targetHit;
					// The ray checks only the vehicle layer, so the explosion goes to the nearest
					// vehicle collider on the line toward the target's origin.
					if (Physics.Raycast(hit.point,target.transform.position-hit.point,out targetHit,
						Vector3.Distance(target.transform.position,hit.point),1 << LayerController.vehicleRaycastLayer)
						&& !exploded.Contains(targetHit.transform)) {
						exploded.Add(targetHit.transform);
						ExplosionHitVehicle(targetHit,hit);
					}
				} else if (target.gameObject.layer == LayerController.destructableBuildingLayer) {
					ExplosionHitDestructableBuilding(target,hit.point);
				}
			}
		}
	}

	protected override void HitVehicle (RaycastHit hit)
	{
	
		VehicleController vc = hit.transform.GetComponent(typeof(VehicleController)) as VehicleController;
		
		if (vc) {
			
			Color hitColor = GetColorFromRaycastHit(hit);
			// Penetration is scaled to the 0–1 colour range. Example: a depth of 82.8 gives about
			// 0.325, so armour whose red value is below that is penetrated.
			float unitDepth = penetrationDepth / 255;
			
			// A non-zero blue value marks a spot with no armour; the shell stays Live and the
			// later hits of this step are still handled.
			if (hitColor.b != 0) {
				// Do nothing - there isn't armor here
				return;
			}
			
			if (hitColor.r < unitDepth) {
				ApplyDecalAtHitPoint(DecalPenatrated,hit,true,vc);
				projectileState = ProjectileState.Penatrated;
				vc.HitArmorDefeatingImpact(hit, myTransform.forward, this);
			} else {
				ApplyDecalAtHitPoint(DecalStopped,hit,true,vc);
				// Relies on the texture and pixel cached by GetColorFromRaycastHit, so the colour
				// must be read first.
				ApplyDamageToTexture(unitDepth);
			}
			
			vc.HitExplosion(hit.point, this);
			projectileState = ProjectileState.Stopped;
			HandleHitEffectAndTerminate(hit.point,MetalStoppedHit,hit.transform.root);
		}
	}
	
	protected virtual void ExplosionHitVehicle (RaycastHit hit, RaycastHit originalHit)
	{
		VehicleController vc = hit.transform.GetComponent(typeof(VehicleController)) as VehicleController;
		if (vc) {
			vc.HitExplosion(originalHit.point, this);
		}
	}
	
	protected virtual void ExplosionHitDestructableBuilding(Collider colliderHit, Vector3 originalHitPoint) {
		WallController wallController = colliderHit.transform.GetComponent(typeof(WallController)) as WallController;
		if (wallController) {
			wallController.HitExplosion(originalHitPoint, transform, this);
		}
	}
	
	protected override void HitDestructableBuilding (RaycastHit hit)
	{	
		WallController wallController = hit.collider.GetComponent(typeof(WallController)) as WallController;
		
		// If the wall does not block at this point, the shell stays Live and flies on.
		if (wallController && wallController.WallBlockingAtPoint(hit.point)) {
			Collider[] itensToHit = Physics.OverlapSphere(hit.point,explosiveRadius, 1 << LayerController.destructableBuildingLayer);
			foreach (Collider collider in itensToHit) {
				wallController = collider.transform.GetComponent(typeof(WallController)) as WallController;
				if (collider == hit.collider) {
					wallController.HitExplosion(hit.point,transform, this);
					projectileState = ProjectileState.Stopped;
					HandleHitEffectAndTerminate(hit.point,TerrainStoppedHit,hit.transform.root);
				}
			}
		}
	}

	protected override void HitStructure (RaycastHit hit)
	{
		//structures for now just stop the munitions
		projectileState = ProjectileState.Stopped;
		HandleHitEffectAndTerminate(hit.point,TerrainStoppedHit,hit.transform.root);
	}

	private void AddExplosionForceToTarget(Rigidbody rb, Vector3 hitpoint) {
		// Example: with the default values, impactForce is about 24,180,250, which gives a force
		// of about 604.5 with no upward lift.
		float fimp = impactForce * 0.000025f;
		rb.AddExplosionForce(fimp, hitpoint, explosiveRadius, 0);
	}
	

}
