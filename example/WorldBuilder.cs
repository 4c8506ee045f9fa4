// Builds the campaign's world objects from the game's classes with placeholder art: the wheeled vehicles
// (Eagle SAM, TOW, Truck) with their AI, a building of destructible wall fragments, the MG nest, the TOW
// bunker, artillery, the spawn tester, a spawn trigger, the flyby, an editor waypoint and patrol routes.
using UnityEngine;

public static class WorldBuilder {
	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

	// A projectile prefab (no collider: shells find hits by rays) with its hit effects and crater material.
	static T Round<T>(string name, float velocity, float crater) where T : Projectile {
		GameObject g = Art.Prefab(Art.Empty(name, null, Vector3.zero));
		Art.Add<Rigidbody>(g);
		T p = Art.Add<T>(g);
		p.mussleVelocity = velocity;
		p.crateSize = crater;
		p.crateMaterial = Art.Material("crater");
		p.WaterStoppedHit = Art.EffectPrefab("WaterStoppedHit", 1);
		p.MetalRichocetHit = Art.EffectPrefab("MetalRichocetHit", 1);
		p.MetalStoppedHit = Art.EffectPrefab("MetalStoppedHit", 1);
		p.MetalDebrisEffect = Art.EffectPrefab("MetalDebrisEffect", 1);
		p.TerrainStoppedHit = Art.EffectPrefab("TerrainStoppedHit", 1);
		return p;
	}

	// An explosive shell with its decals.
	static ProjectileExplosive Shell(string name, float velocity, float radius) {
		ProjectileExplosive p = Round<ProjectileExplosive>(name, velocity, 3);
		p.explosiveRadius = radius;
		p.DecalStopped = Decal("DecalStopped");
		p.DecalPenatrated = Decal("DecalPenatrated");
		p.DecalRicochet = Decal("DecalRicochet");
		return p;
	}
	static GameObject Decal(string name) { return Art.Prefab(Art.Cube(name, null, Vector3.zero, V(0.5f, 0.02f, 0.5f), false)); }

	// A guided missile: no gravity; its children are trails, each with a particle emitter.
	static GameObject Missile() {
		ProjectileTOW p = Round<ProjectileTOW>("TOW Missile", 150, 2);
		p.explosiveRadius = 4;
		foreach (string n in new[] { "Trail", "Flame" }) Art.Particles(Art.Empty(n, p.transform, V(0, 0, -0.5f))).emit = true;
		return p.gameObject;
	}

	// The origin is the body's centre; the wheel rims' bottoms are 1 m below it, so it rests at y = 1.
	public static GameObject Eagle(string kind) {
		GameObject g = new GameObject("Eagle " + kind);
		Transform t = g.transform;
		Rigidbody rb = Art.Add<Rigidbody>(g);
		rb.mass = 10;
		rb.drag = 1;
		EagleControllerBase ec;
		AIControllerBase ai;
		if (kind == "SAM") {
			EagleControllerSAM e = Art.Add<EagleControllerSAM>(g);
			AIEagleSAMController a = Art.Add<AIEagleSAMController>(g);
			ec = a.ec = e; ai = a;
			GameObject sam = Art.Cube("SAM", t, V(0, 0.9f, -0.5f), V(1.2f, 0.6f, 2), false);
			Art.Empty("MissileSpawnPoints", sam.transform, V(0, 0.6f, 0.5f));
		} else if (kind == "TOW") {
			EagleControllerTOW e = Art.Add<EagleControllerTOW>(g);
			AIEagleTOWController a = Art.Add<AIEagleTOWController>(g);
			ec = a.ec = e; ai = a;
			e.weapon = Art.Empty("Turret", t, V(0, 0.8f, 0)).transform;
			Art.Cube("TOW", e.weapon, V(0, 0.3f, 0.3f), V(0.4f, 0.4f, 1.6f), false);
			Art.Empty("TOWLaunchPosition", e.weapon, V(0, 0.3f, 1.2f));
		} else {
			EagleControllerTruck e = Art.Add<EagleControllerTruck>(g);
			AIEagleTruckController a = Art.Add<AIEagleTruckController>(g);
			ec = a.ec = e; ai = a;
			e.weapon = Art.Empty("Sight", t, V(0, 1.2f, 1.5f)).transform;
			Transform boxes = Art.Empty("TruckBoxes", t, V(0, 0.9f, -1.2f)).transform;
			for (int i = 0; i < 4; i++)
				Art.Cube("Box" + i, boxes, V(i % 2 * 0.9f - 0.45f, 0, i / 2 * 0.9f - 0.45f), V(0.8f, 0.8f, 0.8f), false).renderer.enabled = false;
		}
		InputController ic = Art.Add<InputController>(g);
		ic.enabled = false; // the AI writes its inputs
		ai.vc = ec;
		ai.ic = ic;
		ai.currentWaypoint = new WaypointInformation.Waypoint(); // never null once serialized
		ec.tanktype = VehicleController.TankType.AI;
		ec.faction = VehicleController.Faction.OpFor;
		ec.MainGunRounds = new[] { new VehicleController.Ammunition { projectilePrefab = Missile(), count = 10 } };
		ec.destroyedSmokeEffect = Art.EffectPrefab("DestroyedSmoke", 60);
		Art.Cube("BodyRenderer", t, Vector3.zero, V(2.2f, 1, 4.5f), false);
		Art.Add<CombineChildren>(Art.Empty("DecalRenderer", t, Vector3.zero));
		// Armour: thin (red 0.1) so default shells go through, blue 0 (no track or open spot).
		GameObject armour = Art.Cube("Armour", t, Vector3.zero, V(2.2f, 1, 4.5f), true);
		armour.layer = LayerController.vehicleRaycastLayer;
		armour.renderer.sharedMaterial = Art.Material("armour", Art.Texture("armour", new Color(0.1f, 0.5f, 0, 1)));
		armour.renderer.enabled = false;
		Art.Add<TextureCloner>(armour);
		GameObject box = Art.Empty("VehicleCollider", t, Vector3.zero);
		box.layer = LayerController.vehicleColliderLayer;
		Art.Add<BoxCollider>(box).size = V(2, 0.8f, 4.3f);
		// Front wheels first: EagleControllerBase steers the first two.
		for (int i = 0; i < 4; i++) {
			GameObject w = Art.Empty("WheelCollider" + i, t, V(i % 2 == 0 ? -1.1f : 1.1f, -0.6f, i < 2 ? 1.5f : -1.5f));
			Art.Add<WheelCollider>(w).radius = 0.4f;
			Art.Cube("Wheel", w.transform, Vector3.zero, V(0.3f, 0.8f, 0.8f), false);
		}
		return g;
	}

	// 10 x 10 m, walls 6 m high of 5 x 3 fragments (2 x 2 x 0.5 m); the wall facing -z (index 0) stands
	// with its outer face 5 m in front of position and resists small arms.
	public static GameObject Building(Vector3 position) {
		GameObject g = Art.Empty("Building", null, position);
		BuildingController b = Art.Add<BuildingController>(g);
		b.shadowMaterial = Art.Material("buildingShadow");
		b.shadowWidth = b.shadowLength = 13;
		b.toDestroy = Art.Cube("Antenna", g.transform, V(3, 7, 3), V(0.2f, 2, 0.2f), false);
		GameObject debris = Art.EffectPrefab("DebrisParticle", 2);
		Art.Add<ParticleSystemCounter>(debris); // counts the brick particles
		for (int w = 0; w < 4; w++) {
			Quaternion r = Quaternion.Euler(0, w * 90, 0);
			GameObject wall = Art.Empty("Wall" + w, g.transform, r * V(0, 3, -4.75f));
			wall.transform.localRotation = r;
			wall.layer = LayerController.destructableBuildingLayer;
			// A hair inside the fragments, so a hit on its face lies within a fragment's bounds.
			BoxCollider c = Art.Add<BoxCollider>(wall);
			c.size = V(9.98f, 5.98f, 0.48f);
			c.isTrigger = true;
			WallController wc = Art.Add<WallController>(wall);
			wc.DebrisParticle = debris;
			wc.resists762 = w == 0;
			Art.Add<CombineChildren>(wall);
			WallFragmentController[,] f = new WallFragmentController[5, 3];
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 3; y++) {
					f[x, y] = Art.Add<WallFragmentController>(Art.Cube("Fragment" + x + y, wall.transform, V(x * 2 - 4, y * 2 - 2, 0), V(2, 2, 0.5f), false));
					f[x, y].supportCounter = y > 0 ? 1 : 0;
				}
			// Each rests on the one below; the bottom row on the ground.
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 3; y++)
					f[x, y].wfcs = y < 2 ? new[] { f[x, y + 1] } : new WallFragmentController[0];
		}
		return g;
	}

	public static GameObject MGNest(Vector3 position) {
		GameObject g = Art.Empty("MG Nest", null, position);
		Art.Cube("Sandbags", g.transform, V(0, -0.3f, -0.2f), V(1.6f, 0.6f, 1.2f), false);
		Art.Cube("MG", g.transform, V(0, 0.2f, 0.5f), V(0.1f, 0.1f, 1), false);
		MGNestAI m = Art.Add<MGNestAI>(g);
		m.tip = Art.Empty("Tip", g.transform, V(0, 0.2f, 1.1f)).transform;
		// 7.62 mm: impactForce 5 * 0.001 * 850^2 = 3612, under what a resisting wall stops.
		ProjectileKinetic p = Round<ProjectileKinetic>("MG Bullet", 850, 0);
		p.M = 5;
		p.D = 0.762f;
		m.bullet = p.gameObject;
		m.fireEffect = Art.Prefab(Art.Empty("MGFireEffect", null, Vector3.zero));
		Art.Particles(m.fireEffect);
		Art.Sound(g, "mgFire", 0.2f);
		return g;
	}

	// The tip lies on the line from the origin ahead, so a missile flies at the target's centre.
	public static GameObject TOWBunker(Vector3 position) {
		GameObject g = Art.Empty("TOW Bunker", null, position);
		Art.Cube("Bunker", g.transform, V(0, 0, -0.5f), V(3, 2, 3), false);
		TOWBunkerAI a = Art.Add<TOWBunkerAI>(g);
		a.tip = Art.Empty("Tip", g.transform, V(0, 0, 1.6f)).transform;
		a.bullet = Missile();
		a.reloadDelay = 30;
		return g;
	}

	public static GameObject Artillery(Vector3 position, Transform target) {
		GameObject g = Art.Empty("Artillery", null, position);
		ArtilleryController a = Art.Add<ArtilleryController>(g);
		a.target = target;
		// One a frame, gone after 1 s (about 250 m), no crater marks.
		ProjectileExplosive p = Round<ProjectileExplosive>("ArtilleryRound", 250, 0);
		p.explosiveRadius = 8;
		Art.Add<DestroyInSeconds>(p.gameObject).lifeTime = 1;
		a.narf = p.gameObject;
		return g;
	}

	public static GameObject SpawnTester(Vector3 position, Transform target) {
		SpawnTester s = Art.Add<SpawnTester>(Art.Empty("SpawnTester", null, position));
		s.grenadePrefab = Shell("Grenade", 300, 10).transform;
		s.target = target;
		return s.gameObject;
	}

	public static GameObject SpawnTrigger(Vector3 position, GameObject[] toSpawn) {
		GameObject g = Art.Empty("ObjectSpawnTrigger", null, position);
		g.layer = LayerController.objectSpawnTriggerLayer;
		BoxCollider c = Art.Add<BoxCollider>(g);
		c.size = V(20, 20, 20);
		c.isTrigger = true;
		Art.Add<ObjectSpawnTrigger>(g).toSpawn = toSpawn;
		return g;
	}

	public static GameObject Flyby(Vector3 position) {
		GameObject g = Art.Cube("Flyby", null, position, V(12, 2, 10), false);
		Art.Sound(g, "flyby", 8);
		Art.Add<SimpleObjectMove>(g);
		return g;
	}

	public static GameObject Waypoint(Vector3 position) {
		EditorWaypoint e = Art.Add<EditorWaypoint>(Art.Empty("Waypoint", null, position));
		e.wpt = EditorWaypoint.WaypointType.Move;
		e.number = 0;
		return e.gameObject;
	}

	public static WaypointInformation Route(Vector3[] points, EditorWaypoint.WaypointType[] types, float[] waits) {
		WaypointInformation r = ScriptableObject.CreateInstance<WaypointInformation>();
		r.name = "Route";
		r.waypoints = new WaypointInformation.Waypoint[points.Length];
		for (int i = 0; i < points.Length; i++)
			r.waypoints[i] = new WaypointInformation.Waypoint {
				name = "Waypoint " + i, position = points[i], type = types[i], waitForSeconds = waits[i],
				next = i + 1 < points.Length ? i + 1 : -1, prev = i - 1
			};
		return r;
	}
}
