/*
 * At start it places a ground shadow mark under the building. On awake it collects the
 * WallController components of its children. OnHit removes the toDestroy object when one is set.
 */
using UnityEngine;

public class BuildingController : MonoBehaviour {
	private WallController[] wc;
	private GameObject shadow;
	public Material shadowMaterial;
	public float shadowWidth;
	public float shadowLength;
	public GameObject toDestroy;
	public float explosionFactor = 1f;
	public float explosionResistance = 1f;
	
	/// <summary>
	/// The context menu lets Start be rerun from the inspector. The old shadow is destroyed first,
	/// so repeated runs don't stack marks.
	/// </summary>
	[ContextMenu("Test Shadow Settings")]
	void Start () {
		if (shadow) {
			Destroy(shadow);
		}
		shadow = ScorchMarkFactory.CreateScorchMarkAt(transform.position, shadowMaterial, shadowWidth, shadowLength, transform);
	}
	
	void Awake() {
		Component[] cArray = GetComponentsInChildren(typeof(WallController));
		wc = new WallController[cArray.Length];
		
		for(int i=0; i<wc.Length; i++) {
			wc[i] = (WallController) cArray[i];
		}
	}
	
	public void OnHit() {
		if (toDestroy) {
			Destroy(toDestroy);
		}
	}
}
