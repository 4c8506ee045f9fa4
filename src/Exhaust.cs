/*
 * Ties the exhaust particles to the tank. Start finds the parent's InputController and engine
 * sound, and Update copies the body's velocity and the engine pitch into the emitter.
 */
using UnityEngine;

public class Exhaust : MonoBehaviour {
	private AudioSource engine;
	private InputController ic;
	
	private void Start() {
		ic = transform.parent.GetComponent(typeof(InputController)) as InputController;
		engine = transform.parent.Find("Sounds/Engine").audio;
	}
	
	private void Update() {
		if (!engine) {
			// Without an engine sound the component turns itself off for good.
			enabled = false;
			return;
		}
		Vector3 velo = ic.rigidbody.velocity;
		particleEmitter.worldVelocity = velo * 0.75f;
		// At a pitch of 1, emission is fixed at 75 particles per second and the maximum size at
		// 1.9.
		float estimateEmission = 55f + (engine.pitch * 20f);
		particleEmitter.minEmission = estimateEmission;
		particleEmitter.maxEmission = estimateEmission;
		particleEmitter.maxSize = 0.9f + engine.pitch;
	}
}
