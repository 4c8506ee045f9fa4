// Stands in for the Standard Assets script ImageEffectBase; written for this project.
// Base of the image effects: holds their shader and makes a material from it on first use.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour {
	public Shader shader;
	private Material mat;

	protected Material material {
		get {
			if (!mat) mat = new Material(shader);
			return mat;
		}
	}
}
