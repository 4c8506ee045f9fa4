/*
 * Distorts each camera frame by passing the base class material and the angle, center and radius
 * fields to ImageEffects.RenderDistortion, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Twirl")]
public class TwirlEffect : ImageEffectBase
{
	public Vector2 radius = new Vector2(0.3f, 0.3f);
	public float angle = 50.0f;
	public Vector2 center = new Vector2(0.5f, 0.5f);

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
	}
}
