/*
 * Controls a destructible wall whose children are fragments. Vehicles in the destructible-building
 * mask that enter its trigger are pushed upward, and the fragments gain trigger boxes, which are
 * removed when the vehicle leaves. A kinetic hit breaks the fragments whose renderer bounds hold
 * the point, and an explosion breaks those within a radius scaled by the building. Both hit types
 * notify the BuildingController. The hits coroutine re-runs CombineChildren and deletes all
 * children once every fragment has reported itself destroyed.
 */
using System.Collections;
using UnityEngine;

public class WallController : MonoBehaviour 
{
	private BuildingController bc;
	
	public GameObject DebrisParticle;
	public bool offsetLightmapUvs;
	
	[HideInInspector]
	public int destroyedChildren = 0;
	
	private CombineChildren cc;
	
	public bool resists762;
	
	private void Start() 
	{
		bc = transform.parent.GetComponent(typeof(BuildingController)) as BuildingController;
		cc = GetComponent(typeof(CombineChildren)) as CombineChildren;
	}
 
	private void OnTriggerEnter(Collider other) 
	{
		// Shifts 1 by the layer number to get its bit; for example, layer 9 tests bit 512 of the
		// mask.
		if((1 << other.gameObject.layer & LayerController.destructableBuildingCollisionMask) != 0)
		{
			// Pushes the entering root upward with a force of 25 times its mass, applied at the
			// wall's position.
			other.transform.root.rigidbody.AddForceAtPosition(other.transform.root.up 
			* other.transform.root.rigidbody.mass * 25f, 
			transform.position);
			EnabledAll();
		}
	}
	
	private void OnTriggerExit(Collider other) {
		if((1 << other.gameObject.layer & LayerController.destructableBuildingCollisionMask) != 0)
		{
			DisableALL();
		}
	}
	
	private void EnabledAll() {
		foreach(Transform t in transform)
		{
			// Only fragments with no collider get a trigger box, and DisableALL removes only
			// trigger colliders, so solid colliders stay.
			if(!t.collider)
			{
				BoxCollider b = t.gameObject.AddComponent(typeof(BoxCollider)) as BoxCollider;
	 			b.isTrigger = true;
			}
		}
	}
	
	private void DisableALL() {
		foreach(Transform t in transform)
		{
			if(t.collider && t.collider.isTrigger)
			{
				Destroy(t.collider);
			}
		}
	}
	
	public bool WallBlockingAtPoint(Vector3 point)
	{
		foreach(Transform t in transform)
		{
			if(t.renderer.bounds.Contains(point))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Set while the hits coroutine runs, so StartHits never starts a second copy.
	/// </summary>
	bool running;
	
	public bool HitKinetic(Vector3 point, Transform by, Projectile p)
	{
		bc.OnHit();
		foreach(Transform t in transform)
		{
			if(t.renderer.bounds.Contains(point))
			{
				if(DebrisParticle)
				Instantiate(DebrisParticle, point - by.forward * 0.3f, by.rotation);
				// Debris is still spawned, but a force below 5000 breaks nothing and returns
				// false. Otherwise the method returns true, even when no fragment holds the point.
				if(resists762 && p.impactForce < 5000f)
				{
					return false;
				}
				WallFragmentController wfc = t.GetComponent(typeof(WallFragmentController)) as WallFragmentController;
				if(wfc)
				{
					wfc.Destroyed(by, 0f);
				}
			}
		}
		return true;
	}
	
	public void HitExplosion(Vector3 point, Transform by, ProjectileExplosive p)
	{
		bc.OnHit();
		ArrayList inRange = new ArrayList();
		foreach(Transform t in transform)
		{
			// For example, explosiveRadius 4 and explosionResistance 0.5 select fragments whose
			// pivot lies within 2 units.
			if(Vector3.Distance(t.position, point) < p.explosiveRadius * bc.explosionResistance)
			{
				inRange.Add(t);
			}
		}
		foreach(Transform t in inRange)
		{
			WallFragmentController wfc = t.GetComponent(typeof(WallFragmentController)) as WallFragmentController;
			if(wfc)
			{
				wfc.Destroyed(by, p.explosiveRadius * bc.explosionResistance);
			}
		}
		StartHits();
	}
	
	public void StartHits()
	{
		if(!running)
			StartCoroutine("hits");
	}
	
	public IEnumerator hits()
	{
		running = true;
		// Waits two frames so that Destroy calls made earlier, which Unity defers to the end of a
		// frame, have taken effect before recombining.
		yield return 0;
		yield return 0;
		cc.Start();
		// Fragments add to destroyedChildren only after their rigidbody settles, so this branch
		// runs once all of them have fallen and come to rest.
		if(transform.childCount == destroyedChildren)
		{
			foreach(Transform t in transform)
			{
				Destroy(t.gameObject);
				Destroy(collider);
			}	
		}
		running = false;
	}
}
