// Shells, missiles and the damage they do (J15–J19), then the rules they rest on. Targets are placed
// by moving the campaign's tanks; rounds are the tanks' own prefabs, placed before a face and aimed at it.
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectileTests : GameTest {
	static TankController Place(string name, Vector3 pos, float yaw) {
		Transform t = Obj(name).transform;
		t.position = pos;
		t.rotation = Quaternion.Euler(0, yaw, 0);
		return t.GetComponent<TankController>();
	}
	// A round placed `back` m before `at`, flying along dir.
	static Projectile Fire(GameObject prefab, TankController by, Vector3 at, Vector3 dir, float back = 10) {
		GameObject g = (GameObject)Object.Instantiate(prefab, at - dir.normalized * back, Quaternion.LookRotation(dir));
		Projectile p = g.GetComponent<Projectile>();
		p.firedBy = by;
		return p;
	}
	static GameObject Round(TankController tc, int i) { return tc.MainGunRounds[i].projectilePrefab; }
	static GameObject Tow() { return Get<EagleControllerTOW>("Eagle TOW").MainGunRounds[0].projectilePrefab; }
	static Transform Plate(string tank, string plate) { return Obj(tank + "/HullArmor/" + plate).transform; }
	static bool Has(Component root, string child) {
		return root.GetComponentsInChildren(typeof(Transform)).Any(t => t.name == child && t != root.transform);
	}
	static float MinRed(Transform plate) { return ((Texture2D)plate.renderer.material.mainTexture).GetPixels().Min(c => c.r); }
	static GameObject Box(string name, int layer, Vector3 pos) {
		GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube);
		g.name = name;
		g.layer = layer;
		g.transform.position = pos;
		return g;
	}

	// The player's shot: muzzle velocity along the barrel, gravity each step; it lands far beyond the
	// building and leaves a crater. The next, 8 s later, leaves its own crater, which fades after 5 s
	// and is gone by 10 s while the first fades on its own. The scene's pond and concrete block, in
	// the gun's reach, stop a shell.
	[Fact] public void J15_ShellFlight_GravityAndCraterThatFades() {
		TankController tc = StartCampaign();
		Press("Shoot");
		Projectile p = All<ProjectileKinetic>().Single(s => s.firedBy == tc);
		Frames(1);
		Vector3 v0 = p.rigidbody.velocity;
		Assert.Equal(1555, v0.magnitude, 0);
		Assert.True(Vector3.Angle(v0, tc.mainGunBarrel.forward) < 0.1f);
		Frames(10);
		Assert.Equal(v0.y - 10 * 9.81f * 0.02f, p.rigidbody.velocity.y, 2);
		Vector3 last = p.transform.position;
		for (int i = 0; i < 300 && p; i++) { last = p.transform.position; Frames(1); }
		Assert.False(p);
		Assert.True(last.z > 1000);
		ScorchMarkFader first = All<ScorchMarkFader>().Single(m => Vector3.Distance(m.transform.position, last) < 40);
		Assert.Equal(0.05f, first.transform.position.y, 3);
		for (int i = 0; i < 450 && !p; i++) { Press("Shoot"); p = All<ProjectileKinetic>().SingleOrDefault(s => s.firedBy == tc); }
		for (int i = 0; i < 300 && p; i++) Frames(1);
		ScorchMarkFader crater = All<ScorchMarkFader>().Single(m => m != first && Vector3.Distance(m.transform.position, last) < 40);
		Assert.Equal(1, crater.renderer.material.color.a);
		Frames(375);
		Assert.False(first);
		Assert.InRange(crater.renderer.material.color.a, 0.3f, 0.7f);
		Frames(130);
		Assert.False(crater);
		Transform tip = tc.mainGunBarrelTip, water = Obj("Water").transform, block = Obj("Concrete Block").transform;
		foreach (Transform t in new[] { water, block }) p = Fire(Round(tc, 0), tc, t.position, t.position - tip.position, Vector3.Distance(t.position, tip.position));
		Frames(2);
		Assert.Empty(All<ProjectileKinetic>());
		Assert.NotNull(water.Find("WaterStoppedHit(Clone)"));
		Assert.NotNull(block.Find("MetalStoppedHit(Clone)"));
		NoErrors();
	}

	// Water and structures stop a shell; colliders on other layers are not seen; of several hits in a
	// step the nearest is handled first (the water box is listed before the structure); 10 s at most.
	[Fact] public void Projectile_RoutesByLayer_NearestFirst_GoneAfter10s() {
		TankController tc = StartCampaign();
		Box("Other", 0, new Vector3(5, 20, -300));
		GameObject water = Box("Water", LayerController.waterLayer, new Vector3(15, 20, -300));
		GameObject wall = Box("Structure", LayerController.structureLayer, new Vector3(25, 20, -300));
		Projectile a = Fire(Round(tc, 0), tc, new Vector3(5, 20, -300), Vector3.right);
		Projectile b = Fire(Round(tc, 0), tc, new Vector3(25, 20, -300), Vector3.left);
		Projectile up = Fire(Round(tc, 0), tc, new Vector3(0, 20, -400), new Vector3(1, 1, 0));
		Frames(2);
		Assert.False(a);
		Assert.False(b);
		Transform splash = water.transform.Cast<Transform>().Single();
		Assert.Equal("WaterStoppedHit(Clone)", splash.name);
		Assert.Equal(14.5f, splash.position.x, 2);
		Assert.Equal(25.5f, wall.transform.Find("MetalStoppedHit(Clone)").position.x, 2);
		Frames(496);
		Assert.True(up);
		Frames(4);
		Assert.False(up);
		NoErrors();
	}

	[Fact] public void J16_KineticHit_PlayerShotThroughSideDestroysEnemy() {
		TankController tc = StartCampaign();
		TankController e = Place("Enemy M1", new Vector3(0, 1.5f, 40), 90);
		Frames(1);
		Press("Shoot");
		Projectile p = All<ProjectileKinetic>().Single(s => s.firedBy == tc);
		Frames(3);
		Assert.False(p);
		Assert.True(e.destroyed);
		Assert.True(Has(Obj("Enemy M1/CannonHouse/TurretArmor/TurretRight").transform, "DecalPenatrated(Clone)"));
		NoErrors();
	}

	// Red 1 at 0° is too hard (stops, dents, pushes); at 70° it ricochets; blue (skirts) stops a big
	// round and immobilises, a small one glances off; red 0.05 is slim (passes on, destroys), and the
	// front plate, read afresh, stops it from inside.
	[Fact] public void ProjectileKinetic_Bands_And_TrackHits() {
		TankController tc = StartCampaign();
		TankController e = Place("Enemy M1", new Vector3(40, 1.5f, 0), 0);
		Frames(2);
		Transform front = Plate("Enemy M1", "FrontPlate"), skirt = Plate("Enemy M1", "LeftSkirt");
		Vector3 fwd = e.transform.forward, right = e.transform.right;
		float vz = e.rigidbody.velocity.z;
		Projectile p = Fire(Round(tc, 0), tc, front.position, -fwd);
		Frames(1);
		Assert.False(p);
		Assert.True(e.rigidbody.velocity.z < vz - 1);
		Assert.True(MinRed(front) < 0.8f);
		Assert.True(Has(front, "DecalStopped(Clone)"));

		p = Fire(Round(tc, 0), tc, front.position + right * 0.5f, Quaternion.Euler(0, 70, 0) * -fwd);
		Frames(1);
		Assert.True(p);
		Assert.True(Vector3.Dot(p.rigidbody.velocity, fwd) > 0);
		Assert.True(Has(front, "DecalRicochet(Clone)"));

		p = Fire(tc.coaxialBulletPrefab, tc, skirt.position, right);
		Frames(1);
		Assert.True(p);
		Assert.True(Vector3.Dot(p.rigidbody.velocity, right) < 0);
		Assert.False(e.cannotMove);
		p = Fire(Round(tc, 0), tc, skirt.position, right);
		Frames(1);
		Assert.False(p);
		Assert.True(e.cannotMove);
		Assert.False(e.destroyed);

		int stops = front.Cast<Transform>().Count(t => t.name == "DecalStopped(Clone)");
		p = Fire(Round(tc, 0), tc, Plate("Enemy M1", "RearPlate").position, fwd);
		Frames(1);
		Assert.True(e.destroyed);
		Assert.False(p);
		Assert.Equal(stops + 1, front.Cast<Transform>().Count(t => t.name == "DecalStopped(Clone)"));
		NoErrors();
	}

	// The enemy's HEAT stops on the player's front: dent, push; the follower and the wall within its
	// radius get the explosion (the AI's taking-fire voice, fragments knocked out). Each body is
	// pushed and each vehicle blasted once, whatever its colliders; a shell on the building's corner,
	// where two walls block, ends in one blast.
	[Fact] public void J17_ExplosiveHit_DentsPushesAndSplashes() {
		TankController tc = StartCampaign();
		TankController e = Get<TankController>("Enemy M1");
		tc = Place("Player M1", new Vector3(-8, 1.5f, 56), 90);
		TankController f = Place("Enemy M1 Follower", new Vector3(0, 1.5f, 51), 0);
		Frames(2);
		Assert.Equal(0, tc.rigidbody.velocity.x, 2);
		Transform front = Plate("Player M1", "FrontPlate");
		Projectile p = Fire(Round(e, 1), e, front.position, Vector3.left);
		Frames(1);
		Assert.False(p);
		Assert.False(tc.destroyed);
		Assert.True(MinRed(front) < 1);
		Assert.InRange(tc.rigidbody.velocity.x, -0.05f, -0.01f);
		Assert.Single(f.mainGunBarrelTip.Cast<Transform>(), t => t.name == "Target Hit");
		Assert.True(Obj("Building/Wall0/Fragment00").rigidbody);
		Fire(Round(e, 1), e, new Vector3(4.75f, 1, 60), Vector3.forward);
		Frames(1);
		Assert.Single(Obj("Building").transform.Cast<Transform>(), t => t.name == "TerrainStoppedHit(Clone)");
		NoErrors();
	}

	// HEAT passes through skirts (blue) without exploding; each stop on the front wears its red by the
	// penetration (about 0.26) where it hit, until a round at the same spot gets through.
	[Fact] public void ProjectileExplosive_SkirtPassed_DentsWearUntilPenetration() {
		TankController tc = StartCampaign();
		TankController e = Place("Enemy M1", new Vector3(40, 1.5f, 0), 0);
		TankController f = Place("Enemy M1 Follower", new Vector3(36, 1.5f, -8), 0);
		Frames(2);
		Projectile p = Fire(Round(tc, 1), tc, Plate("Enemy M1", "LeftSkirt").position, e.transform.right);
		Frames(1);
		Assert.True(p);
		Assert.False(Has(e.mainGunBarrelTip, "Target Hit") || Has(f.mainGunBarrelTip, "Target Hit"));
		Transform front = Plate("Enemy M1", "FrontPlate");
		for (int i = 0; i < 3; i++) {
			p = Fire(Round(tc, 1), tc, front.position, -e.transform.forward);
			Frames(1);
			Assert.False(p);
			Assert.False(e.destroyed);
		}
		Assert.InRange(MinRed(front), 0.2f, 0.22f);
		Fire(Round(tc, 1), tc, front.position, -e.transform.forward);
		Frames(1);
		Assert.True(e.destroyed);
		NoErrors();
	}

	[Fact] public void J18_TOWMissile_StraightFlightDestroysFromFront_EngineCut() {
		TankController tc = StartCampaign();
		TankController e = Place("Enemy M1", new Vector3(40, 1.5f, 0), 0);
		Projectile m = Fire(Tow(), tc, Plate("Enemy M1", "FrontPlate").position, -e.transform.forward, 30);
		Projectile far = Fire(Tow(), tc, new Vector3(-100, 50, -100), Vector3.left, 0);
		Transform[] trail = m.transform.Cast<Transform>().ToArray();
		Frames(5);
		Assert.Equal(150, m.rigidbody.velocity.magnitude, 3);
		Assert.Equal(1.25f, m.transform.position.y, 3);
		Frames(6);
		Assert.False(m);
		Assert.True(e.destroyed);
		Assert.Equal(2, trail.Length);
		Assert.All(trail, t => { Assert.True(t); Assert.Null(t.parent); Assert.False(t.particleEmitter.emit); });
		Frames(487);
		Assert.Equal(50, far.transform.position.y, 3);
		Frames(5);
		Assert.True(far.rigidbody.velocity.y < 0);
		NoErrors();
	}

	// A missile on the hull's rear (beyond 4.5 m back) immobilises; a second one destroys.
	[Fact] public void TankController_HitTOW_FromBehindImmobilisesThenDestroys() {
		TankController tc = StartCampaign();
		TankController e = Place("Enemy M1", new Vector3(40, 1.5f, 0), 0);
		Vector3 rear = Plate("Enemy M1", "RearPlate").position;
		Fire(Tow(), tc, rear, e.transform.forward);
		Frames(5);
		Assert.True(e.cannotMove);
		Assert.False(e.destroyed);
		Assert.True(Has(e, "EngineDestroyedEffect(Clone)"));
		Fire(Tow(), tc, rear, e.transform.forward);
		Frames(5);
		Assert.True(e.destroyed);
		NoErrors();
	}

	// Each tank shoots the other's hull side (through an armour tile on the player's).
	[Fact] public void J19_TankDestroyed_SmokeSagSoundsCameraTurretScorch() {
		TankController tc = StartCampaign();
		TankController e = Get<TankController>("Enemy M1");
		Frames(30);
		float y = tc.transform.position.y;
		Transform turret = tc.turret, barrel = Obj("Player M1/CannonHouse/Cannon/CannonDummy/TurretCoeaxial").transform;
		Vector3[] tube = barrel.GetComponent<MeshFilter>().mesh.vertices;
		Transform tile = Obj("Player M1/lmudguard/ArmorTiles/ArmorTile2").transform;
		Fire(Round(e, 0), e, tile.position, Vector3.right);
		Fire(Round(tc, 0), tc, Plate("Enemy M1", "RightPlate").position, -e.transform.right);
		Frames(1);
		Assert.True(tc.destroyed);
		Assert.True(Has(tc, "DestroyedSmokeEffect(Clone)"));
		Assert.True(Obj("Mission Failed").audio.isPlaying);
		Assert.Equal(tc.mainGunBarrelTip, Camera.main.transform.parent);
		Assert.True(turret.parent == null && turret.rigidbody
			|| (turret.localEulerAngles.x != 0 || turret.localEulerAngles.z != 0) && !barrel.GetComponent<MeshFilter>().mesh.vertices.SequenceEqual(tube));
		Assert.Null(tile.parent);
		Assert.True(tile.rigidbody);
		Assert.Contains(Obj("Player M1/lmudguard/lmudguard").GetComponent<MeshFilter>().mesh.colors, c => c.r < 1);
		Assert.True(e.destroyed);
		Assert.False(e.GetComponent<AITankController>().enabled);
		Frames(50);
		Assert.True(tc.transform.position.y < y - 0.05f);
		NoErrors();
	}
}
