/*
 * Moves the player tank's camera between the gunner, third-person, commander and machine-gun
 * views, and draws the gunner sight and the commander binocular overlays. Init must run first: it
 * caches the tank's controllers, the track belt renderers and the terrain billboard distance,
 * builds the screen rectangles, then starts in third person. Each setup method sets the clip plane
 * and field of view, reparents or places the camera at a helper, hides the belts in cockpit views
 * and records the view on TankController. OnGUI draws only while the game state is InGame.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour {
	public Transform gunCamHelper;
	public Transform thirdPersonHelper;
	public Transform commanderViewHelper;
	public Transform playerTank;
	public Transform commanderFiftyCalHelper;
	private float thirdpersonYawAngle;
	private Transform grenadeTarget;
	public float currentCommanderCameraFOV;
	private InputController ic;
	private TankController tc;
	private SoundController sc;
	public MotionBlur motionBlur;
	private Transform myTransform;
	private Renderer leftBelt;
	private Renderer rightBelt;
	/// <summary>
	/// Compared with the screen size in OnGUI; any mismatch calls CalculateRects.
	/// </summary>
	private Vector2 lastKnownResolution = new Vector2(0,0);
	public GUISkin mySkin;
	public Material turretAnglesMaterial;
	public Texture2D turretAnglesTexture;
	public Texture2D arrowLeft;
	public Texture2D arrowRight;
	public Texture2D arrowUp;
	public Texture2D arrowDown;
	public Texture2D CrossAir;
	public Texture2D SightFrame;
	public Texture2D black;
	public Texture2D binoculars;
	public Texture2D rangingActive;
	private Rect blackLeft;
	private Rect blackRight;
	private Rect borderRect;
	private Rect crossRect;
	private Rect ammoTypeRect;
	private Rect ammoCountRect;
	private Rect limitedRect;
	private Rect rangeRect;
	private Rect rangeActiveRect;
	private Rect reloadRect;
	private Rect binocularBlackLeft;
	private Rect binocularBlackRight;
	private Rect binocularCenter;
	/// <summary>
	/// The gunner's zoom, kept apart from normalFOV and applied by GunCameraSetup.
	/// </summary>
	private float currentGunCameraFOV = 25f;
	private bool insideBullet;
	private Transform bullet;
	public float thirdpersonViewAngle = 300f;
	private float originalBillboardDistance;
	public float normalFOV = 25f;
	private Vector3 commandPos = Vector3.up * 100f;
	private bool lerpThirdPerson;
	
	private bool IsInGame() {
		return GameController.state == GameController.GameState.InGame;
	}
	
	public void Init() {
		originalBillboardDistance = Terrain.activeTerrain.treeBillboardDistance;
		// A copy of the material, so the offset scrolling in DrawGunCameraGUI leaves the shared
		// asset untouched.
		turretAnglesMaterial = UnityEngine.Object.Instantiate(turretAnglesMaterial) as Material;
		CalculateRects();
		myTransform = transform;
		// The belts are found by path under the camera's parent, so Init must run while the camera
		// still sits directly under the tank.
		leftBelt = myTransform.parent.Find("Track_Left/Bones/Belt").renderer;
		rightBelt = myTransform.parent.Find("Track_Right/Bones/Belt").renderer;
		ic = myTransform.root.GetComponent(typeof(InputController)) as InputController;
		tc = myTransform.root.GetComponent(typeof(TankController)) as TankController;
		sc = myTransform.root.GetComponent(typeof(SoundController)) as SoundController;
		motionBlur = GetComponent(typeof(MotionBlur)) as MotionBlur;
		currentCommanderCameraFOV = normalFOV;
		ThirdPersonSetup();
	}
	
	public void AddBlur( float value ) {
		motionBlur.blurAmount += value;
	}
	
	public void GunCameraSetup() {
		leftBelt.enabled = false;
		rightBelt.enabled = false;
		camera.nearClipPlane = 0.25f;
		tc.activePosition = TankController.ActivePosition.Gunner;
		camera.fieldOfView = currentGunCameraFOV;
		// With this parent and a zeroed local pose, the camera rides exactly on gunCamHelper.
		myTransform.parent = gunCamHelper;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
	}
	
	public void ThirdPersonSetup() {
		// Restores the billboard distance cached in Init; both commander setups do the same.
		Terrain.activeTerrain.treeBillboardDistance = originalBillboardDistance;
		leftBelt.enabled = true;
		rightBelt.enabled = true;
		camera.nearClipPlane = 0.1f;
		tc.activePosition = TankController.ActivePosition.ThirdPerson;
		camera.fieldOfView = normalFOV;
		myTransform.parent = thirdPersonHelper;
		// For example, if the helper's forward is level, its angle to up is 90 and the yaw equals
		// gunSightRotationX.
		thirdpersonYawAngle = tc.gunSightRotationX - Vector3.Angle(transform.parent.forward, Vector3.up) + 90;
	}
	
	public void CommanderViewSetup() {
		Terrain.activeTerrain.treeBillboardDistance = originalBillboardDistance;
		leftBelt.enabled = false;
		rightBelt.enabled = false;
		camera.nearClipPlane = 0.1f;
		tc.activePosition = TankController.ActivePosition.Commander;
		camera.fieldOfView = normalFOV;
		// Unparented: it starts with commanderViewHelper's pose; LUpdate keeps it at the helper's
		// position while the mouse turns it.
		myTransform.parent = null;
		myTransform.position = commanderViewHelper.position;
		myTransform.rotation = commanderViewHelper.rotation;
	}
	
	public void CommanderFiftyCalSetup() {
		Terrain.activeTerrain.treeBillboardDistance = originalBillboardDistance;
		leftBelt.enabled = false;
		rightBelt.enabled = false;
		camera.nearClipPlane = 0.1f;
		tc.activePosition = TankController.ActivePosition.CommanderFiftyCal;
		camera.fieldOfView = 80;
		myTransform.parent = commanderFiftyCalHelper;
		myTransform.localPosition = Vector3.zero;
		myTransform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// The checks are independent, so if more than one view reports true, the last matching setup
	/// wins. It also re-enables the component after SetDestroyed disabled it.
	/// </summary>
	public void ResetCameraMode() {
		enabled = true;
		if (tc.IsGunner ()) {
			GunCameraSetup ();
		}
		if (tc.IsThirdPerson ()) {
			ThirdPersonSetup ();
		}
		if (tc.IsCommander ()) {
			CommanderViewSetup ();
		}
		if (tc.IsCommanderFiftyCal ()) {
			CommanderFiftyCalSetup ();
		}
	}
	
	/// <summary>
	/// Reuses ThirdPersonSetup for the belts, clip plane and field of view. It then mounts the
	/// camera on the barrel tip, turned 180 degrees to look back along the barrel, and disables
	/// this component until ResetCameraMode turns it on again.
	/// </summary>
	public void SetDestroyed(bool v) {
		ThirdPersonSetup();
		myTransform.parent = tc.mainGunBarrelTip;
		myTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		myTransform.localPosition = Vector3.forward * 1f + transform.up * 0.2f;
		enabled = false;
	}
	
	public void SetProjectileCamera(Transform t) {
		insideBullet = true;
		bullet = t;
		myTransform.position = t.position;
		// Points the camera along the projectile's current velocity.
		myTransform.LookAt(myTransform.position + bullet.rigidbody.velocity);
	}
	
	private void DrawGunCameraGUI() {
		// Vector3.Angle gives 0 to 180, and the sign comes from which side of the hull the turret
		// faces. A turret 90° right gives +90; one 90° left gives -90, which becomes 270 below, so
		// the result covers 0 to 360.
		float turretAngle = Vector3.Angle(tc.myTransform.forward, tc.turret.forward) * -Mathf.Sign(Vector3.Dot(tc.turret.forward, -tc.myTransform.right));
		if (turretAngle < 0f) turretAngle += 360;
		// Scrolls the angle strip: 90 degrees gives an offset of 0.25 + 0.61 = 0.86.
		turretAnglesMaterial.mainTextureOffset = new Vector2(turretAngle/360 + 0.61f, turretAnglesMaterial.mainTextureOffset.y);
		Rect tBoundRect = new Rect(Screen.width * 0.15f, Screen.height * 0.85f, Screen.width * 0.7f, Screen.height * 0.1f);
		Rect tCen = new Rect(tBoundRect.x + tBoundRect.width * 0.475f, tBoundRect.y + tBoundRect.height * 0.45f, tBoundRect.width * 0.05f, tBoundRect.height * 0.25f);
		GUI.DrawTexture(tCen, arrowDown);
		// OnGUI runs for several event types per frame, so Graphics.DrawTexture is called only on
		// Repaint.
		if (Event.current.type == EventType.Repaint) {
			Graphics.DrawTexture(tBoundRect, turretAnglesTexture, turretAnglesMaterial);
		}
		// Making sure we're going to render red text...
		Color redTextColor = new Color(1, 0, 0, 1);
		GUI.color = redTextColor;
		if (tc.GunLimited()) {
			GUI.Label(limitedRect, "Unable to aquire target - Angle Limits hit", mySkin.GetStyle("label"));
		}
		GUI.Label(ammoTypeRect, tc.GetProjectileName(), mySkin.GetStyle("label"));
		GUI.Label(ammoCountRect, " " + tc.MainGunRounds[tc.selectedProjectileIndex].count, mySkin.GetStyle("label"));
		GUI.Label(rangeRect, "" + tc.currentTargetRange, mySkin.GetStyle("label"));
		Color greenTextColor = Color.green;
		// The remaining fraction of the reload. With a 4 s delay, one second after reloatimer the
		// alpha is 0.75, and the label fades to invisible when the time is up.
		greenTextColor.a = Mathf.Clamp01((tc.reloatimer + tc.mainGunReloadDelay - Time.time) / tc.mainGunReloadDelay);
		GUI.color = greenTextColor;
		GUI.Label(reloadRect, "Reloading", mySkin.GetStyle("label"));
		GUI.color = Color.white;
		if (ic.findTargetRange == true) {
			GUI.Label(rangeActiveRect, rangingActive, mySkin.GetStyle("label"));
		}
		
		Color crossColor = new Color(1, 0, 0, 1);
		GUI.color = crossColor;
		// pansa corners
		GUI.DrawTexture(blackLeft, black);
		GUI.DrawTexture(blackRight, black);
		//sight corners
		GUI.DrawTexture(borderRect, SightFrame);
		// Each arrow is a square 4% of the screen width; half that size centres it vertically.
		float distBetweenArrowsOnSightX = Screen.width * 0.04f;
		float half = distBetweenArrowsOnSightX * 0.5f;
		//cross air arrows right
		int i = 0;
		// One arrow per started third of maxSightAnglePrSecond. gunSightX at half the maximum
		// gives 1.5, so i = 0 and 1 draw two arrows. At zero neither side loop runs, and negative
		// values feed the left loop instead.
		while (i < 3.0f * tc.gunSightX / tc.maxSightAnglePrSecond) {
			Rect crossRectRightArrow = new Rect( crossRect.x + crossRect.width * 0.65f + (i*distBetweenArrowsOnSightX), crossRect.y + crossRect.height * 0.5f-half, distBetweenArrowsOnSightX, distBetweenArrowsOnSightX);
		  	GUI.DrawTexture(crossRectRightArrow, arrowRight);
		  	i++;
		}
		int j;
		//crossAir arrows left
		for(j = 0; j > 3.0f * tc.gunSightX / tc.maxSightAnglePrSecond; j--)
		{
			Rect crossRectLeftArrow = new Rect(crossRect.x + crossRect.width * 0.25f + (j*distBetweenArrowsOnSightX), crossRect.y + crossRect.height * 0.5f-half, distBetweenArrowsOnSightX, distBetweenArrowsOnSightX);
		 	GUI.DrawTexture(crossRectLeftArrow, arrowLeft);
		}
		
		int k;
		//crossAir arrows up
		for(k = 0; k > 1.0f * tc.gunSightY / tc.maxSightAnglePrSecond; k--)
		{
			Rect crossRectUpArrow = new Rect(binocularCenter.x + binocularCenter.width * 0.5f - half, Screen.height * 0.42f + (k*distBetweenArrowsOnSightX), distBetweenArrowsOnSightX, distBetweenArrowsOnSightX);
			GUI.DrawTexture(crossRectUpArrow, arrowUp);
		}
		
		//crossAir Arrows down
		int l;
		for(l = 0; l < 1.0f * tc.gunSightY / tc.maxSightAnglePrSecond; l++)
		{
			Rect crossRectDownArrow = new Rect(binocularCenter.x + binocularCenter.width * 0.5f - half, Screen.height * 0.5125f + (l*distBetweenArrowsOnSightX), distBetweenArrowsOnSightX, distBetweenArrowsOnSightX);
			GUI.DrawTexture(crossRectDownArrow, arrowDown);
		}
	}		

	
	private void DrawCommanderGUI() {
		// The binocular overlay shows whenever the commander field of view differs from normalFOV.
		if (currentCommanderCameraFOV != normalFOV) {
			GUI.DrawTexture(binocularBlackLeft, black);
			GUI.DrawTexture(binocularBlackRight, black);
			GUI.DrawTexture(binocularCenter, binoculars);
		}
	}
	
	public void OnGUI() {
		if (Screen.height != lastKnownResolution.y || Screen.width != lastKnownResolution.x) {
			CalculateRects();
		}
		
		// Rectangles are still kept current while out of game; only the drawing is skipped.
		if (!IsInGame()) {
			return;
		}
		
		if (tc.IsGunner()) {
			DrawGunCameraGUI();
		} else if (tc.IsCommander()) {
			DrawCommanderGUI();
		}
	}
	
	/// <summary>
	/// The gunner sight is a centred square the height of the screen with black bars beside it;
	/// the binoculars are a centred 4:3 area with bars beside it.
	/// </summary>
	private void CalculateRects() {
		float w = Screen.width, h = Screen.height;
		float x = (w - h) * 0.5f, lh = h * 0.05f;
		blackLeft = new Rect(0, 0, x, h);
		blackRight = new Rect(x + h, 0, x, h);
		borderRect = new Rect(x, 0, h, h);
		// The arrows in DrawGunCameraGUI sit symmetric about the middle when the square is ten
		// arrows (4% of the width each) wide.
		crossRect = new Rect(w * 0.3f, h * 0.5f - w * 0.2f, w * 0.4f, w * 0.4f);
		limitedRect = new Rect(x + h * 0.2f, h * 0.05f, h * 0.6f, lh);
		ammoTypeRect = new Rect(x + h * 0.05f, h * 0.7f, h * 0.3f, lh);
		ammoCountRect = new Rect(x + h * 0.05f, h * 0.75f, h * 0.3f, lh);
		reloadRect = new Rect(x + h * 0.4f, h * 0.7f, h * 0.2f, lh);
		rangeRect = new Rect(x + h * 0.7f, h * 0.7f, h * 0.25f, lh);
		rangeActiveRect = new Rect(x + h * 0.7f, h * 0.75f, h * 0.25f, lh);
		float bx = (w - h * 4 / 3) * 0.5f;
		binocularBlackLeft = new Rect(0, 0, bx, h);
		binocularBlackRight = new Rect(w - bx, 0, bx, h);
		binocularCenter = new Rect(bx, 0, h * 4 / 3, h);
		lastKnownResolution = new Vector2(w, h);
	}
	
	/// <summary>
	/// Called by TankController.LateUpdate every frame; idle while the component is disabled.
	/// </summary>
	public void LUpdate() {
		if (!enabled) {
			return;
		}
		motionBlur.blurAmount = Mathf.Lerp(motionBlur.blurAmount, 0, Time.deltaTime * 2);
		if (ic.SwitchToGunCameraView) GunCameraSetup();
		if (ic.SwitchToThirdPersonView) ThirdPersonSetup();
		if (ic.SwitchToCommanderView) CommanderViewSetup();
		if (ic.SwitchToCommanderFiftyCalView) CommanderFiftyCalSetup();
		if (ic.SwitchToGunCameraView || ic.SwitchToThirdPersonView || ic.SwitchToCommanderView || ic.SwitchToCommanderFiftyCalView) {
			sc.PositionChange();
		}
		if (insideBullet) {
			// A destroyed projectile compares equal to null.
			if (bullet) {
				SetProjectileCamera(bullet);
				return;
			}
			insideBullet = false;
			ResetCameraMode();
		}
		if (tc.IsGunner()) {
			currentGunCameraFOV = Mathf.Clamp(currentGunCameraFOV - ic.MouseWheel * 20, 5f, 25f);
			camera.fieldOfView = currentGunCameraFOV;
		} else if (tc.IsCommander()) {
			currentCommanderCameraFOV = Mathf.Clamp(currentCommanderCameraFOV - ic.MouseWheel * 20, 5f, normalFOV);
			camera.fieldOfView = currentCommanderCameraFOV;
			myTransform.position = commanderViewHelper.position;
			myTransform.Rotate(ic.MouseY * Time.deltaTime * 15, 0, 0);
			myTransform.rotation = Quaternion.Euler(0, ic.MouseX * Time.deltaTime * 15, 0) * myTransform.rotation;
		} else if (tc.IsThirdPerson()) {
			// The helper keeps the heading and thirdpersonYawAngle is the pitch in its frame; the
			// camera sits 15 units out from it and looks at the tank.
			thirdPersonHelper.Rotate(0, ic.turnCameraThirdPerson * Time.deltaTime * 90, 0);
			thirdpersonYawAngle = Mathf.Clamp(thirdpersonYawAngle + (ic.yawCameraThirdPerson + ic.MouseY) * Time.deltaTime * 50, -10f, 60f);
			myTransform.localPosition = Quaternion.Euler(thirdpersonYawAngle, 0, 0) * Vector3.back * 15;
			myTransform.LookAt(tc.myTransform);
		}
	}
}
