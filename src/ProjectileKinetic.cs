/*
 * Resolves a kinetic shell's impact by target kind. For a vehicle it samples a colour at the hit
 * point. The blue channel picks a branch first; then the red channel is weighed against a damage
 * value built from penetrationDepth and the impact angle to choose pass-through, stop or
 * deflection, and each branch sets projectileState and calls the base effect and decal helpers.
 */
using UnityEngine;
public class ProjectileKinetic : Projectile
{
    protected override void HitVehicle(RaycastHit hit)
    {
        
        if (MetalDebrisEffect)
        {
            Instantiate(MetalDebrisEffect, hit.point,Quaternion.identity);
    }
        // The push is impactForce times 0.0003 along the flight direction, applied at the contact
        // point so off-centre hits also add spin.
        if (hit.transform.rigidbody)
            hit.transform.rigidbody.AddForceAtPosition(myTransform.forward * impactForce * 0.0003f, hit.point);
        var vehicleCtrl = hit.transform.GetComponent(typeof(VehicleController)) as VehicleController;
        if (vehicleCtrl)
        {

            Color col = GetColorFromRaycastHit(hit);
            // Blue above 0.1 skips the angle math: a depth over 20 stops the shell and calls
            // TracksHit, and anything less leaves a ricochet decal without ending the shell here.
            if (col.b > 0.1f)
            {

                if (penetrationDepth > 20)
                {
                    projectileState = ProjectileState.Stopped;
                    HandleHitEffectAndTerminate(hit.point, MetalStoppedHit, hit.transform);
                    (vehicleCtrl as TankController).TracksHit();
                    return;
                }
                else
                {
                    ApplyDecalAtHitPoint(DecalRicochet, hit, false, vehicleCtrl);
                    HitMetalSurface(hit);
                    HandleHitEffect(hit.point, MetalRichocetHit, hit.transform);
                    return;
                }
            }
            
            
            
            float angle = Vector3.Angle(hit.normal, -myTransform.forward);
            // The armour factor grows with the secant of the angle to the power 0.75. At 0
            // degrees, depth 510 gives 510/255 = 2; at 60 degrees the secant is 2, 2^0.75 is about
            // 1.68, and the result is about 1.19.
            float damage = penetrationDepth / Mathf.Pow(1 / Mathf.Cos(angle * (Mathf.PI / 180)), 0.75f);
            damage = damage / 255;
            
            // With damage 0.1, red 0.01 passes through and flies on, 0.05 penetrates and stops,
            // 0.3 stops with texture damage, and 0.6 deflects.
            if (col.r < damage)
            {
                // Slim
                if (col.r * 5 < damage)
                {
                    // The vehicle handles the impact while the state reads Penatrated; then the
                    // slowed shell goes back to Live and keeps flying.
                    projectileState = ProjectileState.Penatrated;

                    vehicleCtrl.HitArmorDefeatingImpact(hit, myTransform.forward, this);
                    HandleHitEffect(hit.point, MetalStoppedHit, hit.transform.root);
                    myRigidbody.velocity *= 0.75f;
                    projectileState = ProjectileState.Live;
                    
                }
            // Perfect
                else
                {
                    HandleHitEffectAndTerminate(hit.point, MetalStoppedHit, hit.transform.root);
                    projectileState = ProjectileState.Penatrated;
                    
                    vehicleCtrl.HitArmorDefeatingImpact(hit, myTransform.forward,this);
                }
                ApplyDecalAtHitPoint(DecalPenatrated, hit, true, vehicleCtrl);
            }
            //too hard
            else if (col.r < 5 * damage)
            {
                HandleHitEffectAndTerminate(hit.point, MetalStoppedHit, hit.transform.root);
                ApplyDecalAtHitPoint(DecalStopped, hit, true, vehicleCtrl);
                projectileState = ProjectileState.Stopped;
                vehicleCtrl.HitArmorDefeatingImpact(hit, myTransform.forward,this);
                ApplyDamageToTexture(damage);
            }
            else
            {
                vehicleCtrl.HitArmorDefeatingImpact(hit, myTransform.forward,this);
                ApplyDecalAtHitPoint(DecalRicochet, hit, false, vehicleCtrl);
                
                HitMetalSurface(hit);
                HandleHitEffect(hit.point, MetalRichocetHit, hit.transform);
            }
        }

            
        }

    

    protected override void HitDestructableBuilding(RaycastHit hit)
    {
        var wallController = hit.transform.GetComponent(typeof(WallController)) as WallController;
        if (wallController)
        {
            // A false return from the wall ends the shell here; otherwise it keeps flying.
            if (!wallController.HitKinetic(hit.point,myTransform, this))
            {
                projectileState = ProjectileState.Stopped;
                HandleHitTerminate();
            }        
        }
    }

    protected override void HitStructure(RaycastHit hit)
    {
        projectileState = ProjectileState.Stopped;
        HandleHitEffectAndTerminate(hit.point, MetalStoppedHit, hit.transform.root);
    }
}
