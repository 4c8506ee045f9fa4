/*
 * Base class for shells that physics moves but ray casts check for hits. Collision detection is
 * off; each physics step casts a ray over the distance about to be travelled, sorts the hits
 * nearest first and passes each to HandleHit while the shell is Live. HandleHit routes by layer to
 * handlers that either stop and destroy the shell with an effect or bend its path. Vehicle hits
 * read armour from the hit texture and wear it down around the impact pixel.
 */
using UnityEngine;

/**
 * to calculate penetration
 * RHAe = M/D^3 * (D/L)^0.3 * (Vi/U)^2
 * forcein = M/1000 * V^2 (M in tons)
 * 
 * Constant	Description
 * RHAe		Penetration, as thickness of RHA
 * M		Mass of projectile, in kilograms
 * D		Diameter of projectile, in meters
 * L		Length of projectile, in meters
 * Vi		Impact velocity, in meters per second
 * U		Ballistic limit velocity, in meters per second
 * forcein	Kinetic energy, in joules
 * 
 * 
 **/


public abstract class Projectile : MonoBehaviour {
	
	public enum ProjectileState {
		Live,
		Deflected,
		Penatrated,
		Stopped
	};

	public float penetrationDepth;
	public float impactForce;
	public string projectileDescription = "";
	
	//variables used to calculate penitration force
	public float U = 3400.0f;
	public float L = 92.4f;
	public float M = 10000.0f;
	public float D = 2.0f;
	public float mussleVelocity = 1555.0f;
	
	public Material crateMaterial;
	public float crateSize = 2.0f;
	public GameObject WaterStoppedHit;
	public GameObject MetalRichocetHit;
	public GameObject MetalStoppedHit;
	public GameObject MetalDebrisEffect;
	public GameObject TerrainStoppedHit;
	public GameObject DecalRicochet;
	public GameObject DecalStopped;
	public GameObject DecalPenatrated;
	
	
	[HideInInspector]
	public ProjectileState projectileState;
	[HideInInspector]
	public TankController firedBy; // projectiles know who fired them so that they can notify their tank
	[HideInInspector]
	public Vector3 firedPosition;
	[HideInInspector]
	public Transform myDecal;
	
	protected Rigidbody myRigidbody;
	protected Transform myTransform;
	
	private Texture2D tex;
	private int x,y;
	
	/// <summary>
	/// With the defaults: 10000 / 2^3 = 1250, (2 / 92.4)^0.3 ≈ 0.317 and (1555 / 3400)^2 ≈ 0.209,
	/// so penetrationDepth ≈ 82.8.
	/// </summary>
	[ContextMenu("Calculate Penetration Depth")]
	void  CalculatePhysicVariables ()
	{
	// RHAe = M/D^3 * (D/L)^0.3 * (Vi/U)^2
	
		penetrationDepth = M / Mathf.Pow(D,3) * Mathf.Pow(D/L,0.3f)*
			(Mathf.Pow(mussleVelocity,2)/ Mathf.Pow(U,2));
			
	//forcein = M/1000 * V^2 (M in tons)
		impactForce = M * 0.001f * Mathf.Pow(mussleVelocity,2);
	}
	

	// Use this for initialization
	protected virtual void  Start ()
	{
		CalculatePhysicVariables();
		myRigidbody = rigidbody;
		myRigidbody.mass = M;
		myTransform = transform;
		firedPosition = myTransform.position;
		myRigidbody.useGravity = true;
		myRigidbody.angularVelocity = Vector3.zero;
		myRigidbody.velocity = myTransform.forward*mussleVelocity;
		// Collisions are off because FixedUpdate finds hits with a ray; the shell is destroyed
		// after 10 seconds if nothing stops it.
		myRigidbody.detectCollisions = false;
		
		Destroy(gameObject,10);
	}

	protected void HitMetalSurface (RaycastHit hit)
	{
		HandleHitEffect(hit.point,MetalRichocetHit,hit.transform.root);
		// Deflected makes the rest of this step's hits be skipped, and FixedUpdate sets the state
		// back to Live at the next step.
		projectileState = ProjectileState.Deflected;
		transform.position = hit.point;
		
		Vector3 forward = Vector3.Reflect(myRigidbody.velocity,hit.normal);
		
		Vector3 right = forward.normalized;
		Vector3 up = Vector3.zero;
		Vector3 newForward = Vector3.zero;
		
		Vector3.OrthoNormalize(ref right, ref up);
		Vector3.OrthoNormalize(ref right,ref up, ref newForward);
		
		// The new direction is the reflected one with up to 5% jitter along two perpendicular
		// axes, and the speed keeps a random 0–75% of its old value.
		myRigidbody.velocity = (
			(right + up*Random.Range(-0.05f,0.05f)+ 
			newForward*Random.Range(-0.05f, 0.05f)))*myRigidbody.velocity.magnitude*Random.Range(0.0f,0.75f);
		
		
	}
	

	 void FixedUpdate ()
	{
		
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so the ray covers this step's
		// travel.
		RaycastHit[] hits = Physics.RaycastAll(myTransform.position,myRigidbody.velocity, myRigidbody.velocity.magnitude*Time.deltaTime,LayerController.projectileHitMask);
		
		if (projectileState == ProjectileState.Deflected)
			projectileState = ProjectileState.Live;

		//organize our raycasts by their distance to the projectile (staring point)
		for (int i = 0; i < hits.Length-1; i++) {
			// RaycastAll returns hits in no set order, so a bubble sort puts them nearest first; a
			// handler that stops the shell ends the chain.
			for (int j = 0; j < hits.Length-1; j++) {
				if (hits[j].distance > hits[j+1].distance) {
					RaycastHit temp = hits[j];
					hits[j] = hits[j+1];
					hits[j+1] = temp;	
				}
			}
		}
		
		//handle our hits in order
		if (hits.Length > 0) {
			// Recomputed from the fields rather than the current speed, so the result changes only
			// if the fields change.
			CalculatePhysicVariables();
			foreach (RaycastHit hit in hits) {
				if (projectileState == ProjectileState.Live) {
					HandleHit(hit);
				}				
			}
		}
	}
	
	protected virtual void HandleHit(RaycastHit hit) {
			// Colliders on any other layer are ignored.
			if (hit.collider.gameObject.layer == LayerController.vehicleRaycastLayer) {
				HitVehicle(hit);
			} else if (hit.collider.gameObject.layer == LayerController.destructableBuildingLayer ){
				HitDestructableBuilding(hit);
			}else if (hit.collider.gameObject.layer == LayerController.terrainLayer ){
				HitTerrain(hit);
			} else if (hit.collider.gameObject.layer == LayerController.waterLayer ) {
				HitWater(hit);
			} else if (hit.collider.gameObject.layer == LayerController.structureLayer ) {
				HitStructure(hit);
			}
	}
	
	protected virtual void HitWater(RaycastHit hit)
	{
		projectileState = ProjectileState.Stopped;
		HandleHitEffectAndTerminate(hit.point,WaterStoppedHit,hit.transform.root);
	}
	
	protected virtual void HitTerrain(RaycastHit hit)
	{
		projectileState = ProjectileState.Stopped;
		HandleHitEffectAndTerminate(hit.point,TerrainStoppedHit,hit.transform.root);
		if (crateSize > 0.0f) ScorchMarkFactory.CreateScorchMarkAt(hit.point, crateMaterial, crateSize, crateSize);
	}

	protected abstract void HitDestructableBuilding(RaycastHit hit);
	
	protected abstract void HitVehicle(RaycastHit hit);
	
	protected abstract void HitStructure(RaycastHit hit);
	
	
	
	protected void HandleHitEffect(Vector3 point, GameObject effect,Transform target) {
		if (effect) {
			GameObject metalParticles = Instantiate(effect,point,myTransform.rotation) as GameObject;
			Transform mpt = metalParticles.transform;
			// Parenting to the target's root makes the effect move with what was hit; its sound
			// plays only within 100 units of the main camera.
			mpt.parent = target;
			if (mpt.audio && Vector3.Distance(Camera.main.transform.position,point) < 100.0f)
					mpt.audio.Play();
		}
	}

	protected virtual void HandleHitEffectAndTerminate(Vector3 point, GameObject effect, Transform target) {
		HandleHitEffect(point,effect,target);
		Destroy(gameObject);
	}

	protected void HandleHitTerminate() {
		Destroy(gameObject);
	}

	protected void ApplyDecalAtHitPoint(GameObject decal, RaycastHit hit, bool rotateRandom, VehicleController vc) {
		if (!decal) return;
		// Lifted 0.02 off the surface; LookAt and then a 90° turn about the right axis leave the
		// decal's up axis along the normal.
		GameObject _myDecal = Instantiate(decal, hit.point + hit.normal*0.02f, Quaternion.identity) as GameObject;
		
		_myDecal.transform.LookAt(hit.point + hit.normal);
		_myDecal.transform.RotateAround(_myDecal.transform.position, _myDecal.transform.right, 90);
		
		if (rotateRandom) {
			_myDecal.transform.RotateAround(_myDecal.transform.position, _myDecal.transform.up, 360 * Random.value);	
		} else {
			Vector3 direction = transform.forward;
			Vector3 alignNormal = hit.normal;
			
			// Width scales with the angle between the reversed travel direction and the normal:
			// 45° keeps it and 90° doubles it.
			_myDecal.transform.localScale = new Vector3(_myDecal.transform.localScale.x * 
				(Vector3.Angle(-direction,alignNormal)/90f) * 2.0f, _myDecal.transform.localScale.y, 
				_myDecal.transform.localScale.z);
			
			Vector3.OrthoNormalize(ref alignNormal,ref direction);
			_myDecal.transform.RotateAround(_myDecal.transform.position, _myDecal.transform.up,
				Vector3.Angle(_myDecal.transform.right,direction));
			
		}
		vc.AttachDecal(_myDecal.transform, hit.collider.transform);
		myDecal = _myDecal.transform;
	}
	
	protected Color GetColorFromRaycastHit(RaycastHit hit) {
		
		// The texture and pixel of this hit are kept for ApplyDamageToTexture.
		tex = hit.collider.renderer.material.mainTexture as Texture2D;
	
		Vector2 pixelUV = hit.textureCoord;
		pixelUV.x *= tex.width;
		pixelUV.y *= tex.height;
		
		x = Mathf.RoundToInt(pixelUV.x);
		y = Mathf.RoundToInt(pixelUV.y);
		
		return tex.GetPixel(x,y);
	}
	
	protected void ApplyDamageToTexture(float actualDepth) {
		
		Color[] colors = tex.GetPixels();

		for(int i = 0; i < colors.Length; i++){
			int ix = i % tex.width;
			int iy = i / tex.width;
			
			float removeColor = 0;
			
			// Only pixels within 40 of the cached pixel on both axes lose red. The loss falls from
			// 1 at the centre to 0 at the square's corner, about 56.6 away, times actualDepth.
			// Example: 20 pixels away at depth 0.325 removes about 0.21.
			if (Mathf.Abs(x - ix) < 40 && Mathf.Abs(y - iy) < 40)
				removeColor +=
				(1 - 
				Vector2.Distance(new Vector2(x,y),new Vector2(ix,iy))/
				Mathf.Sqrt(1600*2))*actualDepth;
			// Lower red means thinner armour for the next comparison in HitVehicle.
			colors[i].r -= removeColor ;
		
		}
		
		tex.SetPixels(colors,0);
		tex.Apply();
	}
}
