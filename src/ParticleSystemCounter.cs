/*
 * Keeps a static count of enabled instances.
 */
using UnityEngine;

public class ParticleSystemCounter : MonoBehaviour
{ 
	private static int brickParticleCount;
	
	void OnEnable() {
		brickParticleCount++;
	}
	
	void OnDisable() {
		brickParticleCount--;
	}
}
