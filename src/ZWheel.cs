/*
 * Simulates one tank wheel with a raycast suspension each physics step. It casts down, applies
 * spring, damping and slip-based forward friction to the root rigidbody at the contact, and places
 * a separate graphic bone. On contact it raises TankController's wheelsOnGround. On "Earth" ground
 * it drives dirt spray and suspension sound, and it lays skidmarks through a scene Skidmarks
 * object, which Start waits for while the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class ZWheel : MonoBehaviour
{
	private float wheelRadius = 0.3f;
	
    private float suspensionRange = 0.4f;
    
    private float suspensionForce = 250f;
 
   	private float suspensionDamp = 40f;
    
    private float forwardFriction;
    
    private float compressionFrictionFactor = 2f;
    
    private float forwardSlipVelocity = 100f;
 
    private float forwardSlipForce = 100f;
 
    private float forwardSlipFriction = 100f;
 
    private float forwardStiffnessFactor = 1f;
    
    private RaycastHit hit;
    
    private Rigidbody parent;
    
    private Transform graphic;
    
    private float usedForwardFriction;
    
    private float forwardSlip;
 
 	public float speed;
 	
 	public float frictionSmoothing = 0.025f;
 	
 	public bool spraying;
 	
 	public bool destroyed;
 	
 	private int lastSkidmark = -1;

    private TankController tc;
    
    private InputController ic;
    
    private SoundController sc;
    
    private Vector3 lastSkidPoint = Vector3.zero;
    
    private float zOffSet;
    
    public bool tracking;
    
    private Skidmarks skidMesh;
    
    private IEnumerator Start()
    {
		tc = transform.root.GetComponent(typeof(TankController)) as TankController;
		ic = transform.root.GetComponent(typeof(InputController)) as InputController;
		sc = transform.root.GetComponent(typeof(SoundController)) as SoundController;
		parent = transform.root.rigidbody;
		// The graphic is the child of Bones named by the first 12 characters of this object's
		// name; zOffSet keeps its local z distance from the wheel.
		graphic = transform.parent.FindChild("Bones/" + transform.name.Substring(0, 12));
        zOffSet = transform.localPosition.z - graphic.localPosition.z;
        // Keeps FixedUpdate from running until a Skidmarks object is found, polling once per
        // frame.
        enabled = false;
        while(!skidMesh)
        {
        	skidMesh = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
        	yield return 0;
        }
        enabled = true;
    }
    
    public void SetDestroyed() {
    	// Shrinks suspensionRange using the digit at index 11 of the name, picking 1/(8-d) or 1/d
    	// at random. For example, d = 2 gives 0.4/6 + 0.001 ≈ 0.068 or 0.4/2 + 0.001 = 0.201.
    	suspensionRange = 0.001f + ((Random.value > 0.5f)?suspensionRange * (1f/(8f - System.Convert.ToSingle(transform.name.Substring(11, 1)))):suspensionRange * (1f/System.Convert.ToSingle(transform.name.Substring(11, 1))));
    }
 
	private void FixedUpdate () 
	{
		// Full throttle of 1 gives f = 0.1 and forwardFriction = 10, while no input gives 1010. A
		// destroyed wheel adds 500.
		float f = 10f * (1.01f - Mathf.Abs(ic.AccelerationInput));
		if(destroyed)
			f += 5f;
		forwardFriction = 100f * f;
		Vector3 down = transform.TransformDirection(-Vector3.up);
		if(Physics.Raycast(transform.position, down, out hit, suspensionRange + wheelRadius, LayerController.wheelCollisionMask))
		{
			tc.wheelsOnGround++;
			Vector3 tangentialVelocity = parent.GetPointVelocity(hit.point);
			// Compression runs from 1 with the ray origin on the ground to 0 at full reach. For
			// example, a hit at 0.35 of 0.7 gives 0.5 and a spring force of 125.
			float v = 1f - ((hit.distance)/(suspensionRange + wheelRadius));
			Vector3 suspension = -down * v * suspensionForce;
			Vector3 localVelocity = transform.InverseTransformDirection(tangentialVelocity);
			// Only the local vertical speed is kept, so damping resists suspension motion alone.
			localVelocity.x = 0f;
			localVelocity.z = 0f;
			Vector3 damping = transform.TransformDirection(localVelocity) * -suspensionDamp;
			Vector3 velocity = transform.InverseTransformDirection(tangentialVelocity);
			
			float slip = velocity.z - speed;
			
			float friction = Mathf.Lerp(forwardFriction, forwardSlipFriction, forwardSlip * forwardSlip);
			// Mathf.Lerp clamps t to 1, so this always gives friction * v.
			friction = Mathf.Lerp(friction, friction * v * 1f, compressionFrictionFactor);
		    if (frictionSmoothing <= 0f)
		    {
		        usedForwardFriction = friction;
		    }
		    else
		    {
		        // With a fixedDeltaTime of 0.02, t is 0.8, so friction closes 80 % of the gap each
		        // step.
		        usedForwardFriction = Mathf.Lerp(usedForwardFriction, friction, Time.fixedDeltaTime / frictionSmoothing);
		    }
		    
			Vector3 frictionForce = transform.TransformDirection(new Vector3(0f, 0f, -slip)) * usedForwardFriction;
			// With a stiffness of 1, this reduces to slip / forwardSlipVelocity, which feeds the
			// next step's friction blend.
			forwardSlip = Mathf.Lerp(
		    	frictionForce.magnitude / forwardSlipForce, 
		    	slip / forwardSlipVelocity, 
		    	forwardStiffnessFactor);
			
			Vector3 force = suspension + damping + frictionForce;
			
			if (force != Vector3.zero)
	        {
				transform.root.rigidbody.AddForceAtPosition(force, hit.point);
	        }
	        
	        if(spraying && hit.collider.tag == "Earth") {
	        	if(tc.dirtSpray) {
		        	// Spray speed, emission and size all rise with the contact force and the
		        	// hull's speed. The sound plays only above dVel 10 and a contact speed of 2.
		        	float forceFactor = force.sqrMagnitude * 0.0001f;
		        	float dVel = forceFactor * parent.velocity.magnitude;
		        	tc.dirtSpray.particleEmitter.worldVelocity = Vector3.up * Mathf.Clamp((dVel * dVel) * 0.001f, 0.1f, 4f);
		        	float maxEmis = Mathf.Clamp(dVel * 5f, 0f, 5f);
		        	tc.dirtSpray.particleEmitter.maxEmission = maxEmis;
		        	tc.dirtSpray.particleEmitter.minEmission = maxEmis;
		        	float size = parent.velocity.magnitude * 0.1f + (dVel * 0.35f);
		        	tc.dirtSpray.particleEmitter.maxSize = size;
		        	tc.dirtSpray.particleEmitter.minSize = size;
		        	tc.dirtSpray.position = hit.point - parent.transform.forward;
		        	tc.dirtSpray.particleEmitter.Emit();
		        	if(dVel > 10f && tangentialVelocity.magnitude > 2f)
		        		sc.PlaySuspensionCollision((dVel * dVel)/400f);
		    	}
	        }
	        
	        // Adds a skid segment every 0.75 m. lastSkidmark chains segments together, and its
	        // reset to -1 when airborne starts a new strip.
	        if(tracking && hit.collider.tag == "Earth" && Vector3.Distance(hit.point, lastSkidPoint) > 0.75f) {
			 	lastSkidPoint = hit.point;
			 	lastSkidmark = skidMesh.AddSkidMark(hit.point, hit.normal, force.sqrMagnitude * 0.00005f, lastSkidmark, Mathf.Abs(Mathf.Clamp(force.sqrMagnitude * 0.0002f, 0f, 0.7f) + Mathf.Abs(ic.steerInput) * 0.25f));
			}
	        
	        // Sets the graphic at the contact less the wheel radius, shifted 0.25 down and back by
	        // zOffSet. When airborne it sits at full suspension reach.
	        graphic.position = transform.position + (down * ((hit.distance) - wheelRadius)) - transform.up * 0.25f - transform.forward * zOffSet;
		} else {
			lastSkidmark = -1;
			graphic.position = transform.position + (down * (suspensionRange)) - transform.up * 0.25f - transform.forward * zOffSet;
		}
	}
}
