// Stands in for the Standard Assets script MotionBlur; written for this project.
// Passes each frame through its material, keeping 1 - blurAmount (clamped) of the new frame.
using UnityEngine;

public class MotionBlur : ImageEffectBase {
	public float blurAmount = 0.8f;

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		material.SetFloat("_AccumOrig", 1 - Mathf.Clamp(blurAmount, 0, 0.92f));
		Graphics.Blit(source, destination, material);
	}
}
