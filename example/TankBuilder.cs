// Builds the M1 tank from code as its editor prefab held it: hull and turret with every child the
// game's scripts look up by path, armour colliders whose textures give each face its thickness
// (red) or mark the tracks (blue), two tracks of seven suspension wheels, sounds, muzzle and hit
// effects, and the main-gun rounds and machine-gun bullets as prefabs. Placeholder art only.
// Local frame: x right, y up, z forward; the wheels sit at y -0.9 and every collider above them.
using System.Reflection;
using UnityEngine;

public static class TankBuilder {
	public static GameObject Build(string name, bool player) {
		GameObject root = new GameObject(name);
		Transform r = root.transform;
		if (player) root.tag = "Player";
		Rigidbody body = Art.Add<Rigidbody>(root);
		body.mass = 60; body.drag = 0.5f; body.angularDrag = 2;
		TankController tc = Art.Add<TankController>(root);
		InputController ic = Art.Add<InputController>(root);
		SoundController sc = Art.Add<SoundController>(root);
		tc.tanktype = player ? VehicleController.TankType.Player : VehicleController.TankType.AI;
		tc.faction = player ? VehicleController.Faction.Allied : VehicleController.Faction.OpFor;

		// Hull graphics: the body and the armour tiles that big hits knock off, combined into one mesh.
		Transform mud = Node("lmudguard", r, Vector3.zero), tiles = Node("ArmorTiles", mud, Vector3.zero);
		Art.Add<CombineChildren>(mud.gameObject);
		Box("lmudguard", mud, V(0, -0.25f, -0.35f), V(3, 1.2f, 8.4f));
		for (int i = 0; i < 8; i++) Box("ArmorTile" + (i + 1), tiles, V(i < 4 ? -1.78f : 1.78f, 0, -3.3f + i % 4 * 2.1f), V(0.16f, 0.7f, 2));

		// Turret: renderers (with the blast doors), sight, .50 cal, gun with its coaxial MG.
		Transform turret = Node("CannonHouse", r, V(0, 0.35f, 0)), tr = Node("TurretRenderers", turret, Vector3.zero);
		Art.Add<CombineChildren>(tr.gameObject);
		Box("TurretBody", tr, V(0, 0.45f, -0.05f), V(2.4f, 0.9f, 4.2f));
		for (int i = 1; i <= 2; i++) Box("BlastDoor" + i, tr, V(i * 1.2f - 1.8f, 1, -1.5f), V(0.6f, 0.05f, 0.6f));
		Transform sight = Node("MainGunSight helper", turret, V(0.7f, 1.25f, 1.9f));
		Transform m2 = Node("M2 new", Node("M2_Dummy", turret, V(0.6f, 1.6f, -0.3f)), Vector3.zero);
		Art.Sound(Node("M2 Barerel Tip", m2, V(0, 0, 1.2f)).gameObject, "FiftyCalFire", 0.2f).loop = true;
		Transform cannon = Node("Cannon", turret, V(0, 0.45f, 2.1f)), dummy = Node("CannonDummy", cannon, Vector3.zero);
		Art.Add<Animation>(cannon.gameObject).AddClip(new AnimationClip { name = "CannonFire", length = 2 }, "CannonFire");
		GameObject tube = Node("TurretCoeaxial", dummy, Vector3.zero).gameObject;
		Art.Add<MeshFilter>(tube).sharedMesh = Barrel();
		Art.Add<MeshRenderer>(tube).sharedMaterial = Art.Material("Cannon");
		Art.Sound(Node("Coeaxial_Dummy", tube.transform, V(0.4f, 0, 0.6f)).gameObject, "CoaxialFire", 0.2f).loop = true;
		Node("Granate_Dummy", Node("Cannon 1", dummy, Vector3.zero), V(0, 0, 5.5f));

		// Armour (layer VehicleRaycast): red = thickness, blue = no armour (tracks).
		Transform hull = Node("HullArmor", r, Vector3.zero), tarm = Node("TurretArmor", turret, Vector3.zero);
		Plate("FrontPlate", hull, V(0, -0.25f, 3.85f), V(3, 1.2f, 0.3f), 1, 0);
		Plate("RearPlate", hull, V(0, -0.25f, -4.55f), V(3, 1.2f, 0.3f), 0.05f, 0);
		Plate("RoofPlate", hull, V(0, 0.3f, -0.35f), V(3, 0.1f, 8.1f), 0.1f, 0);
		Plate("TurretFront", tarm, V(0, 0.45f, 1.9f), V(2.4f, 0.9f, 0.4f), 1, 0);
		Plate("TurretRear", tarm, V(0, 0.45f, -2.05f), V(2.4f, 0.9f, 0.3f), 0.05f, 0);
		Plate("TurretRoof", tarm, V(0, 0.95f, -0.1f), V(2, 0.1f, 3.6f), 0.1f, 0);
		for (int s = -1; s <= 1; s += 2) {
			string side = s < 0 ? "Left" : "Right";
			Plate(side + "Plate", hull, V(s * 1.65f, 0, -0.35f), V(0.3f, 0.7f, 8.1f), 0.2f, 0);
			Plate(side + "Skirt", hull, V(s * 1.75f, -0.6f, -0.2f), V(0.2f, 0.5f, 8), 0, 1);
			Plate("Turret" + side, tarm, V(s * 1.1f, 0.45f, -0.1f), V(0.3f, 0.9f, 3.6f), 0.2f, 0);
			// Track: belt (track and road-wheel materials), drive wheel, and 7 ZWheels whose first 12
			// characters name their graphic under Bones; the 12th is the wheel's number.
			Transform t = Node("Track_" + side, r, Vector3.zero), bones = Node("Bones", t, Vector3.zero);
			Box("Belt", bones, V(s * 1.45f, -1, 0), V(0.6f, 0.2f, 7.6f)).renderer.sharedMaterials = new[] { Art.Material("Track", Art.Texture("Track")), Art.Material("RoadWheels", Art.Texture("RoadWheels")) };
			Box("Drive Wheel", t, V(s * 1.45f, -0.55f, -3.9f), V(0.5f, 0.7f, 0.7f));
			for (int i = 1; i <= 7; i++) {
				string n = (s < 0 ? "Wheel_Left_" : "WheelRight_") + i;
				Box(n, bones, V(s * 1.45f, -1.15f, 4 - i), V(0.3f, 0.6f, 0.6f));
				ZWheel w = Art.Add<ZWheel>(Node(n, t, V(s * 1.45f, -0.9f, 4 - i)).gameObject);
				w.tracking = i == 1 || i == 7;
				w.spraying = i == 7;
			}
		}
		// Around hull, turret and sight (AI fire checks start inside it): blocks AI fire, trips walls' triggers.
		GameObject hit = Node("VehicleCollider", r, V(0, 0.45f, -0.35f)).gameObject;
		hit.layer = LayerController.vehicleColliderLayer;
		Art.Add<BoxCollider>(hit).size = V(3.7f, 2.6f, 9);

		// Sounds: looping engine and tracks, turret drive, reload.
		foreach (FieldInfo f in typeof(SoundController).GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(sc, Art.Clip(f.Name, 1));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(sc, new[] { Art.Clip(f.Name, 1) });
		sc.inputController = ic;
		sc.tankController = tc;
		Transform sounds = Node("Sounds", r, Vector3.zero);
		foreach (string s in new[] { "Reload", "Tracks", "Turret", "Engine" }) {
			AudioSource a = Art.Sound(Node(s, sounds, Vector3.zero).gameObject, s, 1);
			a.loop = s != "Reload";
			a.playOnAwake = s == "Engine" || s == "Tracks";
			if (s == "Engine") a.clip = sc.engineLoopSound;
			if (a.playOnAwake) a.Play(); // also when built in a running scene, where it woke before its clip was set
		}
		GameObject exhaust = Node("Exhaust", r, V(0, 0.3f, -4.8f)).gameObject;
		Art.Particles(exhaust).emit = true;
		Art.Add<Exhaust>(exhaust);

		// Rounds, bullets and effects (prefabs). Kept effects (life 0) are instantiated once at Start.
		GameObject[] hits = { Fx("WaterStoppedHit", 2, false), Fx("MetalRichocetHit", 2, false), Fx("MetalStoppedHit", 2, true), Fx("MetalDebrisEffect", 2, false), Fx("TerrainStoppedHit", 3, false), Decal("DecalRicochet"), Decal("DecalStopped"), Decal("DecalPenatrated") };
		Art.Sound(hits[1], "Ricochet", 0.5f);
		Art.Add<RicochetAudioController>(hits[1]).clips = new[] { Art.Clip("Ricochet1", 0.5f), Art.Clip("Ricochet2", 0.7f) };
		GeneralExplosion ge = Art.Add<GeneralExplosion>(hits[4]);
		ge.explosion = Fx("TerrainExplosion", 2, true);
		ge.afterEffects = new[] { Fx("TerrainAfterEffect", 3, false) };
		ge.debris = new[] { Fx("TerrainDebris", 3, false) };
		// A fragment is a body that the explosion pushes away.
		GameObject fragment = Art.Prefab(Art.Cube("TerrainFragment", null, Vector3.zero, V(0.3f, 0.3f, 0.3f), true));
		Art.Add<Rigidbody>(fragment);
		Art.Add<DestroyInSeconds>(fragment).lifeTime = 5;
		ge.fragments = new[] { fragment };
		Material crater = Art.Material("Crater", Art.Texture("Crater", Color.black));
		ProjectileKinetic apfsds = Shell<ProjectileKinetic>("APFSDS", 10000, 1555, 2, crater, hits);
		ProjectileExplosive heat = Shell<ProjectileExplosive>("HEAT", 10000, 1400, 4, crater, hits);
		heat.explosiveRadius = 5;
		tc.MainGunRounds = new[] { Round(apfsds, 40), Round(heat, 15) };
		tc.selectedProjectile = apfsds;
		tc.coaxialBulletPrefab = Shell<ProjectileKinetic>("Coaxial 7.62", 5, 850, 0.3f, crater, hits).gameObject;
		tc.fiftyCalBulletPrefab = Shell<ProjectileKinetic>("M2 .50", 6, 850, 0.3f, crater, hits).gameObject;
		tc.fiftyCalDebrisPrefabs = new[] { Fx("FiftyCalCasings", 1, false) };
		tc.machineGunFireFXPrefab = Fx("MachineGunFireFX", 0, true).transform;
		tc.mainGunFireFlash = Fx("MainGunFireFlash", 0, true);
		tc.mainGunFireBlowbackSmoke = Fx("MainGunFireBlowbackSmoke", 0, false);
		tc.mainGunFireInitialSmoke = Fx("MainGunFireInitialSmoke", 0, false);
		tc.DirtSprayParticlePrefab = Fx("DirtSpray", 0, false);
		tc.impactFx = Fx("ImpactFx", 2, false);
		GameObject fire = Fx("TurretExplodeEffect", 5, true);
		Art.Add<MeshRenderer>(fire).sharedMaterial = Art.Material("Fireball", Art.Texture("Fireball"));
		Art.Add<TextureTileAnimation>(fire);
		tc.TurretExplodeEffect = fire.transform;
		tc.BlowoutHatchEffect = Fx("BlowoutHatchEffect", 4, true).transform;
		tc.DestroyedSmokeEffect = Fx("DestroyedSmokeEffect", 60, false).transform;
		tc.EngineDestroyedEffect = Fx("EngineDestroyedEffect", 60, false).transform;
		Art.Add<StopEmitInSeconds>(tc.DestroyedSmokeEffect.gameObject).lifeTime = 40;
		Art.Add<StopEmitInSeconds>(tc.EngineDestroyedEffect.gameObject).lifeTime = 40;

		if (player) {
			// Directly under the root for CameraController.Init, which then moves it to a view helper.
			GameObject cam = Node("Camera", r, V(0, 3, -12)).gameObject;
			cam.tag = "MainCamera";
			Art.Add<Camera>(cam);
			Art.Add<AudioListener>(cam);
			CameraController cc = Art.Add<CameraController>(cam);
			cc.gunCamHelper = Node("GunCam helper", sight, Vector3.zero);
			cc.thirdPersonHelper = Node("ThirdPerson helper", turret, V(0, -0.35f, 0)); // level with the root: aim starts level
			cc.commanderViewHelper = Node("Commander helper", turret, V(0.6f, 1.7f, -0.6f));
			cc.commanderFiftyCalHelper = Node("FiftyCal helper", m2, V(0, 0.35f, -0.6f));
			cc.playerTank = r;
			foreach (FieldInfo f in typeof(CameraController).GetFields())
				if (f.FieldType == typeof(Texture2D)) f.SetValue(cc, Art.Texture(f.Name, f.Name == "black" ? Color.black : Color.white));
			cc.turretAnglesMaterial = Art.Material("turretAnglesMaterial", cc.turretAnglesTexture);
			cc.mySkin = ScriptableObject.CreateInstance<GUISkin>();
			cc.mySkin.name = "TankSkin";
			cc.motionBlur = Art.Add<MotionBlur>(cam);
			foreach (ImageEffectBase e in new ImageEffectBase[] { cc.motionBlur, Art.Add<SepiaToneEffect>(cam), Art.Add<TwirlEffect>(cam), Art.Add<VortexEffect>(cam) })
				e.shader = Shader.Find(e.GetType().Name);
		} else {
			AITankController ai = Art.Add<AITankController>(root);
			ai.vc = ai.tc = tc;
			ai.ic = ic;
			ai.sc = sc;
			// The AI writes the inputs; an enabled InputController would overwrite them from the
			// keys every frame (the AI barely moves and fires with the player's Shoot).
			ic.enabled = false;
		}
		return root;
	}

	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
	static Transform Node(string name, Transform parent, Vector3 p) { return Art.Empty(name, parent, p).transform; }
	// A cube with renderer and mesh, no collider.
	static GameObject Box(string name, Transform parent, Vector3 p, Vector3 size) { return Art.Cube(name, parent, p, size, false); }

	// An armour box: hidden renderer whose texture (copied per instance by TextureCloner) the shells read.
	static void Plate(string name, Transform parent, Vector3 p, Vector3 size, float red, float blue) {
		GameObject g = Art.Cube(name, parent, p, size, true);
		g.layer = LayerController.vehicleRaycastLayer;
		g.renderer.sharedMaterial = Art.Material(name, Art.Texture(name + "Armor", new Color(red, 0, blue)));
		g.renderer.enabled = false;
		Art.Add<TextureCloner>(g);
	}

	// A prefab root, marked before anything is added so that nothing under it wakes.
	static GameObject Pre(string name) { return Art.Prefab(Art.Empty(name, null, Vector3.zero)); }

	// Particles (and a light): life > 0 emits and is destroyed after life s; 0 is kept, silent until told.
	static GameObject Fx(string name, float life, bool light) {
		GameObject g = Pre(name);
		Art.Particles(g).emit = life > 0;
		if (light) Art.Add<Light>(g).enabled = life > 0;
		if (life > 0) Art.Add<DestroyInSeconds>(g).lifeTime = life;
		return g;
	}

	static GameObject Decal(string name) {
		GameObject g = Art.Prefab(Box(name, null, Vector3.zero, V(0.4f, 0.01f, 0.4f)));
		g.layer = LayerController.impactDecalLayer;
		Art.Add<DamageDecalScript>(g).textures = new[] { Art.Texture(name + "1"), Art.Texture(name + "2") };
		Art.Add<DestroyInSeconds>(g).lifeTime = 30;
		return g;
	}

	static T Shell<T>(string name, float m, float v, float crater, Material mat, GameObject[] h) where T : Projectile {
		GameObject g = Pre(name);
		Art.Add<Rigidbody>(g);
		T p = Art.Add<T>(g);
		p.projectileDescription = name;
		p.M = m;
		p.mussleVelocity = v;
		p.crateSize = crater;
		p.crateMaterial = mat;
		p.WaterStoppedHit = h[0]; p.MetalRichocetHit = h[1]; p.MetalStoppedHit = h[2]; p.MetalDebrisEffect = h[3]; p.TerrainStoppedHit = h[4];
		p.DecalRicochet = h[5]; p.DecalStopped = h[6]; p.DecalPenatrated = h[7];
		return p;
	}

	static VehicleController.Ammunition Round(Projectile p, int count) {
		return new VehicleController.Ammunition { projectilePrefab = p.gameObject, count = count };
	}

	// The gun tube: a box 5.5 long ahead of its origin, so WarpGunBarrel (vertices beyond 1.2) bends it.
	static Mesh Barrel() {
		Vector3[] v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = V((i & 1) * 0.3f - 0.15f, (i >> 1 & 1) * 0.3f - 0.15f, (i >> 2) * 5.5f);
		return new Mesh { name = "Barrel", vertices = v, triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
	}
}
