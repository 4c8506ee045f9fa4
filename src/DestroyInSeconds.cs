/*
 * Destroys its game object lifeTime seconds after Start.
 */
using UnityEngine;

public class DestroyInSeconds : MonoBehaviour {
	public float lifeTime = 5.0f;
	
	// Use this for initialization
	void Start () {
		Destroy (gameObject, lifeTime);
	}
}
