// The player's tank in the campaign: driving, views, aim, main gun, ranging, machine guns, HUD, and
// the rules they rest on. The player stands at the origin, the building's front wall ~60 m ahead;
// the MG nest opens fire once the tank is 6.6 m forward, so the tests stay behind that.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTankTests : GameTest {
	static Camera Cam { get { return Camera.main; } }
	// The barrel's elevation helper (CannonDummy), its pitch in degrees, up negative.
	static float BarrelPitch(TankController tc) { return Mathf.DeltaAngle(0, tc.mainGunBarrel.parent.localEulerAngles.x); }
	static float Yaw(Transform t) { return Mathf.DeltaAngle(0, t.eulerAngles.y); }
	static GameObject[] Roots(string name) { return Host.RootObjects().Where(g => g.name == name + "(Clone)").ToArray(); }
	static void Axis(string axis, float v, int frames) { Input.SetAxis(axis, v); Frames(frames); Input.SetAxis(axis, 0); }
	static TankController Gunner() { TankController tc = StartCampaign(); Press("gunCamView"); return tc; }
	static float Range(TankController tc) { Press("FindTargetRange"); Frames(10); return tc.currentTargetRange; }

	[Fact] public void J8_Drive_ThrottleOnGroundTurnsTracksSprayMarksExhaust() {
		TankController tc = StartCampaign();
		Transform t = tc.transform;
		Rigidbody rb = tc.rigidbody;
		Material track = Obj("Player M1/Track_Left/Bones/Belt").renderer.material;
		ParticleEmitter exhaust = Obj("Player M1/Exhaust").particleEmitter;
		AudioSource engine = Obj("Player M1/Sounds/Engine").audio;
		Mesh marks = Get<MeshFilter>("Skidmarks").mesh;
		// Lifted clear of the ground, the throttle gives no push.
		t.position = new Vector3(0, 4, 0);
		Input.SetAxis("Vertical", 1);
		Frames(15);
		Assert.InRange(t.position.z, -0.01f, 0.01f);
		Input.SetAxis("Vertical", 0);
		Frames(40);
		float offset = track.mainTextureOffset.y, pitch = engine.pitch;
		int vertices = marks.vertices.Length, dirt = tc.dirtSpray.particleEmitter.particleCount;
		// On its wheels it drives forward.
		Input.SetAxis("Vertical", 1);
		Frames(40);
		Input.SetAxis("Vertical", 0);
		Assert.True(t.position.z > 3, "z " + t.position.z);
		Assert.True(tc.wheelsOnGround > 0);
		Assert.NotEqual(offset, track.mainTextureOffset.y);
		Assert.True(marks.vertices.Length > vertices);
		Assert.True(tc.dirtSpray.particleEmitter.particleCount > dirt);
		Assert.True(engine.pitch > pitch + 0.1f, "pitch " + engine.pitch);
		Assert.Equal(55 + engine.pitch * 20, exhaust.maxEmission, 3);
		Assert.Equal(rb.velocity.z * 0.75f, exhaust.worldVelocity.z, 2);
		// Horizontal turns the hull at 40°/s; no sideways slip is left.
		Input.SetAxis("Horizontal", 1);
		Frames(25);
		Input.SetAxis("Horizontal", 0);
		Assert.InRange(Yaw(t), 19, 21);
		Assert.InRange(t.InverseTransformDirection(rb.velocity).x, -0.05f, 0.05f);
		Assert.True(t.position.z < 6.6f);
		// With its tracks hit it no longer turns.
		tc.TracksHit();
		Input.SetAxis("Horizontal", 1);
		Frames(25);
		Assert.InRange(Yaw(t), 19, 21);
		NoErrors();
	}

	[Fact] public void J9_Views_SetCameraHelperClipFovBeltsSound_ZoomAndBulletCamera() {
		TankController tc = StartCampaign();
		Transform cam = Cam.transform;
		Renderer belt = Obj("Player M1/Track_Left/Bones/Belt").renderer;
		AudioSource engine = Obj("Player M1/Sounds/Engine").audio;
		Press("gunCamView");
		Assert.Equal(TankController.ActivePosition.Gunner, tc.activePosition);
		Assert.Equal("GunCam helper", cam.parent.name);
		Assert.Equal(0.25f, Cam.nearClipPlane);
		Assert.Equal(25, Cam.fieldOfView);
		Assert.False(belt.enabled);
		Assert.Equal("engineInsideLoopSound", engine.clip.name);
		Axis("GunCamZoom", 0.5f, 1);
		Assert.Equal(15, Cam.fieldOfView, 3);
		Axis("GunCamZoom", 1, 3);
		Assert.Equal(5, Cam.fieldOfView);
		Axis("GunCamZoom", -5, 1);
		Assert.Equal(25, Cam.fieldOfView);
		Press("commanderView");
		Assert.Equal(TankController.ActivePosition.Commander, tc.activePosition);
		Assert.Null(cam.parent);
		Assert.Equal(0.1f, Cam.nearClipPlane);
		Assert.False(belt.enabled);
		Assert.Equal("engineLoopSound", engine.clip.name);
		// It rides the helper while the tank drives.
		Transform helper = Obj("Player M1/CannonHouse/Commander helper").transform;
		Assert.True(Vector3.Distance(helper.position, cam.position) < 0.01f);
		Axis("Vertical", 1, 30);
		Assert.True(helper.position.z > 0.5f && Vector3.Distance(helper.position, cam.position) < 0.01f);
		Axis("GunCamZoom", 0.5f, 1);
		Assert.Equal(15, Cam.fieldOfView, 3);
		Press("commanderFiftyCal");
		Assert.Equal(TankController.ActivePosition.CommanderFiftyCal, tc.activePosition);
		Assert.Equal("FiftyCal helper", cam.parent.name);
		Assert.Equal(80, Cam.fieldOfView);
		Press("thirdPersonView");
		Assert.Equal(TankController.ActivePosition.ThirdPerson, tc.activePosition);
		Assert.Equal("ThirdPerson helper", cam.parent.name);
		Assert.Equal(0.1f, Cam.nearClipPlane);
		Assert.Equal(25, Cam.fieldOfView);
		Assert.True(belt.enabled);
		// Bullet camera: the camera rides the shell until it is gone, then returns to the view.
		Input.HoldButton("ToggleBulletCamera", true);
		Press("Shoot");
		Input.HoldButton("ToggleBulletCamera", false);
		Transform shell = Roots("APFSDS")[0].transform;
		int n = 0;
		for (; shell && n < 600; n++) {
			Assert.True(Vector3.Distance(shell.position, cam.position) < 0.01f);
			Frames(1);
		}
		Frames(1);
		Assert.True(n > 2 && !shell, "frames " + n);
		Assert.Equal("ThirdPerson helper", cam.parent.name);
		Assert.Equal(15, cam.localPosition.magnitude, 2);
		NoErrors();
	}

	[Fact] public void J10_Aim_SightFreeOrAssisted_TurretTraverseLimited_LeadAndDrop() {
		TankController tc = StartCampaign();
		Transform turret = tc.turret, sight = tc.mainGunSightHelper;
		float start = Yaw(turret);
		// Third person: the sight swings at 72°/s, the turret follows at 36°/s at most.
		Axis("Mouse X", 100, 25);
		Assert.InRange(Yaw(sight), 35, 37);
		Assert.InRange(Yaw(turret) - start, 17, 18.01f);
		Frames(40);
		Assert.InRange(Yaw(turret) - Yaw(sight), 0, 1);
		// Gunner, free sight: the mouse turns the sight itself.
		Press("gunCamView");
		float yaw = Yaw(sight);
		Axis("Mouse X", 5, 10);
		Assert.InRange(Yaw(sight) - yaw, 3, 3.3f);
		Assert.Equal(0, tc.gunSightX);
		// Target assist: the mouse sets a turning rate that keeps the sight moving, the turret
		// leads it for the range; ResetTurretRotation stops it.
		Press("ToggleTargetAssist");
		Assert.True(tc.targetAssistEnabled);
		tc.currentTargetRange = 3000;
		Axis("Mouse X", 5, 10);
		Assert.InRange(tc.gunSightX, 3, 3.3f);
		yaw = Yaw(sight);
		Frames(50);
		Assert.InRange(Yaw(sight) - yaw, 3, 3.3f);
		Assert.InRange(Yaw(turret) - Yaw(sight), 5.5f, 7);
		Input.HoldButton("ResetTurretRotation", true);
		Frames(1);
		Input.HoldButton("ResetTurretRotation", false);
		Assert.Equal(0, tc.gunSightX);
		yaw = Yaw(sight);
		Frames(10);
		Assert.Equal(yaw, Yaw(sight), 3);
		// Drop: the barrel rises above the sight line more for a longer range.
		float gap = tc.gunSightRotationX - BarrelPitch(tc);
		tc.currentTargetRange = 1000;
		Frames(1);
		Assert.InRange(gap - (tc.gunSightRotationX - BarrelPitch(tc)), 0.15f, 0.3f);
		NoErrors();
	}

	[Fact] public void J11_MainGun_ShootFiresRoundWithEffectsRecoil_ChangeAmmoSelectsNext() {
		TankController tc = StartCampaign();
		Press("Shoot");
		Assert.Equal(39, tc.MainGunRounds[0].count);
		GameObject[] shells = Roots("APFSDS");
		Assert.Single(shells);
		Assert.Same(tc, ((Projectile)shells[0].GetComponent(typeof(Projectile))).firedBy);
		Assert.True(tc.mainGunBarrelTip.Find("MainGunShot").audio.isPlaying);
		Transform tip = tc.mainGunBarrelTip;
		Assert.True(tip.Find("MainGunFireFlash(Clone)").light.enabled);
		Assert.True(tip.Find("MainGunFireInitialSmoke(Clone)").particleEmitter.particleCount > 0);
		Assert.True(((MotionBlur)Cam.GetComponent(typeof(MotionBlur))).blurAmount > 3.5f);
		Frames(1);
		Assert.True(tc.rigidbody.velocity.z < -0.5f, "recoil " + tc.rigidbody.velocity);
		Assert.Equal(1555, shells[0].rigidbody.velocity.z, 0);
		Press("ChangeMainGunAmmo");
		Assert.Equal("HEAT", tc.GetProjectileName());
		Assert.Equal(1400, tc.currentMuzzleVelocity);
		Assert.Equal(Time.time, tc.reloatimer);
		NoErrors();
	}

	[Fact] public void J12_LaserRange_FindTargetRangeSetsWallDistance() {
		TankController tc = Gunner();
		Assert.Equal(100, tc.currentTargetRange);
		// The sight sits 1.9 m ahead; the wall's face is at z 60.01.
		Assert.Equal(58.11f, Range(tc), 1);
		NoErrors();
	}

	[Fact] public void J13_MachineGuns_CoaxialEvery009s_FiftyCalInItsViewEvery02s() {
		TankController tc = StartCampaign();
		AudioSource coaxSound = tc.turret.Find("Cannon/CannonDummy/TurretCoeaxial/Coeaxial_Dummy").audio;
		HashSet<GameObject> seen = new HashSet<GameObject>();
		HashSet<Quaternion> directions = new HashSet<Quaternion>();
		Input.HoldButton("mg", true);
		for (int i = 0; i < 50; i++) {
			Frames(1);
			foreach (GameObject g in Roots("Coaxial 7.62"))
				if (seen.Add(g)) directions.Add(g.transform.rotation);
		}
		Assert.True(coaxSound.isPlaying);
		Input.HoldButton("mg", false);
		Frames(15);
		Assert.False(coaxSound.isPlaying);
		Assert.InRange(seen.Count, 10, 11);
		Assert.True(directions.Count > 5);
		// .50 cal: fires only in its view, turned by the mouse within its elevation limits.
		Input.HoldButton("commanderFiftyCalShoot", true);
		Frames(10);
		Assert.Empty(Roots("M2 .50"));
		Press("commanderFiftyCal");
		Transform m2 = tc.turret.Find("M2_Dummy"), body = m2.Find("M2 new");
		Input.SetAxis("Mouse X", 10);
		Input.SetAxis("Mouse Y", 10);
		seen.Clear();
		for (int i = 0; i < 50; i++) {
			Frames(1);
			seen.UnionWith(Roots("M2 .50"));
		}
		Input.HoldButton("commanderFiftyCalShoot", false);
		Assert.InRange(seen.Count, 5, 6);
		Assert.True(Roots("FiftyCalCasings").Length >= 5);
		Assert.True(body.Find("M2 Barerel Tip").audio.isPlaying);
		Assert.NotEqual(Vector3.zero, Cam.transform.localPosition);
		Assert.InRange(m2.localEulerAngles.y, 35 + 50 * 0.02f * 150 - 1, 35 + 50 * 0.02f * 150 + 1);
		Assert.Equal(12, Mathf.DeltaAngle(0, body.localEulerAngles.x), 2);
		Input.SetAxis("Mouse X", 0);
		Axis("Mouse Y", -10, 100);
		Assert.Equal(-25, Mathf.DeltaAngle(0, body.localEulerAngles.x), 2);
		NoErrors();
	}

	[Fact] public void J14_HUD_GunnerSightAndCommanderBinoculars() {
		TankController tc = Gunner();
		foreach (string t in new[] { "SightFrame", "arrowDown", "APFSDS", " 40", "100" }) Assert.NotNull(Drawn(t));
		Assert.Equal(2, Host.Draws.Count(d => d.content == "black"));
		Assert.NotNull(Host.Draws.FirstOrDefault(d => d.kind == "Graphics.DrawTexture" && d.content.StartsWith("turretAnglesTexture")));
		Assert.Equal(0, Drawn("Reloading").alpha);
		Assert.Null(Drawn("rangingActive"));
		Press("FindTargetRange");
		Assert.NotNull(Drawn("rangingActive"));
		Frames(10);
		Assert.NotEqual(100, tc.currentTargetRange);
		Assert.NotNull(Drawn("" + tc.currentTargetRange));
		Press("Shoot");
		Assert.Equal(1, Drawn("Reloading").alpha, 2);
		Assert.NotNull(Drawn(" 39"));
		Frames(200);
		Assert.Equal(0.5f, Drawn("Reloading").alpha, 2);
		// Target assist: arrows show the sight's turning rate.
		Press("ToggleTargetAssist");
		Axis("Mouse X", 5, 10);
		Axis("Mouse Y", 5, 10);
		Assert.NotNull(Drawn("arrowRight"));
		Assert.Null(Drawn("arrowLeft"));
		Assert.NotNull(Drawn("arrowDown"));
		Assert.Null(Drawn("arrowUp"));
		Assert.Null(Drawn("Unable to aquire target - Angle Limits hit"));
		// Commander: the binoculars only when zoomed.
		Press("commanderView");
		Assert.Null(Drawn("SightFrame"));
		Assert.Null(Drawn("binoculars"));
		Axis("GunCamZoom", 0.5f, 1);
		Assert.NotNull(Drawn("binoculars"));
		Assert.Equal(2, Host.Draws.Count(d => d.content == "black"));
		NoErrors();
	}

	[Fact] public void MainGun_Reload_FirstShotAtOnceThenEvery8s_NoShotWithoutRounds() {
		TankController tc = StartCampaign();
		Press("Shoot");
		Assert.Equal(39, tc.MainGunRounds[0].count);
		float shot = tc.reloatimer;
		Input.HoldButton("Shoot", true);
		while (Time.time < shot + 7.9f) Frames(1);
		Assert.Equal(39, tc.MainGunRounds[0].count);
		Frames(10);
		Assert.Equal(38, tc.MainGunRounds[0].count);
		Assert.InRange(tc.reloatimer - shot, 8, 8.03f);
		Input.HoldButton("Shoot", false);
		Frames(1);
		tc.MainGunRounds[0].count = 0;
		tc.reloatimer = -10;
		int shells = Roots("APFSDS").Length;
		Press("Shoot");
		Assert.Equal(0, tc.MainGunRounds[0].count);
		Assert.Equal(-10, tc.reloatimer);
		Assert.Equal(shells, Roots("APFSDS").Length);
		NoErrors();
	}

	[Fact] public void MainGun_AmmoCycle_WrapsToFirstRound_RestartsReload() {
		TankController tc = StartCampaign();
		Press("ChangeMainGunAmmo");
		Press("Shoot");
		Assert.Equal(15, tc.MainGunRounds[1].count);
		Press("ChangeMainGunAmmo");
		Assert.Equal(0, tc.selectedProjectileIndex);
		Assert.Equal("APFSDS", tc.GetProjectileName());
		Assert.Equal(1555, tc.currentMuzzleVelocity);
		float changed = tc.reloatimer;
		Input.HoldButton("Shoot", true);
		while (Time.time < changed + 8.1f) Frames(1);
		Input.HoldButton("Shoot", false);
		Assert.Equal(39, tc.MainGunRounds[0].count);
		Assert.Equal(15, tc.MainGunRounds[1].count);
		NoErrors();
	}

	[Fact] public void Barrel_ElevationLimits_UpDownAndOverTheRear_GunLimited() {
		TankController tc = Gunner();
		Assert.False(tc.GunLimited());
		Axis("Mouse Y", -10, 40);
		Assert.Equal(-20, BarrelPitch(tc), 2);
		Assert.True(tc.GunLimited());
		Axis("Mouse Y", 10, 80);
		Assert.Equal(10, BarrelPitch(tc), 2);
		Assert.True(tc.GunLimited());
		// Over the rear deck the barrel may not dip below level.
		Press("thirdPersonView");
		Axis("Mouse X", 100, 125);
		Frames(130);
		Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(0, tc.turret.localEulerAngles.y)), 170, 180);
		Press("gunCamView");
		Axis("Mouse Y", 10, 80);
		Assert.Equal(0, BarrelPitch(tc), 2);
		NoErrors();
	}

	[Fact] public void Ranging_NearestSolidHit_AtLeast20m() {
		TankController tc = Gunner();
		// With the fragment in the sight gone, the front wall no longer stops the laser: the back
		// wall (face at z 69.51) does.
		Object.DestroyImmediate(Obj("Building/Wall0/Fragment21"));
		Assert.Equal(67.61f, Range(tc), 1);
		// The sight 20° down meets the ground about 8.5 m ahead: the range stays 20.
		Axis("Mouse Y", 10, 80);
		Assert.Equal(20, Range(tc));
		NoErrors();
	}
}
