/*
 * Plain data for one foam particle: current and starting intensity plus pos, velo and ext, all
 * zero by default.
 */
using UnityEngine;

public class FoamParticle {
	public float intensity;
	public float startIntensity;
	public Vector3 pos = Vector3.zero;
	public Vector3 velo = Vector3.zero;
	public Vector3 ext = Vector3.zero;
}
