/*
 * Swaps in a private copy of the main texture so edits leave the shared original alone, then
 * removes itself.
 */
using UnityEngine;

public class TextureCloner : MonoBehaviour {

    Texture tex;
	// Use this for initialization
	void Start () {
        tex = Instantiate(renderer.material.mainTexture) as Texture;
        tex.name ="mif";
        renderer.material.mainTexture = tex;
        Destroy(this);
	}
}
