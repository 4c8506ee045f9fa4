/*
 * Breaks off a wall fragment once, when WallController hits it, when a non-trigger collider enters
 * it, or when its support count falls to zero. Breaking can shift lightmap UVs. It tells the
 * fragments in wfcs to drop support after 0.1 s, and it turns this fragment into a very light
 * rigidbody pushed radially or along the hit. Once physics lets it rest, it removes the body,
 * raises the wall's destroyedChildren and restarts the wall's hits coroutine.
 */
using System.Collections;
using UnityEngine;

public class WallFragmentController : MonoBehaviour 
{
	private WallController wc;
	
	private BuildingController bc;
	
	public WallFragmentController[] wfcs;
	
	public int supportCounter;
	
	private bool destroyed;
	
	private void Start () 
	{
		// Assumes the hierarchy building, then wall, then fragment.
		bc = transform.parent.parent.GetComponent(typeof(BuildingController)) as BuildingController;
		wc = transform.parent.GetComponent(typeof(WallController)) as WallController;
	}
	
	public void InformSupportLoss()
	{
		supportCounter--;
		// Breaks only when the count lands exactly on zero.
		if(supportCounter == 0)
		{
			Destroyed(transform, 0f);
		}
	}
	
	private void OnTriggerEnter(Collider other) 
	{
		if(other.isTrigger)
			return;
		Destroyed(other.transform, 0f);
	}
	
	public void Destroyed(Transform by, float explosionRadius)
	{
		// The coroutine sets destroyed on its first line, so later calls are ignored.
		if(!destroyed)
		{
			wc.StartHits();
			StartCoroutine(HandleFallDown(by, explosionRadius));
		}
	}
	
	private IEnumerator HandleFallDown(Transform by, float explosionRadius)
	{
		destroyed = true;
		MeshFilter mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh m = mf.mesh;
		Vector2[] tmpUVs  = m.uv2;
		if(wc.offsetLightmapUvs)
		{
			// Shifts each lightmap UV half a unit in u; for example, 0.2 becomes 0.7.
			for(int i = 0; i < tmpUVs.Length; i++)
				tmpUVs[i]+= new Vector2(0.5f, 0f);
		}
		m.uv2 = tmpUVs;
		foreach(WallFragmentController wfc in wfcs)
		{
			if(wfc)
				wfc.Invoke("InformSupportLoss", 0.1f);
			else
				Debug.Log("Missing wfc");
		}
		renderer.enabled = true;
		if(wc.DebrisParticle)
		Instantiate(wc.DebrisParticle, transform.position, Quaternion.identity);
		if(!rigidbody)
		gameObject.AddComponent(typeof(Rigidbody));
		if(!collider || collider.isTrigger)
		{
			if(!collider)
			gameObject.AddComponent(typeof(BoxCollider));
			collider.isTrigger = false;
			(collider as BoxCollider).size *= 0.5f;
		}
		rigidbody.mass = 0.001f;
		// Explosive sources give a radial force with an upward modifier. Other hits push against
		// by.forward and slightly upward. All forces scale with the tiny mass and the building's
		// explosionFactor.
		if(by.GetComponent(typeof(ProjectileExplosive)))
		{
			rigidbody.AddExplosionForce(200f * rigidbody.mass * bc.explosionFactor, by.position, explosionRadius, 1f * rigidbody.mass 
			* bc.explosionFactor);
			rigidbody.AddTorque(Random.onUnitSphere * rigidbody.mass * -100f);
		}
		else
		{
			rigidbody.AddForce(by.forward * rigidbody.mass * -70f * bc.explosionFactor + Vector3.up * rigidbody.mass * 15f * bc.explosionFactor);
			rigidbody.AddTorque(Random.onUnitSphere * rigidbody.mass * 10f);
		}
		// Waits for sleep, then 2 more seconds, then for sleep again before the fragment counts as
		// settled.
		while(!rigidbody.IsSleeping())
			yield return new WaitForSeconds(2f);
		yield return new WaitForSeconds(2f);
		while(!rigidbody.IsSleeping())
			yield return new WaitForSeconds(2f);
		wc.destroyedChildren++;
		Destroy(collider);
		Destroy(rigidbody);
		wc.StartHits();
	}
}
