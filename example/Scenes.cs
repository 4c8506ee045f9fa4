// The game's two scenes, laid out from the project's classes as the editor's scenes would hold them:
// "Menu" (index 0) and the campaign level "Scene01 Graphics TK" (index 1). Public, so tests build
// the same scenes.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes {
	public const string Menu = "Menu", Campaign = "Scene01 Graphics TK";

	public static void Register() {
		Host.Scenes.Clear();
		Host.Scenes.Add(new KeyValuePair<string, System.Action>(Menu, BuildMenu));
		Host.Scenes.Add(new KeyValuePair<string, System.Action>(Campaign, BuildCampaign));
	}

	static GUISkin Skin(params string[] styles) {
		GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.name = "Skin";
		skin.customStyles = System.Array.ConvertAll(styles, s => new GUIStyle { name = s });
		return skin;
	}

	// Flat ground at height 0, the surface the wheels spray and mark.
	static GameObject Ground() {
		GameObject g = new GameObject("Terrain", typeof(Terrain), typeof(TerrainCollider));
		g.layer = LayerController.terrainLayer;
		g.tag = "Earth";
		return g;
	}

	static void Skidmarks() {
		GameObject g = new GameObject("Skidmarks", typeof(MeshFilter), typeof(MeshRenderer));
		g.renderer.sharedMaterial = Art.Material("skidmarks");
		Art.Add<Skidmarks>(g);
	}

	// Menu: a camera over the ground and the main menu with the battle generator's prefabs.
	public static void BuildMenu() {
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 10, -20);
		Ground();
		Skidmarks();
		MainMenu menu = Art.Add<MainMenu>(new GameObject("MainMenu"));
		menu.skin = Skin();
		menu.mainMenuBackground = Art.Texture("mainMenuBackground");
		menu.playerTank = Art.Prefab(TankBuilder.Build("Player M1", true));
		menu.enemyVehicles = new[] {
			Art.Prefab(TankBuilder.Build("M1 AI", false)),
			Art.Prefab(WorldBuilder.Eagle("SAM")),
			Art.Prefab(WorldBuilder.Eagle("TOW")),
			Art.Prefab(WorldBuilder.Eagle("Truck")),
		};
	}

	static GameObject Place(GameObject g, Vector3 position) {
		g.transform.position = position;
		return g;
	}

	// The campaign level: the player at the origin facing +z; a building's wall about 60 m ahead; the
	// MG nest just beyond its 125 m; enemies out of sight and out of range.
	public static void BuildCampaign() {
		Ground();
		Skidmarks();
		// The TOW bunker aims at the first vehicle of the scene, this SAM, out of its missile's reach.
		Place(WorldBuilder.Eagle("SAM"), new Vector3(1700, 1, 0));
		Place(WorldBuilder.Eagle("TOW"), new Vector3(-1700, 1, 0));
		// The truck drives a short route straight ahead (the stand-in turns no body by its wheels), then idles.
		GameObject truck = Place(WorldBuilder.Eagle("Truck"), new Vector3(0, 1, -1700));
		((AIControllerBase)truck.GetComponent(typeof(AIControllerBase))).waypointInformation = WorldBuilder.Route(
			new[] { new Vector3(0, 0, -1660), new Vector3(0, 0, -1620) },
			new[] { EditorWaypoint.WaypointType.Move, EditorWaypoint.WaypointType.Move },
			new[] { 0f, 0f });

		GameObject player = Place(TankBuilder.Build("Player M1", true), new Vector3(0, 1.5f, 0));
		((InputController)player.GetComponent(typeof(InputController))).enabled = false;

		GameObject enemy = Place(TankBuilder.Build("Enemy M1", false), new Vector3(0, 1.5f, 1700));
		enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
		AITankController ai = (AITankController)enemy.GetComponent(typeof(AITankController));
		ai.waypointInformation = WorldBuilder.Route(
			new[] { new Vector3(0, 0, 1650), new Vector3(-50, 0, 1600), new Vector3(-100, 0, 1650) },
			new[] { EditorWaypoint.WaypointType.Move, EditorWaypoint.WaypointType.Wait, EditorWaypoint.WaypointType.Guard },
			new[] { 0f, 4f, 4f });
		GameObject follower = Place(TankBuilder.Build("Enemy M1 Follower", false), new Vector3(0, 1.5f, 1715));
		follower.transform.rotation = Quaternion.Euler(0, 180, 0);
		AITankController f = (AITankController)follower.GetComponent(typeof(AITankController));
		f.lead = enemy.transform;
		f.formationPosition = 1;

		WorldBuilder.Building(new Vector3(0, 0, 65));
		// A pond's surface and a concrete block either side of the way to the building, in the gun's reach.
		Art.Cube("Water", null, new Vector3(25, 0.05f, 25), new Vector3(16, 0.1f, 16), true).layer = LayerController.waterLayer;
		Art.Cube("Concrete Block", null, new Vector3(-25, 1.5f, 25), new Vector3(3, 3, 3), true).layer = LayerController.structureLayer;
		WorldBuilder.MGNest(new Vector3(-40, 1, 125));
		WorldBuilder.TOWBunker(new Vector3(-800, 1, -200));
		WorldBuilder.Artillery(new Vector3(-1000, 50, 1000), Place(new GameObject("Artillery Target"), new Vector3(-1000, 0, 1200)).transform);
		WorldBuilder.SpawnTester(new Vector3(1000, 50, -1000), Place(new GameObject("Barrage Target"), new Vector3(1000, 0, -1200)).transform);
		GameObject hidden = new GameObject("Reinforcements");
		hidden.transform.position = new Vector3(30, 0, 40);
		Art.Cube("Supply Crate", hidden.transform, new Vector3(0, 0.5f, 0), Vector3.one, true);
		Art.Cube("Supply Crate 2", hidden.transform, new Vector3(2, 0.5f, 0), Vector3.one, true);
		WorldBuilder.SpawnTrigger(new Vector3(0, 0, 20), new[] { hidden });
		WorldBuilder.Flyby(new Vector3(0, 200, 1000));
		WorldBuilder.Waypoint(new Vector3(10, 50, 10));

		GameController gc = Art.Add<GameController>(new GameObject("GameController"));
		gc.mySkin = Skin("DeathLabel", "RestartButton", "QuitButton", "ResumeButton");
		gc.watermark = Art.Texture("watermark");
		gc.splashScreen = Art.Texture("splashScreen");
		gc.infoScreen = Art.Texture("infoScreen");
		gc.black = Art.Texture("black", Color.black);
		gc.pressAnyKey = Art.Texture("pressAnyKey");
		gc.deathScreen = Art.Texture("deathScreen");
		gc.mouseCursor = Art.Texture("mouseCursor");
		gc.tex = Art.Texture("tex");
		gc.cutScene = new[] {
			new CutsceneElement { targetPosition = new Vector3(0, 30, -40), lookAtTarget = true, lookAtTargetPosition = new Vector3(0, 3, 60), moveSpeed = 0.5f, rotationSpeed = 0.5f, description = "Your objective: the building ahead." },
			new CutsceneElement { targetPosition = new Vector3(8, 5, -12), targetRotation = Quaternion.Euler(10, -30, 0), moveSpeed = 0.5f, rotationSpeed = 0.5f, description = "Your tank is ready." },
		};
	}
}
