// AI, world objects and effects in the campaign (J20–J31), then the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using MS = AIControllerBase.MoveState;

/// <summary>
/// Each test drives a scene loaded through GameTest's helpers frame by frame. The J tests follow
/// scene objects in play, while the tests after the Rules heading each set up one situation, such
/// as a route, a placement or a direct call by reflection, and check a single rule.
/// </summary>
public class AIAndWorldTests : GameTest {
	static bool Wait(Func<bool> c, int max) {
		// Steps at most max frames and stops early once the condition holds, then evaluates it
		// once more, so a condition met on the last frame still counts; a condition already true
		// costs no frame.
		for (int i = 0; i < max && !c(); i++) Host.Frame();
		return c();
	}
	// Scene setup: moves an object, facing +z (its body stopped), to bring it where the test needs it.
	static T Put<T>(string name, float x, float y, float z) where T : Component {
		// Obj looks the name up as a scene path, so a child such as "Building/Wall0" can be placed
		// as well.
		GameObject g = Obj(name);
		g.transform.position = new Vector3(x, y, z);
		g.transform.rotation = Quaternion.identity;
		// Only objects with a rigidbody have their speed cleared; without this a moving tank would
		// carry its old velocity away from the spot it was just put on.
		if (g.rigidbody) g.rigidbody.velocity = Vector3.zero;
		// Callers that only need the move pass Transform, which every GameObject has.
		return (T)g.GetComponent(typeof(T));
	}
	/// <summary>
	/// Names match exactly, so instantiated copies are counted by their "(Clone)" suffix.
	/// </summary>
	static int Count(string name) { return All<Transform>().Count(t => t.name == name); }
	/// <summary>
	/// The column slot lies 15 m straight behind the lead along its facing: a lead at (0, 0, 100)
	/// facing +z gives (0, 0, 85).
	/// </summary>
	static Vector3 Column(AIControllerBase lead) { return lead.transform.position - lead.transform.forward * 15; }
	/// <summary>
	/// Fragments are numbered by a string suffix, so Frag("21") is Building/Wall0/Fragment21.
	/// </summary>
	static Transform Frag(string n) { return Obj("Building/Wall0/Fragment" + n).transform; }

	[Fact] public void J20_PatrolAndFormation_RouteAndColumn() {
		StartCampaign();
		AITankController lead = Get<AITankController>("Enemy M1"), f = Get<AITankController>("Enemy M1 Follower");
		Assert.Equal(MS.Patrol, lead.currentMoveState);
		Assert.Equal(MS.InFormation, f.currentMoveState);
		Frames(500);
		// After 500 frames the lead must have travelled below z 1690, and the follower must sit
		// within 6 m of the slot Column gives.
		Assert.True(lead.transform.position.z < 1690);
		Assert.True(Vector3.Distance(f.transform.position, Column(lead)) < 6);
		// Move: within 15 m the next waypoint; Wait: Idle there.
		Put<Transform>("Enemy M1", 0, 1.5f, 1662);
		// Dropped at z 1662, the lead moves its current waypoint on to Waypoint 1 and stays in
		// Patrol, since Move points do not stop it.
		Assert.True(Wait(() => lead.currentWaypoint.name == "Waypoint 1", 150));
		Assert.Equal(MS.Patrol, lead.currentMoveState);
		Put<Transform>("Enemy M1", -50, 1.5f, 1610);
		Assert.True(Wait(() => lead.currentMoveState == MS.Idle, 150));
		// Guard: held for its seconds, then Idle at the route's end.
		Assert.True(Wait(() => lead.currentWaypoint.name == "Waypoint 2", 300));
		Put<Transform>("Enemy M1", -100, 1.5f, 1640);
		Assert.True(Wait(() => lead.currentMoveState == MS.Guard, 150));
		// Up to 400 frames are allowed for the Guard hold to run out and end in Idle.
		Assert.True(Wait(() => lead.currentMoveState == MS.Idle, 400));
		NoErrors();
	}

	[Fact] public void J21_AITankCombat_TakesAttackerAndFiresBack() {
		TankController tc = StartCampaign();
		AITankController ai = Put<AITankController>("Enemy M1", 0, 1.5f, 40);
		// Its turret sweeps 45° either side while it has no target (the player is behind it).
		Assert.True(Wait(() => Mathf.Abs(Vector3.Dot(ai.tc.aimDirection, ai.transform.right)) > 0.99f, 200));
		Assert.Null(ai.currentTarget);
		// Ten frames of machine-gun fire at the AI tank, which must then take the shooter as its
		// target within 20 frames.
		Input.HoldButton("mg", true);
		Frames(10);
		Input.HoldButton("mg", false);
		Assert.True(Wait(() => ai.currentTarget, 20));
		Assert.Same(tc.transform, ai.currentTarget);
		// Target Hit objects in the scene show that the bullets struck.
		Assert.True(Count("Target Hit") > 0);
		// Main gun rounds falling under 40 show it fired back, with up to 600 frames to turn and
		// aim.
		Assert.True(Wait(() => ai.tc.MainGunRounds[0].count < 40, 600));
		Vector3 to = tc.transform.position - ai.transform.position, gun = ai.tc.mainGunBarrel.forward;
		// Both directions are flattened to the ground plane first, so barrel elevation does not
		// count; a dot above 0.98 means the gun points within about 11.5° of the player.
		Assert.True(Vector3.Dot(new Vector3(to.x, 0, to.z).normalized, new Vector3(gun.x, 0, gun.z).normalized) > 0.98f);
		NoErrors();
	}

	[Fact] public void J22_WheeledVehicles_MissileSteeredAndExplosion() {
		TankController tc = StartCampaign();
		EagleControllerTOW e = Put<EagleControllerTOW>("Eagle TOW", 0, 1, -250);
		Frames(2);
		// Two frames let the wheel colliders reach the ground after the move.
		Assert.All(e.GetComponentsInChildren(typeof(WheelCollider)), w => Assert.True(((WheelCollider)w).isGrounded));
		// As the battle generator hands each enemy the player.
		Get<AIEagleTOWController>("Eagle TOW").SetHit(tc);
		// The launcher must have a missile in flight within 50 frames of being given the target.
		Assert.True(Wait(() => e.currentMissile, 50));
		Transform m = e.currentMissile;
		Frames(40);
		Assert.NotEqual(0, m.rigidbody.velocity.x); // steered
		// Let go once past the target (or gone in a hit): falls, and the launcher is free.
		Assert.True(Wait(() => !e.currentMissile, 200));
		// Gravity switched on marks the released missile, and z above 0 shows it flew past z 0
		// from a launcher placed at z -250.
		Assert.True(m.rigidbody.useGravity && m.position.z > 0);
		// The truck drives its route straight ahead on its wheels, and stops at its end.
		EagleControllerTruck t = Get<EagleControllerTruck>("Eagle Truck");
		Assert.True(Wait(() => t.GetComponent<AIControllerBase>().currentMoveState == MS.Idle, 600));
		// Velocity is compared with exactly zero, so the truck must come to a full stop, not just
		// slow down.
		Assert.True(Wait(() => t.rigidbody.velocity == Vector3.zero, 50));
		Assert.True(t.transform.position.z > -1640);
		Assert.All(t.GetComponentsInChildren(typeof(WheelCollider)), w => Assert.True(((WheelCollider)w).isGrounded));
		// A HEAT shell into the truck's rear: destroyed, boxes fall, wheels blown off.
		UnityEngine.Object.Instantiate(tc.MainGunRounds[1].projectilePrefab, t.transform.position - Vector3.forward * 20, Quaternion.identity);
		Frames(5);
		Assert.True(t.destroyed);
		Assert.Null(Obj("Eagle Truck/TruckBoxes"));
		// Four box bodies must remain visible once the boxes' parent object is gone.
		Assert.Equal(4, All<Rigidbody>().Count(r => r.name.StartsWith("Box") && r.renderer.enabled));
		// At least one wheel must have been detached from the truck.
		Assert.Contains(All<WheelBlowoffController>(), w => w.transform.parent == null);
		NoErrors();
	}

	[Fact] public void J23_MGNest_BurstsWithin125m() {
		StartCampaign();
		GameObject nest = Obj("MG Nest");
		// At its scene spot the nest must stay silent and fire nothing for 300 frames.
		Frames(300);
		Assert.False(nest.audio.isPlaying);
		Assert.Equal(0, Count("MG Bullet(Clone)"));
		// Moved to (-40, 1, 100), the nest must have the player in range and start firing within
		// 300 frames.
		Put<Transform>("MG Nest", -40, 1, 100);
		Assert.True(Wait(() => nest.audio.isPlaying, 300));
		Frames(5);
		Assert.True(Count("MG Bullet(Clone)") > 0);
		// The muzzle effect is looked up under the nest's Tip child and must be emitting.
		Assert.True(Get<ParticleEmitter>("MG Nest/Tip/MGFireEffect(Clone)").particleCount > 0);
		NoErrors();
	}

	[Fact] public void J24_TOWBunker_FiresThenWaitsReload() {
		StartCampaign();
		TOWBunkerAI b = Get<TOWBunkerAI>("TOW Bunker");
		// The reload is shortened to 10 so the next missile appears within the 400-frame wait.
		b.reloadDelay = 10;
		Transform tow = b.currentTOW;
		Assert.NotNull(tow);
		// The first vehicle of the scene, brought into the missile's path.
		EagleControllerSAM sam = Get<EagleControllerSAM>("Eagle SAM");
		// Position plus velocity is where the missile will be one second later on a straight path,
		// so the SAM sits on its flight line.
		sam.transform.position = tow.position + tow.rigidbody.velocity;
		Assert.True(Wait(() => sam.destroyed, 80));
		// A destroyed Unity object tests false, so the missile must be gone after the hit.
		Assert.False(tow);
		Assert.True(Wait(() => b.currentTOW != tow, 400));
		// The new missile appearing only after game time passes 10 shows the reload delay was
		// waited out.
		Assert.True(Time.time > 10);
		// With no vehicle left in the scene it keeps looking, without an error.
		foreach (VehicleController v in All<VehicleController>()) UnityEngine.Object.Destroy(v.gameObject);
		Frames(260);
		NoErrors();
	}

	[Fact] public void J25_Artillery_RoundsAroundTargetAndBarrageToggle() {
		StartCampaign();
		Transform a = Obj("Artillery").transform, target = Obj("Artillery Target").transform;
		// After one frame exactly one round must exist, still at the artillery's own position.
		Frames(1);
		Assert.Single(All<Transform>(), t => t.name == "ArtilleryRound(Clone)" && t.position == a.position);
		// Follows the artillery's forward ray down to y 0, reached after y / -forward.y along it;
		// at y 100 with forward.y -0.5 that is 200 m out. The target's position is then
		// subtracted.
		Vector3 ground = a.position + a.forward * (a.position.y / -a.forward.y) - target.position;
		// The aim point must lie within 50 m of the target on both ground axes.
		Assert.True(Mathf.Abs(ground.x) <= 50 && Mathf.Abs(ground.z) <= 50);
		Frames(5);
		Assert.Equal(0, Count("Grenade(Clone)"));
		Press("ToggleArtillery");
		Frames(5);
		// Toggling on gives three grenades in five frames; toggling off again keeps the count at
		// three.
		Assert.Equal(3, Count("Grenade(Clone)"));
		Press("ToggleArtillery");
		Frames(5);
		Assert.Equal(3, Count("Grenade(Clone)"));
		NoErrors();
	}

	/// <summary>
	/// Press runs the frame with the shot, and ten more frames let the shell reach the wall and the
	/// fragments react.
	/// </summary>
	static void ShootWall() { Press("Shoot"); Frames(10); }

	[Fact] public void J26_DestructibleWalls_HitFragmentAndItsLoadFall() {
		StartCampaign();
		Assert.NotNull(Obj("Building/Antenna"));
		GameObject shadow = Obj("Building/ScorchMark");
		Assert.Equal("buildingShadow", shadow.renderer.sharedMaterial.name);
		// The scorch mark uses the building's shadow material and lies just above the ground at
		// (0, 0.05, 65).
		Assert.True(Vector3.Distance(new Vector3(0, 0.05f, 65), shadow.transform.position) < 0.01f);
		// Fragment 21's height is taken before the shot so its fall can be checked.
		float y = Frag("21").position.y;
		ShootWall();
		Assert.Null(Obj("Building/Antenna"));
		Assert.True(Frag("21").rigidbody && Frag("21").position.y < y);
		Assert.True(Frag("22").rigidbody); // it rested on the one hit
		// The neighbouring fragments 20, 11 and 31 must stay fixed, with no rigidbody.
		Assert.False(Frag("20").rigidbody || Frag("11").rigidbody || Frag("31").rigidbody);
		NoErrors();
	}

	[Fact] public void J27_SpawnTrigger_CratesAppearOneByOne() {
		StartCampaign();
		GameObject c1 = Obj("Reinforcements/Supply Crate"), c2 = Obj("Reinforcements/Supply Crate 2"), root = c1.transform.parent.gameObject;
		// All three start inactive, the parent included.
		Assert.False(c1.active || c2.active || root.active);
		// Holding forward drives the player tank until it sets off the trigger, within up to 300
		// frames.
		Input.SetAxis("Vertical", 1);
		Assert.True(Wait(() => c1.active, 300));
		Assert.False(c2.active || root.active);
		// Each next object must activate within 3 frames of the one before: the second crate, then
		// the parent last.
		Assert.True(Wait(() => c2.active, 3));
		Assert.False(root.active);
		Assert.True(Wait(() => root.active, 3));
		NoErrors();
	}

	[Fact] public void J28_Flyby_MovesAndSoundsInIntroThenGoes() {
		Load(Scenes.Campaign);
		GameObject f = Obj("Flyby");
		Until(GameController.GameState.InfoScreen);
		Frames(10);
		// Through the info screen the flyby must stay silent at its start.
		Assert.Equal(new Vector3(0, 200, 1000), f.transform.position);
		Assert.False(f.audio.isPlaying);
		Input.PressKey(KeyCode.Space);
		Until(GameController.GameState.IngameIntro);
		Frames(3);
		Assert.True(f.audio.isPlaying);
		// In the intro it sounds and moves toward lower z with x unchanged.
		Assert.True(f.transform.position.z < 1000 && f.transform.position.x == 0);
		Assert.True(Wait(() => !f, 400));
		NoErrors();
	}

	[Fact] public void J29_Effects_SpawnedEffectsDoTheirPart() {
		TankController tc = StartCampaign();
		Renderer plate = Get<Renderer>("Player M1/HullArmor/FrontPlate");
		Assert.Equal("mif", plate.material.mainTexture.name);
		// The plate keeps its texture "mif" and carries no TextureCloner.
		Assert.Null(plate.GetComponent(typeof(TextureCloner)));
		Assert.True(Vector3.Distance(new Vector3(10, 1.8f, 10), Obj("Waypoint").transform.position) < 1e-4f);
		Projectile p = tc.selectedProjectile;
		// Each spawned prefab is placed at (0, 0, 30) with identity rotation.
		Func<GameObject, GameObject> Spawn = g => (GameObject)UnityEngine.Object.Instantiate(g, new Vector3(0, 0, 30), Quaternion.identity);
		Assert.StartsWith("Ricochet", Spawn(p.MetalRichocetHit).audio.clip.name);
		Assert.StartsWith("DecalStopped", Spawn(p.DecalStopped).renderer.material.mainTexture.name);
		GameObject hit = Spawn(p.TerrainStoppedHit), fire = Spawn(tc.TurretExplodeEffect.gameObject), smoke = Spawn(tc.DestroyedSmokeEffect.gameObject);
		// The smoke's lifetime is cut to 0.1 s so its emitter stops within the frames below.
		smoke.GetComponent<StopEmitInSeconds>().lifeTime = 0.1f;
		// A bare wheel object at x 20, away from the other spawns, so the blowoff controller can
		// be seen removing itself.
		GameObject wheel = new GameObject("Wheel", typeof(BoxCollider), typeof(Rigidbody), typeof(WheelBlowoffController));
		wheel.transform.position = new Vector3(20, 0, 0);
		Frames(1);
		Assert.NotNull(hit.transform.Find("TerrainExplosion(Clone)"));
		Assert.Equal(1, Count("TerrainAfterEffect(Clone)"));
		Assert.Equal(1, Count("TerrainDebris(Clone)"));
		Rigidbody fragment = null;
		// The lambda assigns fragment as it searches, so after Wait it holds the first
		// TerrainFragment found within five frames.
		Assert.True(Wait(() => fragment = All<Rigidbody>().FirstOrDefault(r => r.name == "TerrainFragment(Clone)"), 5));
		// One more frame lets the fragment's velocity be applied before it is checked.
		Frames(1);
		Assert.True(fragment.velocity.magnitude > 1);
		Vector2 o = fire.renderer.material.GetTextureOffset("_MainTex");
		Frames(10);
		// A changed texture offset ten frames later shows the fire's texture is animated.
		Assert.NotEqual(o, fire.renderer.material.GetTextureOffset("_MainTex"));
		Assert.False(smoke.particleEmitter.emit);
		Assert.True(Wait(() => !hit, 150)); // DestroyInSeconds: 3 s
		// The blowoff controller must have removed both itself and the wheel's rigidbody.
		Assert.Null(wheel.GetComponent(typeof(WheelBlowoffController)));
		Assert.Null(wheel.rigidbody);
		// The walls' brick particles are counted while they last.
		FieldInfo count = typeof(ParticleSystemCounter).GetField("brickParticleCount", BindingFlags.NonPublic | BindingFlags.Static);
		int n = (int)count.GetValue(null);
		GameObject bricks = Spawn(Get<WallController>("Building/Wall0").DebrisParticle);
		// The count goes up by one while the bricks exist and back to n once they are destroyed.
		Assert.Equal(n + 1, (int)count.GetValue(null));
		Assert.True(Wait(() => !bricks, 150));
		Assert.Equal(n, (int)count.GetValue(null));
		NoErrors();
	}

	[Fact] public void J30_MeshCombining_WallMeshRebuiltAfterDamage() {
		StartCampaign();
		MeshFilter wall = Get<MeshFilter>("Building/Wall0");
		// The combined mesh holds 24 vertices for each attached fragment: 15 fragments before the
		// shot and 13 once 21 and 22 come loose.
		Assert.Equal(15 * 24, wall.sharedMesh.vertexCount);
		// While a fragment is part of the combined mesh its own renderer is off; the loosened ones
		// turn theirs back on.
		Assert.False(Frag("21").renderer.enabled);
		ShootWall();
		Assert.Equal(13 * 24, wall.sharedMesh.vertexCount);
		Assert.Equal("Combined Mesh", wall.sharedMesh.name);
		Assert.True(Frag("21").renderer.enabled && Frag("22").renderer.enabled);
		NoErrors();
	}

	[Fact] public void J31_ImageEffects_FramePassesThroughEach() {
		StartCampaign();
		Frames(1);
		// Blits come from the host's draw log in call order.
		string[] blits = Host.Draws.Where(d => d.kind == "Graphics.Blit").Select(d => d.content).ToArray();
		Assert.StartsWith("Camera -> ", blits[0]);
		// Each effect must appear as a blit's destination, with the first blit starting from the
		// camera and the last going to the screen.
		foreach (string e in new[] { "SepiaToneEffect", "TwirlEffect", "VortexEffect" }) Assert.Contains(blits, b => b.EndsWith(" " + e));
		Assert.StartsWith(" -> screen", blits.Last());
		NoErrors();
	}

	// Rules

	static void Route(AIControllerBase ai, params EditorWaypoint.WaypointType[] types) {
		// Waypoints go 100 m apart along +x from the tank's position, and Wait points get 4 s
		// while the others get 0: Move, Wait, Move gives p, p + 100x and p + 200x with times 0, 4
		// and 0.
		Vector3 p = ai.transform.position;
		ai.waypointInformation = WorldBuilder.Route(types.Select((t, i) => p + Vector3.right * 100 * i).ToArray(), types, types.Select(t => t == EditorWaypoint.WaypointType.Wait ? 4f : 0).ToArray());
		// The route restarts from its first point in Patrol, replacing whatever state the scene
		// left.
		ai.currentWaypoint = ai.waypointInformation.waypoints[0];
		ai.currentMoveState = MS.Patrol;
	}

	[Fact]
	public void AIControllerBase_WaitIdlesForItsSecondsThenMovesOn() {
		StartCampaign();
		AITankController ai = Get<AITankController>("Enemy M1");
		Route(ai, EditorWaypoint.WaypointType.Move, EditorWaypoint.WaypointType.Wait, EditorWaypoint.WaypointType.Move);
		// The Wait point is moved onto the tank, so it is reached at once after the first point at
		// the same spot.
		ai.waypointInformation.waypoints[1].position = ai.transform.position;
		Assert.True(Wait(() => ai.currentMoveState == MS.Idle, 300));
		Assert.True(Wait(() => ai.currentMoveState == MS.Patrol, 300));
		// After the 4 s hold the tank moves on to the third point, named Waypoint 2.
		Assert.Equal("Waypoint 2", ai.currentWaypoint.name);
	}

	[Fact] public void AIControllerBase_GuardHoldsAndRouteEndIdles() {
		StartCampaign();
		AITankController ai = Get<AITankController>("Enemy M1");
		Route(ai, EditorWaypoint.WaypointType.Guard);
		// With Guard as the only point, placed under the tank, the tank guards and is still
		// guarding after 300 more frames.
		Assert.True(Wait(() => ai.currentMoveState == MS.Guard, 150));
		Frames(300);
		Assert.Equal(MS.Guard, ai.currentMoveState);
		Route(ai, EditorWaypoint.WaypointType.Move);
		// A lone Move point, reached at once, ends the route in Idle.
		Assert.True(Wait(() => ai.currentMoveState == MS.Idle, 150));
	}

	[Fact] public void AIControllerBase_FormationSlots() {
		StartCampaign();
		AITankController lead = Get<AITankController>("Enemy M1"), f = Get<AITankController>("Enemy M1 Follower");
		WaypointInformation.Waypoint w = f.currentWaypoint;
		// Waits until the follower's slot waypoint is recomputed.
		Assert.True(Wait(() => f.currentWaypoint != w, 150));
		Assert.True(Vector3.Distance(Column(lead), f.currentWaypoint.position) < 0.01f);
		lead.tc.formationType = VehicleController.FormationType.Line;
		w = f.currentWaypoint;
		Assert.True(Wait(() => f.currentWaypoint != w, 150));
		// The line slot is 15 m to the lead's left plus 4 s of its velocity: a lead at the origin
		// facing +z at 5 m/s gives (-15, 0, 20).
		Vector3 line = lead.transform.position - lead.transform.right * 15 + lead.rigidbody.velocity * 4;
		Assert.True(Vector3.Distance(line, f.currentWaypoint.position) < 0.01f);
	}

	[Fact] public void AIControllerBase_FriendlyInLineOfFire() {
		StartCampaign();
		AITankController ai = Put<AITankController>("Enemy M1", 0, 1.5f, -100);
		Transform muzzle = new GameObject("Muzzle").transform;
		// The muzzle sits 10 m ahead of the tank and 2 m up.
		muzzle.position = new Vector3(0, 2, -90);
		// The private check is called by reflection with a muzzle and the distance to test along
		// its line.
		MethodInfo m = typeof(AIControllerBase).GetMethod("FriendlyInLineOfFire", BindingFlags.NonPublic | BindingFlags.Instance);
		Func<float, bool> Blocked = d => (bool)m.Invoke(ai, new object[] { muzzle, d });
		Assert.False(Blocked(100)); // only the player, an enemy, in the way
		// The follower is put 40 m ahead of the muzzle.
		Put<Transform>("Enemy M1 Follower", 0, 1.5f, -50);
		Assert.True(Blocked(100));
		Assert.False(Blocked(30)); // the friendly lies beyond the target
	}

	[Fact] public void WallController_BlockingAndSmallArms() {
		StartCampaign();
		WallController wc = Get<WallController>("Building/Wall0");
		// A point 0.9 m across and up from fragment 21's centre and 0.2 m in front still counts as
		// wall; 0.5 m in front does not.
		Assert.True(wc.WallBlockingAtPoint(Frag("21").position + new Vector3(0.9f, 0.9f, -0.2f)));
		Assert.False(wc.WallBlockingAtPoint(Frag("21").position + new Vector3(0, 0, -0.5f)));
		// The coaxial 7.62 (impactForce 3612) is stopped by the resisting front wall, and ends there.
		Func<bool> loose = () => wc.GetComponentsInChildren(typeof(WallFragmentController)).Any(f => f.rigidbody);
		Input.HoldButton("mg", true);
		Frames(30);
		Assert.True(Count("DebrisParticle(Clone)") > 0);
		// No coaxial bullet may have got past z 60.
		Assert.DoesNotContain(All<Projectile>(), b => b.name == "Coaxial 7.62(Clone)" && b.transform.position.z > 60);
		Assert.False(loose());
		// With the resistance off, the gun that is still held must loosen a fragment within 10
		// frames.
		wc.resists762 = false;
		Assert.True(Wait(loose, 10));
	}

	[Fact] public void WallController_VehicleDrivingInAndAllFragmentsDown() {
		TankController tc = StartCampaign();
		// A vehicle whose front reaches into the wall is lifted, and the fragments it touches come loose.
		Put<Transform>("Player M1", 0, 1.5f, 57);
		// Three frames let the contact lift the tank, seen as upward velocity.
		Frames(3);
		Assert.True(tc.rigidbody.velocity.y > 0);
		GameObject wall = Obj("Building/Wall0");
		// The fragments loosened by the contact are the ones that now have a rigidbody.
		Component[] loose = wall.GetComponentsInChildren(typeof(WallFragmentController)).Where(f => f.rigidbody).ToArray();
		Assert.NotEmpty(loose);
		// It backs out: the falling fragments keep their solid colliders and come to rest on the ground.
		Put<Transform>("Player M1", 0, 1.5f, 40);
		Frames(60);
		Assert.All(loose, f => Assert.True(f.collider && !f.collider.isTrigger && f.transform.position.y > 0));
		// Once every fragment of the wall has fallen and settled, the wall goes.
		foreach (WallFragmentController f in wall.GetComponentsInChildren(typeof(WallFragmentController))) f.Destroyed(f.transform, 0);
		// Up to 1000 frames for every fragment to be removed; the wall's collider must be gone
		// too.
		Assert.True(Wait(() => wall.transform.childCount == 0, 1000));
		Assert.Null(wall.collider);
	}

	[Fact] public void EagleControllerBase_WheelHitsImmobiliseAtTheLimit() {
		TankController tc = StartCampaign();
		EagleControllerTOW e = Get<EagleControllerTOW>("Eagle TOW");
		// The first main-gun round supplies the projectile passed with each hit.
		Projectile p = (Projectile)tc.MainGunRounds[0].projectilePrefab.GetComponent(typeof(Projectile));
		for (int i = 0; i < 2; i++) {
			// The vehicle is still mobile before each hit, so one wheel hit alone does not
			// immobilise it; the second, on another wheel, does.
			Assert.False(e.cannotMove);
			e.HitArmorDefeatingImpact(new RaycastHit { point = Obj("Eagle TOW/WheelCollider" + i + "/Wheel").transform.position }, Vector3.right, p);
		}
		Assert.True(e.cannotMove);
		Assert.False(e.destroyed);
	}

	/// <summary>
	/// A mesh with verts empty positions and one triangle strip as submesh 0.
	/// </summary>
	static Mesh Strip(int verts, params int[] strip) {
		Mesh m = new Mesh { vertices = new Vector3[verts] };
		m.SetTriangleStrip(strip, 0);
		return m;
	}
	/// <summary>
	/// Combines with identity transforms, then returns the strip when strips were asked for and the
	/// result has one, and the triangle list otherwise.
	/// </summary>
	static int[] Combine(bool strips, params Mesh[] meshes) {
		Mesh m = MeshCombineUtility.Combine(meshes.Select(x => new MeshCombineUtility.MeshInstance { mesh = x, transform = Matrix4x4.identity }).ToArray(), strips);
		return strips && m.GetTriangleStrip(0).Length > 0 ? m.GetTriangleStrip(0) : m.triangles;
	}

	[Fact] public void MeshCombineUtility_OffsetsAndStrips() {
		// Odd count so far: 3 joining indices; even: 2; the second mesh's indices shifted by 5 or 4.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 4, 5, 5, 5, 6, 7, 8 }, Combine(true, Strip(5, 0, 1, 2, 3, 4), Strip(4, 0, 1, 2, 3)));
		Assert.Equal(new[] { 0, 1, 2, 3, 3, 4, 4, 5, 6, 7 }, Combine(true, Strip(4, 0, 1, 2, 3), Strip(4, 0, 1, 2, 3)));
		// A mesh without a strip: all as triangle lists.
		Mesh a = Strip(4, 0, 1, 2, 3), list = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
		// a.triangles is the strip turned into a list, and the list mesh's 0, 1, 2 are shifted
		// past a's 4 vertices to 4, 5, 6.
		Assert.Equal(a.triangles.Concat(new[] { 4, 5, 6 }), Combine(true, a, list));
	}

	[Fact] public void Skidmarks_RingAndTrails() {
		Load(Scenes.Menu);
		Skidmarks s = All<Skidmarks>()[0];
		Vector3 up = Vector3.up;
		// Passing -1 as the previous index starts a new trail, and the first mark takes slot 0.
		int a = s.AddSkidMark(Vector3.zero, up, 1, -1, 0);
		Assert.Equal(0, a);
		// Passing the returned index links the next mark to it.
		Assert.Equal(1, s.AddSkidMark(Vector3.forward, up, 1, a, 0));
		Assert.Equal(2, s.AddSkidMark(Vector3.right * 5, up, 1, -1, 0));
		Frames(1);
		Mesh mesh = s.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(6, mesh.triangles.Length); // one quad: the new trail joins nothing
		Assert.Equal(-0.2f, mesh.vertices[0].x, 3); // the first mark's edges from the second
		// Marks 3 to 2047 fill a ring of 2048 slots, so the next mark wraps to slot 0 and the one
		// after it to slot 1.
		for (int i = 3; i < 2048; i++) s.AddSkidMark(Vector3.zero, up, 1, -1, 0);
		Assert.Equal(0, s.AddSkidMark(Vector3.zero, up, 1, -1, 0));
		Assert.Equal(1, s.AddSkidMark(Vector3.zero, up, 1, 0, 0));
	}
}
