// Stands in for the Standard Assets script CombineChildren; written for this project.
// Start() merges the meshes beneath this object into one mesh on it, built in its local space,
// and hides their own renderers. A child set moving on its own (renderer shown again and a
// Rigidbody added) is left out. The game calls Start() again whenever the children change.
using System.Collections.Generic;
using UnityEngine;

public class CombineChildren : MonoBehaviour {
	public bool generateStrips = true;

	public void Start() {
		List<MeshCombineUtility.MeshInstance> instances = new List<MeshCombineUtility.MeshInstance>();
		Material material = null;
		foreach (MeshFilter filter in GetComponentsInChildren(typeof(MeshFilter))) {
			Renderer r = filter.renderer;
			if (filter.transform == transform || (r.enabled && filter.rigidbody)) continue;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance();
			instance.mesh = filter.sharedMesh;
			instance.transform = transform.worldToLocalMatrix * filter.transform.localToWorldMatrix;
			instances.Add(instance);
			if (!material) material = r.sharedMaterial;
			r.enabled = false;
		}
		MeshFilter own = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (!own) own = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		if (!renderer) gameObject.AddComponent(typeof(MeshRenderer));
		own.mesh = MeshCombineUtility.Combine(instances.ToArray(), generateStrips);
		renderer.sharedMaterial = material;
	}
}
