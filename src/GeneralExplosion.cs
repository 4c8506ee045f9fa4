/*
 * Spawns the visual parts of an explosion at this object's position when it starts. The explosion
 * prefab becomes a child of this object. Debris and after-effect prefabs are spawned unparented.
 * Fragments then appear one by one after growing delays and are pushed outward.
 */
using UnityEngine;
using System.Collections;

public class GeneralExplosion : MonoBehaviour {

	public float explosionRadius = 25.0f;
	public float power = 100.0f;
	public float damage = 20.0f;
	public float upForce = 5.0f;
	public GameObject explosion;
	public GameObject[] afterEffects;
	public GameObject[] debris;
	public GameObject[] fragments;	
	private Collider[] ignoreList;
	private float explosionDelay = 0.0f;

	void Start() {
		StartCoroutine("ApplyExplosion");
	}
	
	IEnumerator ApplyExplosion() {
		enabled = true;
		if (explosion != null) {
			// The spawned copy replaces the prefab reference held in the field.
			explosion = Instantiate(explosion, transform.position, transform.rotation) as GameObject;
			explosion.transform.parent = transform;
	    }
	    for (int i = 0; i < debris.Length; i++) {
			if (debris[i] != null) {
				debris[i] = Instantiate(debris[i], transform.position, transform.rotation) as GameObject;
			}
		}
		for (int j = 0; j < afterEffects.Length; j++) {
			if (afterEffects[j] != null) {
				afterEffects[j] = Instantiate(afterEffects[j], transform.position, transform.rotation) as GameObject;
			}
		}
	    for (int k = 0; k < fragments.Length; k++) {
	    	explosionDelay += 0.005f;
	    	// The delay grows by 0.005 s per fragment, so the waits are 0.015, 0.02, 0.025 s and
	    	// so on.
	    	yield return new WaitForSeconds(0.01f + explosionDelay);
		    Vector3 fragmentPos = transform.position + Random.insideUnitSphere * 2.0f + new Vector3(0.0f, 1.0f, 1.0f);
		    GameObject FragInst = Instantiate(fragments[k], fragmentPos, transform.rotation) as GameObject;
		    // The force grows with the offset from the centre, which includes a fixed (0,1,1)
		    // shift, so fragments fly upward and forward.
		    FragInst.rigidbody.AddForce((fragmentPos - transform.position) * 700.0f);
		}
	}
}
