// Stands in for the Standard Assets script ImageEffects; written for this project.
// Twirl and Vortex pass the frame through their material with its centre, radius and rotation.
using UnityEngine;

public static class ImageEffects {
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius) {
		material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
		material.SetMatrix("_RotationMatrix", Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one));
		Graphics.Blit(source, destination, material);
	}
}
