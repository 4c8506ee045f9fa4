using UnityEngine;

public class TextureTileAnimation : MonoBehaviour {
	public int uvAnimationTileX = 4;//Here you can place the number of columns of your sheet.
	public int uvAnimationTileY = 4;//Here you can place the number of rows of your sheet.
	public float framesPerSecond = 60f;

	void Update() {
		int index = (int)(Time.time * framesPerSecond);
		index = index % (uvAnimationTileX * uvAnimationTileY);
		Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		float u = index % uvAnimationTileX;
		float v = index / uvAnimationTileX;
		Vector2 offset = new Vector2(u * size.x, 1.0f - size.y - v * size.y);
		renderer.material.SetTextureOffset("_MainTex", offset);
		renderer.material.SetTextureScale("_MainTex", size);
	}
}
