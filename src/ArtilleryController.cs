/*
 * Every frame it turns toward a point scattered around target and spawns a copy of narf along that
 * facing. The integer Range overload gives X and Z offsets from -50 to 49.
 */
using System;
using UnityEngine;

public class ArtilleryController : MonoBehaviour {
	public GameObject narf;
	public Transform target;
	
	void Update () {
		transform.LookAt(target.position + UnityEngine.Random.Range(-50, 50) * Vector3.right + UnityEngine.Random.Range(-50, 50) * Vector3.forward);
		Instantiate(narf, transform.position, transform.rotation);
	}
}
