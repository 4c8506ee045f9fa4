/*
 * Flies straight at mussleVelocity without gravity, starts falling after 10 seconds and is
 * destroyed at 15. A vehicle hit goes to the vehicle's HitTOW instead of any armour math. On
 * termination the child emitters are detached so their trails fade out on their own.
 */
using UnityEngine;

public class ProjectileTOW : ProjectileExplosive{
    // Use this for initialization
    protected override void Start() {
        myRigidbody = rigidbody;
        myTransform = transform;

        firedPosition = myTransform.position;
        myRigidbody.useGravity = false;
        myRigidbody.angularVelocity = Vector3.zero;
        myRigidbody.velocity = myTransform.forward * mussleVelocity;

        myRigidbody.detectCollisions = false;
        Invoke("CutoutEngine", 10);
        Destroy(gameObject, 15);
    }


    void CutoutEngine() {
        myRigidbody.useGravity = true;
    }

    protected override void HitVehicle(RaycastHit hit) {
        var vehicleCtrl = hit.transform.GetComponent(typeof (VehicleController)) as VehicleController;
        if (vehicleCtrl) {
            vehicleCtrl.HitTOW(hit, transform.forward, this);
            projectileState = ProjectileState.Stopped;
            HandleHitEffectAndTerminate(hit.point, MetalStoppedHit, hit.transform.root);
        }
    }

    /// <summary>
    /// The children stop emitting and are destroyed 10 seconds later; detaching them first means
    /// they are not removed together with this object.
    /// </summary>
    protected override void HandleHitEffectAndTerminate(Vector3 point, GameObject effect, Transform target) {
        foreach (Transform tr in transform) {
            tr.particleEmitter.emit = false;
            Destroy(tr.gameObject, 10);
        }
        transform.DetachChildren();
        base.HandleHitEffectAndTerminate(point, effect, target);
    }
}
