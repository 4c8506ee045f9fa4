/*
 * Provides the shared base for vehicles: player or AI type, faction, main-gun ammunition and
 * aiming state, plus faction queries. On Start it fetches the InputController, turns off physics
 * contacts for colliders on several special layers and between colliders under one root, and then
 * calls the subclass's SubStart. Subclasses handle hits and decals. ApplyVertexColorToTransform
 * darkens mesh vertex colors around an impact point.
 */
using UnityEngine;

public abstract class VehicleController : MonoBehaviour
{
	[System.Serializable]
	public enum TankType
	{
		Player,
		AI
	}
	
	[System.Serializable]
	public enum FormationType
	{
		Line,
		Wedge,
		Column
	}
	
	[System.Serializable]
	public enum Faction
	{
		Allied,
		OpFor
	}
	
	[System.Serializable]
	public class Ammunition
	{
		public GameObject projectilePrefab;
		public int count;
	}
	
	[HideInInspector]
	public Transform mainGunSightHelper;
	public bool destroyed;
	public bool mainWeaponDestroyed;
	public bool cannotMove;
	protected InputController inputController;
	public TankType tanktype;
	public Ammunition[] MainGunRounds;
	public Faction faction;
	[HideInInspector]
	public float currentMuzzleVelocity = 1f;
	[HideInInspector]
	public Vector3 aimDirection = Vector3.zero;
	public FormationType formationType = FormationType.Column;
	/// <summary>
	/// Lowest grey factor a vertex can be darkened to by ApplyVertexColorToTransform.
	/// </summary>
	public float minimumWhiteLevel = 0.15f;
	
	public bool IsPlayer()
	{
		return tanktype == TankType.Player;
	}
	
	public bool IsAI()
	{
		return tanktype == TankType.AI;
	}
	
	public bool IsOpFor()
	{
		return Faction.OpFor == faction;
	}
	
	public bool IsAllied()
	{
		return Faction.Allied == faction;
	}
	
	/// <summary>
	/// Any faction that differs from this vehicle's own counts as an enemy, so a vehicle is never
	/// its own enemy.
	/// </summary>
	public bool IsEnemy(Faction f)
	{
		return (f != faction);
	}
	
	public abstract void AttachDecal(Transform decal, Transform colliderTransformHit);

	void Start ()
	{
		inputController = transform.GetComponent(typeof(InputController)) as InputController;
		
		// Each ordered pair of scene colliders is checked. Colliders on the terrain view blocker
		// or vehicle raycast layer stop touching every other collider. Spawn-trigger colliders
		// ignore this vehicle's own colliders only when it is not the player. Colliders under one
		// root ignore each other.
		Collider[] colliders = FindObjectsOfType(typeof(Collider)) as Collider[];
		foreach (Collider collider0 in colliders) {
			foreach (Collider collider1 in colliders) {
				if (collider1.gameObject.layer == LayerController.terrainViewBlockerLayer && collider1 != collider0)
					Physics.IgnoreCollision(collider0, collider1);
				if (collider1.gameObject.layer == LayerController.vehicleRaycastLayer && collider1 != collider0)
					Physics.IgnoreCollision(collider0, collider1);
				if (collider1.gameObject.layer == LayerController.objectSpawnTriggerLayer && collider1 != collider0 && collider0.transform.root == transform && !IsPlayer())
					Physics.IgnoreCollision(collider0, collider1);
				if (collider0.transform.root == collider1.transform.root && collider1 != collider0)
					Physics.IgnoreCollision(collider0, collider1);
			}
		}
		// Runs after the ignore pairs are set, so subclass setup already sees them.
		SubStart();
		//WE NEED COLLIDERS TO IGNORE EACH OTHER, YO!
	}
	
	/// <summary>
	/// Returns an all-white array of length l, the starting state for a mesh with no vertex colors.
	/// </summary>
	private Color[] SetUpColorArray(int l)
	{
		Color[] tmpArray = new Color[l];
		for(int i = 0; i < tmpArray.Length; i++)
			tmpArray[i] = Color.white;
		return tmpArray;
	}
	
	protected void ApplyVertexColorToTransform(Transform t, Vector3 hitPoint, float strength) {
		MeshFilter mf = t.GetComponent(typeof(MeshFilter)) as MeshFilter;
		Vector3 pg = t.InverseTransformPoint(hitPoint);
		Vector3[] meshVertices = mf.mesh.vertices;
		// Uses the existing colors if the mesh has any; otherwise it starts from all white, sized
		// to the vertex count.
		Color[] color = (mf.mesh.colors.Length > 0)?mf.mesh.colors:SetUpColorArray(meshVertices.Length);
		for(int i = 0; i < color.Length; i++) {
			float distance = 0f;
			// Only vertices closer than strength to the hit point, in t's local space, are
			// changed. For example, alpha 1, distance 0.5 and strength 2 give 0.5/4 = 0.125, which
			// is clamped up to 0.15. Alpha is scaled too, so a later hit starts from the lowered
			// alpha.
			if((distance = Vector3.Distance(meshVertices[i], pg)) < strength) {
				color[i] = Color.white * Mathf.Clamp((((color[i]).a * distance) / (strength * 2f)), minimumWhiteLevel, 1f);
			}
        }
		// Mesh.colors hands back a copy, so the edited array must be assigned back to take effect.
		mf.mesh.colors = color;
	}
	
	public abstract void HitTOW(RaycastHit hit, Vector3 hitDirection, ProjectileExplosive p);
	
	public abstract void HitArmorDefeatingImpact(RaycastHit hit, Vector3 hitDirection, Projectile p);
		
	public abstract void HitExplosion(Vector3 hitPoint, ProjectileExplosive p);

	protected abstract void SubStart();
}
