/*
 * Resolves named physics layers to their indices once, when the class is first used, and combines
 * them into bit masks for raycasts and collision filtering. Each mask sets the bit at each layer
 * index, so the layer fields must be declared above the masks: static initializers run in text
 * order.
 */
using UnityEngine;

public static class LayerController {
    /// <summary>
    /// NameToLayer returns -1 for a name not defined in the project; in C#, 1 &lt;&lt; -1 then sets
    /// bit 31.
    /// </summary>
    public static int terrainViewBlockerLayer = LayerMask.NameToLayer("TerrainViewBlocker");
    public static int terrainLayer = LayerMask.NameToLayer("Terrain");
    public static int structureLayer = LayerMask.NameToLayer("StructureCollider");
    public static int vehicleRaycastLayer = LayerMask.NameToLayer("VehicleRaycast");
    public static int vehicleColliderLayer = LayerMask.NameToLayer("VehicleCollider");
    public static int destructableBuildingLayer = LayerMask.NameToLayer("DestructableBuildingCollider");
    public static int objectSpawnTriggerLayer = LayerMask.NameToLayer("ObjectSpawnTrigger");
    public static int waterLayer = LayerMask.NameToLayer("Water");
    public static int impactDecalLayer = LayerMask.NameToLayer("ImpactDecals");


    /// <summary>
    /// Shifts bind tighter than |, so each layer becomes its own bit first; if terrainLayer were 8,
    /// its term would be 256.
    /// </summary>
    public static int playerTankRangeMask = 1 << terrainLayer | 1 << structureLayer | 1 << vehicleRaycastLayer | 1 << destructableBuildingLayer;
    public static int aiViewBlockerMask = 1 << terrainLayer | 1 << terrainViewBlockerLayer | 1 << structureLayer | 1 << destructableBuildingLayer;
    /// <summary>
    /// Contains only vehicle colliders, unlike the other masks, which combine several layers.
    /// </summary>
    public static int aiFireBlockerMask = 1 << vehicleColliderLayer;
    public static int projectileHitMask = 1 << terrainLayer | 1 << destructableBuildingLayer | 1 << waterLayer | 1 << structureLayer | 1 << vehicleRaycastLayer;
    public static int destructableBuildingCollisionMask = 1 << vehicleColliderLayer;
    public static int wheelCollisionMask = 1 << vehicleColliderLayer | 1 << terrainLayer | 1 << structureLayer;
}
