/*
 * Drives the level's screen flow as a state machine held in the static state field. Start finds
 * the player's tank and the camera, pauses audio, freezes time and only then enables the
 * component. OnGUI then sends each pass to the handler for the current state, and the handlers
 * move the state on by timer or input. Update switches between play and the menu on Escape or when
 * the tank is destroyed. Fades measure Time.realtimeSinceStartup against a stored start time, so
 * they still run while timeScale is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
	
	/// <summary>
	/// The OnGUI handlers step through these states in turn; Update only moves from InGame or Menu
	/// into the two fade states.
	/// </summary>
	public enum GameState {
		SplashScreen,
		InfoScreen,
		FadeIntoIngameIntro,
		IngameIntro,
		FadeIntoGame,
		InGame,
		FadeOutToMenu,
		Menu
	}

	public GUISkin mySkin;
	
	/// <summary>
	/// Set in Start; AddBonus goes through it, so it must not be called before Start has run.
	/// </summary>
	public static GameController gc;
	
	// Textures
	public Texture2D watermark;
	public Texture2D splashScreen;
	public Texture2D infoScreen;
	public Texture2D black;
	public Texture2D pressAnyKey;
	public Texture2D deathScreen;
	public Texture2D mouseCursor;
	
	// Controllers
	private TankController playerTC;
	private CameraController cameraController;
	
	// Cutscene
	public CutsceneElement[] cutScene;
	/// <summary>
	/// Real time rather than scaled time, because timeScale is 0 while the splash is shown.
	/// </summary>
	private float levelLoadedAtRealTime;
	
	// Info Screen
	private float xPos;
	private float yPos;
	private float splashWaitTimer = 3;
	
	// Ingame Intro
	private bool introRunning = false;
	private CutsceneElement currCSE = null;
	
	private float fadeInTimer;
	public float fadeInLengthInSeconds = 0.5f;
	/// <summary>
	/// Seconds between the end of a fade or intro and the Invoke that enables the player's
	/// InputController.
	/// </summary>
	private float inputActivationDelay = 1f;
	
	private GUIStyle introStyle = new GUIStyle();
	
	// Ingame
	class Bonus {
		public float position = 0;
	}
	public Texture2D tex;
	/// <summary>
	/// Queue of Bonus objects; only the first is drawn, so several bonuses play one after another.
	/// </summary>
	private ArrayList rewards = new ArrayList();
	
	// Fade to menu
	private float fadeOutTimer;
	public float fadeOutLengthInSeconds = 0.5f;
	/// <summary>
	/// Used as the fade-out length once the tank is destroyed, so the death screen fades in slowly.
	/// </summary>
	public float deathFadeouttime = 15;
	
	// Public
	public static GameState state;

	void OnApplicationQuit() {
		// safe sensitivity in playerprefs
		PlayerPrefs.SetFloat("Sensitivity", InputController.sensitivity);
	}


	/// <summary>
	/// Runs as a coroutine with the component disabled, so OnGUI and Update do nothing until the
	/// player's tank has been found.
	/// </summary>
	IEnumerator Start () {
		enabled = false;
		
		InputController.sensitivity = PlayerPrefs.GetFloat("Sensitivity", 1);
		
		gc = this;
		
		// Polls once per frame until an object tagged Player exists and has a TankController.
		while (!playerTC) {
			if (GameObject.FindWithTag("Player")) {
				playerTC = GameObject.FindWithTag("Player").GetComponent(typeof(TankController)) as TankController;
			}
			yield return 0;
		}
		
		cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;
		
		AudioListener.pause = true;
		Screen.showCursor = false;
		
		levelLoadedAtRealTime = Time.realtimeSinceStartup;
		
		state = GameState.SplashScreen;
		Time.timeScale = 0;
		enabled = true;			
	}
	
	void SplashScreen() {
		// Splashscreen
		if (splashScreen) {
			Rect position = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(position, splashScreen);	
		}
		
		// With splashWaitTimer at 3, the info screen appears 3 real seconds after load.
		if (Time.realtimeSinceStartup - levelLoadedAtRealTime > splashWaitTimer) {
			state = GameState.InfoScreen;	
		}
	}
	
	void DrawInfoTexture() {
		if (infoScreen) {
			// left black bar
			Rect position = new Rect(0, 0, (Screen.width - Screen.height*1.35f) / 2, Screen.height);
			GUI.DrawTexture(position, black);					
		
			// actual info texture
			position = new Rect((Screen.width - Screen.height*1.35f) / 2, 0, Screen.height*1.35f, Screen.height*1.35f);
			GUI.DrawTexture(position, infoScreen);
			
			// right black bar
			position = new Rect(Screen.width - (Screen.width - Screen.height*1.35f) / 2, 0, (Screen.width - Screen.height*1.35f) / 2, Screen.height);
			GUI.DrawTexture(position, black);					
		}
	}
	
	void InfoScreen() {
		DrawInfoTexture();
		
		// Flashing "press any key"
		if (Mathf.Round(Time.realtimeSinceStartup*2) % 2 != 0) {
			Rect position = new Rect(Screen.width*0.3f, Screen.height*0.85f, Screen.width*0.4f, Screen.height*0.15f);
			GUI.DrawTexture(position, pressAnyKey);
		}
		if (Input.anyKey) {
			AudioListener.pause = false;
			Time.timeScale = 1;
			fadeInTimer = Time.realtimeSinceStartup;
			state = GameState.FadeIntoIngameIntro;

		}
	}
	
	void FadeIntoIngameIntro() {
		// Stops the camera controller so the intro coroutine can move the camera freely;
		// PlayIngameIntro turns it back on.
		cameraController.enabled = false; // disable the controller cause immersion
		
		Screen.lockCursor = true;
		Screen.showCursor = false;
		
		// background
		Color prevColor = GUI.color;
		// Alpha falls linearly from 1; it drops below 0.1 after 90% of the length, 0.45 s at the
		// default 0.5 s.
		Color alpha = new Color(1, 1, 1, 1-((Time.realtimeSinceStartup - fadeInTimer) / fadeInLengthInSeconds));
		GUI.color = alpha;
		Rect position = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(position, black);
		if (GUI.color.a < 0.1f) {
			state = GameState.IngameIntro;
			
		}
		
		GUI.color = prevColor;
	}
	
	void HandleIngameIntro() {
		// Called on every OnGUI pass; introRunning makes sure only one intro coroutine is started.
		if (!introRunning) {
			StartCoroutine(PlayIngameIntro());
		}
		
		if (currCSE != null) {
			Rect position = new Rect(Screen.width * 0.25f, Screen.height * 0.25f, Screen.width * 0.5f, Screen.height * 0.5f);
			GUI.TextField(position, currCSE.description, introStyle);
		}
	}
	
	/// <summary>
	/// Plays each cutscene element in order, moving the camera from where it stood when that
	/// element began. Each element ends once the camera is within 0.01 of its target and its wait
	/// time has run out, or when Space is pressed. Afterwards it schedules input, restores camera
	/// control and enters InGame.
	/// </summary>
	IEnumerator PlayIngameIntro() {
		introRunning = true;
		
		foreach (CutsceneElement currElement in cutScene) {
			float waitTimer = currElement.wait;		
			currCSE = currElement;

			float moveTimer = 0;
			float rotTimer = 0;
			
			Vector3 initialPos = cameraController.transform.position;
			Quaternion initialRot = cameraController.transform.rotation;
			
			// GetKeyDown is true only on the frame Space goes down, so each press skips just the
			// current element.
			while (Input.GetKeyDown(KeyCode.Space) == false && !((Vector3.Distance(cameraController.transform.position, currElement.targetPosition) <= 0.01f) && waitTimer <= 0) ) {
				if (Vector3.Distance(cameraController.transform.position, currElement.targetPosition) < 0.01f) {
					// The wait time only counts down once the camera has reached the target.
					waitTimer -= Time.deltaTime;
				}
				
				// The lerp factors grow by speed × deltaTime, so a moveSpeed of 0.5 reaches the
				// target after 2 s.
				moveTimer += currElement.moveSpeed * Time.deltaTime;
				rotTimer += currElement.rotationSpeed * Time.deltaTime;
				
				cameraController.transform.position = Vector3.Lerp(initialPos, currElement.targetPosition, moveTimer);				
				if (currElement.lookAtTarget) {
					// The look direction is worked out again every frame from the moving camera
					// position.
					Quaternion toLookAt = Quaternion.LookRotation(currElement.lookAtTargetPosition - cameraController.transform.position);
					cameraController.transform.rotation = Quaternion.Lerp(initialRot, toLookAt, rotTimer);					
				} else {
					cameraController.transform.rotation = Quaternion.Lerp(initialRot, currElement.targetRotation, rotTimer);
				}
				
				yield return 0;
			}
		}
		
		// Done!

		Invoke("EnableInputController", inputActivationDelay);
		cameraController.enabled = true;
		state = GameState.InGame;
		
		introRunning = false;
	}
	
	/// <summary>
	/// Shared way back into play from the menu, by button or Escape; restores time and audio and
	/// restarts the fade clock.
	/// </summary>
	void ChangeToFadeIntoGame() {
		AudioListener.pause = false;
		Screen.lockCursor = true;
		Time.timeScale = 1;
		fadeInTimer = Time.realtimeSinceStartup;
		state = GameState.FadeIntoGame;
	}
	
	void FadeIntoGame() {
		Screen.lockCursor = true;
		Screen.showCursor = false;
		
		// background
		Color prevColor = GUI.color;
		Color alpha = new Color(1, 1, 1, 1-((Time.realtimeSinceStartup - fadeInTimer) / fadeInLengthInSeconds));
		GUI.color = alpha;
		Rect position = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(position, black);
		// The state changes in the same pass, so the Invoke is scheduled only once.
		if (GUI.color.a < 0.1f) {
			// Wait a bit, then unlock the controls
			Invoke("EnableInputController", inputActivationDelay);

			state = GameState.InGame;
		}
		
		GUI.color = prevColor;
	}
	
	/// <summary>
	/// Looks the object up by the exact name "Player M1", not by the Player tag that Start uses.
	/// </summary>
	void EnableInputController() {
		(GameObject.Find("Player M1").GetComponent(typeof(InputController)) as InputController).enabled = true;
	}
	
	/// <summary>
	/// Appends a bonus to the queue that InGame draws.
	/// </summary>
	public static void AddBonus() {
		// Add a bonus for the highscore counter
		Bonus b = new Bonus();
		b.position = 0;
		gc.rewards.Add(b);
	}
	
	void InGame() {
		// Highscore bonus +1000
		if (rewards.Count > 0) {
			(rewards[0] as Bonus).position += Time.deltaTime*0.5f;
			// The size pulses ±10% around 500×200 pixels, centred at half the screen width and a
			// quarter of its height.
			Vector2 scale = new Vector2((Mathf.Cos(Time.time*40) * 0.1f + 1) *500, (Mathf.Cos(Time.time*40) * 0.1f + 1)*200);
			Rect position = new Rect(Screen.width*0.5f - scale.x*0.5f, Screen.height*0.25f - scale.y*0.5f, scale.x, scale.y);
			GUI.DrawTexture(position, tex);
			
			if ((rewards[0] as Bonus).position > 1) {
				rewards.Remove(rewards[0]);
			}		
		}
	}
	
	void ChangeToFadeOutToMenu() {
		Screen.lockCursor = false;
		Screen.showCursor = false;
		
		// After death the fade takes deathFadeouttime (15 s by default) instead of 0.5 s.
		if (playerTC.destroyed) {
			fadeOutLengthInSeconds = deathFadeouttime;
		}
		
		fadeOutTimer = Time.realtimeSinceStartup;
		state = GameState.FadeOutToMenu;
	}
	
	void FadeOutToMenu() {
		if (playerTC.destroyed) {
			Rect position = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Label(position, deathScreen, mySkin.GetStyle("DeathLabel"));
		}
		
		Color prevColor = GUI.color;
		// Alpha rises from 0; above 0.9 the menu takes over, after 0.45 s normally or 13.5 s after
		// death.
		Color alpha = new Color(1, 1, 1, ((Time.realtimeSinceStartup - fadeOutTimer) / fadeOutLengthInSeconds));
		
		GUI.color = alpha;
		Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(fadeRect, black);
		if (GUI.color.a > 0.9f) {
			Time.timeScale = 0;
			state = GameState.Menu;
		}
		
		GUI.color = prevColor;
	}
	
	/// <summary>
	/// Shown with time frozen. Because the buttons are nested in else branches, at most one of them
	/// acts per pass. Resume is hidden once the tank is destroyed.
	/// </summary>
	void Menu() {
		AudioListener.pause = true;
		
		DrawInfoTexture();
		
		// mouse sensitivity
		Rect position = new Rect(0, 0, Screen.width*0.2f, Screen.height*0.05f);
		// Edits the sensitivity directly within 0.2–2.0; OnApplicationQuit saves it.
		InputController.sensitivity = GUI.HorizontalSlider(position, InputController.sensitivity, 0.2f, 2.0f);
		
		Rect restartButtonRect = new Rect(Screen.width*0.05f, Screen.height*0.05f, Screen.width*0.2f, Screen.height*0.075f);
		if (GUI.Button(restartButtonRect, "", mySkin.GetStyle("RestartButton"))) {
			// Reloading the current level starts the whole flow again from Start.
			Application.LoadLevel(Application.loadedLevel);
		} else {
			Rect quitButtonRect = new Rect(Screen.width*0.05f, Screen.height*0.125f, Screen.width*0.2f, Screen.height*0.075f);
			if (GUI.Button(quitButtonRect, "", mySkin.GetStyle("QuitButton"))) {
				Application.Quit();
			} else {
				if (!playerTC.destroyed) {
					Rect resumeButtonRect = new Rect(Screen.width*0.05f, Screen.height*0.2f, Screen.width*0.2f, Screen.height*0.075f);
					if (GUI.Button(resumeButtonRect, "", mySkin.GetStyle("ResumeButton"))) {
						ChangeToFadeIntoGame();
					}
				}
			}
		}

		// Draws the cursor by hand because the system cursor is hidden; y is flipped because
		// mousePosition counts from the bottom and GUI coordinates count from the top.
		Rect cursorRect = new Rect(Input.mousePosition.x, Screen.height - Input.mousePosition.y, Screen.width*0.04f, Screen.width*0.04f);
		GUI.DrawTexture(cursorRect, mouseCursor);
	}
	
	void OnGUI () {
		// Resets the tint, because the fade handlers change GUI.color.
		GUI.color = Color.white;
		
		if (state == GameState.SplashScreen) {
			SplashScreen();
		} else if (state == GameState.InfoScreen) {
			InfoScreen();
		} else if (state == GameState.FadeIntoIngameIntro) {
			FadeIntoIngameIntro();
		} else if (state == GameState.IngameIntro) {
			HandleIngameIntro();
		} else if (state == GameState.FadeIntoGame) {
			FadeIntoGame();
		} else if (state == GameState.InGame) {
			InGame();
		} else if (state == GameState.FadeOutToMenu) {
			FadeOutToMenu();
		} else if (state == GameState.Menu) {
			Menu();
		}
		
		// Watermark
		if (watermark && state == GameState.InGame) {
			Rect position = new Rect(Screen.width*0.65f, Screen.height*0.75f, Screen.width*0.35f, Screen.height*0.25f);
			GUI.DrawTexture(position, watermark);
		}
	}
	
	void Update () {
		if (state == GameState.InGame) {
			// Any of these conditions starts the fade to the menu; from the menu, Escape resumes
			// only while the tank is still alive.
			if (Input.GetKeyDown(KeyCode.Escape) || playerTC.destroyed) {
				ChangeToFadeOutToMenu();
			}
		} else if (state == GameState.Menu) {
			if (Input.GetKeyDown(KeyCode.Escape) && !playerTC.destroyed) {
				ChangeToFadeIntoGame();
			}
		}
	}
}
