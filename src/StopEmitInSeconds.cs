/*
 * Turns the particle emitter off lifeTime seconds after Start, letting the existing particles
 * finish.
 */
using UnityEngine;

public class StopEmitInSeconds : MonoBehaviour {
    public float lifeTime = 5f;
	// Use this for initialization
	void Start () {
        Invoke("StopEmit",lifeTime);
	}

    void StopEmit()
    {
        particleEmitter.emit = false;
    }
}
