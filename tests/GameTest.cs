// Shared steps for the tests: the host's scenes, frames through the engine stand-in's loop, input
// as the host gives it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest {
	protected GameTest() {
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "standin-tests", "PlayerPrefs.txt");
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
		Scenes.Register();
		Host.Reset();
		GameController.state = GameController.GameState.SplashScreen;
		InputController.sensitivity = 1;
	}

	protected static void Load(string scene) { Host.LoadLevel(scene); }
	protected static void Frames(int n) { for (int i = 0; i < n; i++) Host.Frame(); }
	protected static GameObject Obj(string path) { return Program.Find(path); }
	protected static T Get<T>(string path) where T : Component { return (T)Obj(path).GetComponent(typeof(T)); }
	protected static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	protected static void Press(string button) { Input.PressButton(button); Host.Frame(); }
	protected static void Click(Rect r) { GUI.Click(r.x + 1, r.y + 1); Host.Frame(); }
	protected static DrawCall Drawn(string content) { return Host.Draws.FirstOrDefault(d => d.content == content); }
	protected static void NoErrors() { Assert.Empty(Host.Errors); }

	// The campaign from its start to play: splash, info screen, any key, each intro element skipped
	// with Space, and the player's input on a second later.
	protected static TankController StartCampaign() {
		Load(Scenes.Campaign);
		Until(GameController.GameState.InfoScreen);
		Input.PressKey(KeyCode.Space);
		Until(GameController.GameState.IngameIntro);
		Frames(1);
		Input.PressKey(KeyCode.Space);
		Until(GameController.GameState.InGame);
		Frames(55);
		return Get<TankController>("Player M1");
	}
	protected static void Until(GameController.GameState state) {
		for (int i = 0; i < 1000 && GameController.state != state; i++) Host.Frame();
		Assert.Equal(state, GameController.state);
	}
}
