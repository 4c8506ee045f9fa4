/*
 * On awake it gives the decal's material a random texture from textures.
 */
using System;
using UnityEngine;

public class DamageDecalScript : MonoBehaviour {
	public Texture2D[] textures;
	
	void Awake () {
		if (textures.Length > 0) {
			// Rounding gives the end textures half weight. With 3 textures, index 0 covers values
			// below 0.25 and index 2 covers values above 0.75.
			renderer.material.mainTexture = textures[Mathf.RoundToInt((textures.Length-1) * UnityEngine.Random.value)];
		}
	}
}
