/*
 * Drives the menu scene and the campaign's game states through GUI clicks at fixed coordinates,
 * key presses and the host's per-frame draw log, then checks what is drawn and which state
 * follows. Small helpers turn a menu row or a pause-menu fraction into a click rectangle, and read
 * back labels, styled draws and the alpha of the black overlay. Fade records that alpha frame by
 * frame until a state ends, so the fade tests can check the thresholds at which states switch.
 * Timing checks count frames, with 3 s matching about 150 frames and 5 s matching 250.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using GS = GameController.GameState;

public class MenuAndGameFlowTests : GameTest {
	/// <summary>
	/// Menu buttons share x 358.4 and width 307.2, are 20 high and stack every 20 from y 30:
	/// Campaign 30, SingleMissions 50, BattleGenerator 70, Options 90, Quit 110.
	/// </summary>
	static Rect MenuButton(int y) { return new Rect(358.4f, y, 307.2f, 20); }
	/// <summary>
	/// Pause buttons are sized from the screen, and the y fraction picks one: 0.05 restarts, 0.125
	/// quits and 0.2 resumes, as the tests below click them.
	/// </summary>
	static Rect PauseButton(float y) { return new Rect(Screen.width * 0.05f, Screen.height * y, Screen.width * 0.2f, Screen.height * 0.075f); }
	static DrawCall Styled(string style) { return Host.Draws.FirstOrDefault(d => d.style == style); }
	/// <summary>
	/// Returns -1 when no black overlay was drawn that frame.
	/// </summary>
	static float Black() { DrawCall d = Drawn("black"); return d == null ? -1 : d.alpha; }
	static void Key(KeyCode k) { Input.PressKey(k); Frames(1); }
	static void At(float x, float y) { GUI.Click(x, y); Frames(1); }
	/// <summary>
	/// Generator lines take 60 px each from y 20, with the count at the line's top and the type 20
	/// below, so the second line gives 80 and 100; Start Battle sits 60 below the last line.
	/// </summary>
	static string Label(float y) { return Host.Draws.FirstOrDefault(d => d.kind == "Label" && d.rect.x == 20 && d.rect.y == y)?.content; }

	static void OpenGenerator() {
		Load(Scenes.Menu);
		Frames(1);
		// Clicks the third menu button, the battle generator.
		Click(MenuButton(70));
	}

	// Runs frames while the state holds, giving each frame's black alpha and the state after it.
	static (float a, GS s)[] Fade(GS during) {
		var seen = new List<(float, GS)>();
		// Capped at 1000 frames; the last entry is the first frame in the next state.
		while (GameController.state == during && seen.Count < 1000) { Frames(1); seen.Add((Black(), GameController.state)); }
		return seen.ToArray();
	}

	[Fact] public void J1_MainMenu_ButtonsOverBackground_CampaignLoads_QuitQuits_StartLogsFigure() {
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// Console output is captured only while loading and during the first frame, and is
		// restored in finally even if loading throws.
		try { Load(Scenes.Menu); Frames(1); } finally { Console.SetOut(old); }
		// Some printed line must parse, with invariant culture, as a number between 82 and 84.
		Assert.Contains(log.ToString().Split('\n'), l => float.TryParse(l.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) && v > 82 && v < 84);
		// The background is the first thing drawn, so it lies under the buttons.
		Assert.Equal("DrawTexture", Host.Draws[0].kind);
		Assert.Equal("mainMenuBackground", Host.Draws[0].content);
		string[] names = { "Campaign", "SingleMissions", "BattleGenerator", "Options", "Quit" };
		for (int i = 0; i < 5; i++) Assert.Equal(MenuButton(30 + 20 * i), Drawn(names[i]).rect);
		// Clicks Quit, the fifth button.
		Click(MenuButton(110));
		Assert.True(Host.QuitRequested);
		Load(Scenes.Menu);
		Frames(1);
		Click(MenuButton(30));
		Assert.Equal(Scenes.Campaign, Application.loadedLevelName);
		NoErrors();
	}

	[Fact] public void J2_BattleGenerator_LinesCountsTypes_StartBattleDropsPlayerAndSpawnsEnemies() {
		OpenGenerator();
		At(21, 21);                       // a second line
		for (int i = 0; i < 4; i++) At(261, 21);   // line 0: 5 -> 1 tank
		At(241, 101);                     // line 1: Eagle SAM
		for (int i = 0; i < 3; i++) At(261, 81);   // line 1: 5 -> 2
		Frames(1);
		Assert.Equal("1", Label(20));
		Assert.Equal("M1 AI", Label(40));
		Assert.Equal("2", Label(80));
		Assert.Equal("Eagle SAM", Label(100));
		GameObject plateau = GameObject.CreatePrimitive(PrimitiveType.Cube);   // its top between two 10 m descent steps
		plateau.layer = LayerController.structureLayer;
		plateau.transform.position = new Vector3(0, 11.5f, 0);
		plateau.transform.localScale = new Vector3(20, 1, 20);
		At(21, 181);                      // Start Battle at y 60 * 3
		GameObject player = Obj("Player M1(Clone)");
		// The player starts over 900 m up and drops onto the plateau.
		Assert.True(player.transform.position.y > 900);
		Frames(180);
		Assert.InRange(player.transform.position.y, 13, 14);   // resting on its tracks, on the plateau
		AIControllerBase[] ai = All<AIControllerBase>();
		Assert.Single(ai, a => a is AITankController);
		// One tank and two SAMs, three in all, each aimed at the player.
		Assert.Equal(2, ai.Count(a => a is AIEagleSAMController));
		Assert.Equal(3, ai.Length);
		Assert.All(ai, a => Assert.Same(player.transform, a.currentTarget));
		NoErrors();
	}

	[Fact] public void J3_StartFlow_SplashInfoScreenAnyKeyFadesIntoIntro() {
		Load(Scenes.Campaign);
		int splash = 0;   // frames that show it: 3 s
		// Runs at most 200 frames; the splash must be drawn on 145 to 155 of them, its 3 s at 50
		// frames a second.
		for (int i = 0; i < 200 && GameController.state != GS.InfoScreen; i++) { Frames(1); if (Drawn("splashScreen") != null) splash++; }
		Assert.InRange(splash, 145, 155);
		Assert.Equal(GS.InfoScreen, GameController.state);
		Assert.Equal(0, Time.timeScale);
		Assert.True(AudioListener.pause);
		int shown = 0;
		// Press-any-key blinks, shown on 10 to 40 of the 50 frames while the info screen stays.
		for (int i = 0; i < 50; i++) { Frames(1); Assert.NotNull(Drawn("infoScreen")); if (Drawn("pressAnyKey") != null) shown++; }
		Assert.InRange(shown, 10, 40);
		Key(KeyCode.Space);
		Assert.Equal(GS.FadeIntoIngameIntro, GameController.state);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		var fade = Fade(GS.FadeIntoIngameIntro);
		Assert.Equal(GS.IngameIntro, fade.Last().s);
		// The black alpha must fall, so the first entry is compared with the last frame still
		// fading, because the final entry is already in the intro.
		Assert.True(fade[0].a > fade[fade.Length - 2].a);
		NoErrors();
	}

	// An element reached (and waited on) gives way to the next; Space skips the one showing. (Space in
	// the first element also skips the rest: the next element's loop sees the same frame's key.)
	[Fact] public void J4_Intro_CameraTravelsElements_SpaceSkips_ThenControlAndInput() {
		Load(Scenes.Campaign);
		Until(GS.InfoScreen);
		Key(KeyCode.Space);
		Until(GS.IngameIntro);
		Frames(1);
		Transform cam = All<CameraController>()[0].transform;
		Vector3 last = cam.position;
		// Keeps the camera position from the frame before the first element's text changes, up to
		// frame 400.
		while (Intro() == "Your objective: the building ahead." && Time.frameCount < 400) { last = cam.position; Frames(1); }
		Assert.True(Vector3.Distance(new Vector3(0, 30, -40), last) < 0.01f);
		Assert.Equal("Your tank is ready.", Intro());
		Frames(20);
		// The camera controller stays off through the intro.
		Assert.False(All<CameraController>()[0].enabled);
		Key(KeyCode.Space);
		Assert.Equal(GS.InGame, GameController.state);
		Assert.True(All<CameraController>()[0].enabled);
		InputController input = Get<InputController>("Player M1");
		// Input stays off for 45 frames and is on 10 frames later, about a second after play
		// starts.
		Frames(45);
		Assert.False(input.enabled);
		Frames(10);
		Assert.True(input.enabled);
		NoErrors();
	}
	/// <summary>
	/// The intro text is the first TextField drawn, or null when none is.
	/// </summary>
	static string Intro() { return Host.Draws.FirstOrDefault(d => d.kind == "TextField")?.content; }

	[Fact] public void J5_PauseMenu_SliderResumeQuitRestart_SensitivityKept() {
		StartCampaign();
		Key(KeyCode.Escape);
		Assert.Equal(GS.FadeOutToMenu, GameController.state);
		Until(GS.Menu);
		Frames(1);
		Assert.NotNull(Drawn("infoScreen"));
		Assert.NotNull(Styled("RestartButton"));
		Assert.NotNull(Styled("QuitButton"));
		Assert.Equal(PauseButton(0.2f), Styled("ResumeButton").rect);
		Click(PauseButton(0.2f));
		Assert.Equal(GS.FadeIntoGame, GameController.state);
		Until(GS.InGame);
		Key(KeyCode.Escape);
		Until(GS.Menu);
		Frames(1);
		At(102.4f, 10);                   // the slider's middle: 0.2 + 1.8 / 2
		Assert.Equal(1.1f, InputController.sensitivity, 3);
		// The slider's left end gives the minimum, 0.2.
		At(0, 10);
		Assert.Equal(0.2f, InputController.sensitivity, 3);
		At(102.4f, 10);
		Click(PauseButton(0.125f));
		Assert.True(Host.QuitRequested);
		// The controller's object is kept so the test can check that Restart destroys it.
		GameObject gc = GameController.gc.gameObject;
		InputController.sensitivity = 1;  // as a new run starts
		Click(PauseButton(0.05f));
		Assert.False(gc);
		Until(GS.InfoScreen);
		// The slider's 1.1 survives the restart and overrides the 1 set just before it.
		Assert.Equal(1.1f, InputController.sensitivity, 3);
		NoErrors();
	}

	// A TOW missile from the front destroys the player's tank.
	static void KillPlayer(TankController tc) {
		Transform t = tc.transform;
		GameObject tow = Get<TOWBunkerAI>("TOW Bunker").bullet;
		// The missile is placed 30 m ahead and 0.5 m up, facing back at the tank, with up to 50
		// frames for the kill.
		UnityEngine.Object.Instantiate(tow, t.position + t.forward * 30 + Vector3.up * 0.5f, Quaternion.LookRotation(-t.forward));
		for (int i = 0; i < 50 && !tc.destroyed; i++) Frames(1);
		Assert.True(tc.destroyed);
	}

	[Fact] public void J6_Death_DeathScreenFadesIn_ThenMenuWithoutResume() {
		KillPlayer(StartCampaign());
		Frames(1);
		Assert.Equal(GS.FadeOutToMenu, GameController.state);
		Frames(250);                      // 5 s of the 15 s death fade-out
		Assert.Equal(GS.FadeOutToMenu, GameController.state);
		Assert.Equal("DeathLabel", Drawn("deathScreen").style);
		// After 5 of the 15 s a steady fade gives about 0.33, hence the range from 0.3 to 0.37.
		Assert.InRange(Black(), 0.3f, 0.37f);
		Until(GS.Menu);
		Frames(1);
		Assert.NotNull(Styled("RestartButton"));
		Assert.Null(Styled("ResumeButton"));
		// After death, Escape in the menu does not resume.
		Key(KeyCode.Escape);
		Assert.Equal(GS.Menu, GameController.state);
		NoErrors();
	}

	[Fact] public void J7_Bonus_TexturePulsesForAboutTwoSeconds() {
		StartCampaign();
		GameController.AddBonus();
		var widths = new List<float>();
		// Records the bonus texture's width on each frame it is drawn.
		for (int i = 0; i < 120; i++) { Frames(1); DrawCall d = Drawn("tex"); if (d != null) widths.Add(d.rect.width); }
		// 95 to 105 frames is about 2 s, and the widths pulse between about 460 and 540.
		Assert.InRange(widths.Count, 95, 105);
		Assert.Null(Drawn("tex"));
		Assert.InRange(widths.Min(), 450, 470);
		Assert.InRange(widths.Max(), 530, 550);
		NoErrors();
	}

	// Fade-out runs on real time with the game going, and stops time when black passes 0.9; Escape
	// in the menu (alive) fades back in, which ends the frame black falls under 0.1.
	[Fact] public void GameController_FadesEndAtThresholds_EscapeResumesWhenAlive() {
		StartCampaign();
		Key(KeyCode.Escape);
		float t0 = Time.time;
		var o = Fade(GS.FadeOutToMenu);
		Assert.Equal(GS.Menu, o.Last().s);
		Assert.True(o.Last().a > 0.9f);
		Assert.All(o.Take(o.Length - 1), f => Assert.InRange(f.a, 0, 0.9f));
		// The fade-out must take 0.4 to 0.5 s of game time.
		Assert.InRange(Time.time - t0, 0.4f, 0.5f);
		float t1 = Time.time;
		Frames(5);
		// In the menu, time stands still.
		Assert.Equal(t1, Time.time);
		Assert.True(AudioListener.pause);
		Key(KeyCode.Escape);
		Assert.Equal(GS.FadeIntoGame, GameController.state);
		Assert.Equal(1, Time.timeScale);
		Assert.False(AudioListener.pause);
		var i = Fade(GS.FadeIntoGame);
		Assert.Equal(GS.InGame, i.Last().s);
		Assert.True(i.Last().a < 0.1f);
		// Every frame before the last keeps alpha at 0.1 or more.
		Assert.All(i.Take(i.Length - 1), f => Assert.InRange(f.a, 0.1f, 1));
		NoErrors();
	}

	// A line's type stays within the enemy list; − with no lines left does nothing.
	[Fact] public void MainMenu_EncounterTypeBounds_RemoveOnNoLines() {
		OpenGenerator();
		// Clicking 261 on the type row steps back and stays at M1 AI; four steps forward with 241
		// end at Eagle Truck.
		At(261, 41);
		Frames(1);
		Assert.Equal("M1 AI", Label(40));
		for (int i = 0; i < 4; i++) At(241, 41);
		Frames(1);
		Assert.Equal("Eagle Truck", Label(40));
		// Removes the only line, then presses again with none left: nothing changes, and Start
		// Battle sits at y 60.
		At(41, 21);
		At(41, 21);
		Assert.Null(Label(20));
		Assert.Equal(60, Drawn("Start Battle").rect.y);
		// A new line starts with count 5 and type M1 AI.
		At(21, 21);
		Frames(1);
		Assert.Equal("5", Label(20));
		Assert.Equal("M1 AI", Label(40));
		NoErrors();
	}
}
