/*
 * Samples Unity's input once per frame into public fields that other components read. Update
 * overwrites every field on each call, so the GetButtonDown flags are true only in the frame the
 * button goes down, while the GetButton flags stay true as long as it is held. OnEnable clears the
 * axes and samples at once, so the fields are current as soon as the component is enabled. The
 * vertical axis is also kept from the previous frame, which gives a per-frame delta, and it is
 * reshaped through a curve for AccelerationInput.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	public float MouseX = 0;
	public float MouseY = 0;
	public float MouseWheel = 0;
	
	public bool ShootMainGun = false;
	public bool ShootMachineGun = false;
	public bool ShootCommander50Cal = false;
	public float turnCameraThirdPerson = 0;
	public float yawCameraThirdPerson = 0;
	
    public float steerInput = 0;
    public float accelerationInput = 0;
    /// <summary>
    /// Previous frame's raw vertical axis, copied in Update just before accelerationInput is
    /// overwritten.
    /// </summary>
    private float lastAccelerationInput = 0;

	public bool SwitchToGunCameraView = false;
	public bool SwitchToThirdPersonView = false;
	public bool SwitchToCommanderView = false;
	public bool SwitchToCommanderFiftyCalView = false;
	
	public bool ToggleBulletCamera = false;
	public bool resetTurretRotation = false;
	public bool ChangeMainGunAmmo = false;
	public bool findTargetRange = false;
	public bool toggleTargetAssist = false;
	
	/// <summary>
	/// Static, so one value scales both mouse axes for every instance.
	/// </summary>
	public static float sensitivity = 1;
	
	/// <summary>
	/// Forward keys at 0.1→0.2 and 0.3→0.7 make small forward inputs produce proportionally more
	/// throttle; the reverse half has only the end keys at -1 and 0, all with flat tangents.
	/// </summary>
	private AnimationCurve accelerationInputCurve = new AnimationCurve(new Keyframe[]{
		new Keyframe(-1, -1, 0, 0),
		new Keyframe(0, 0, 0, 0),
		new Keyframe(0.1f, 0.2f, 0, 0),
		new Keyframe(0.3f, 0.7f, 0, 0),
		new Keyframe(1, 1, 0, 0)});
	
	/// <summary>
	/// Change since the last Update, e.g. 0.4 last frame and 1 now gives 0.6.
	/// </summary>
	public float GetDeltaAcceleration(){
		return accelerationInput - lastAccelerationInput;
	}

    public float AccelerationInput{
        get{
            // The 0.01 offset means a released stick yields 0.01, not 0; a raw 0.3 yields 0.71.
            return accelerationInputCurve.Evaluate(accelerationInput) +
                0.01f;
        }
    }

	void OnEnable(){
		Input.ResetInputAxes();
		Update();
	}

	void Update(){
		MouseY = Input.GetAxis("Mouse Y") * sensitivity;
		MouseX = Input.GetAxis("Mouse X") * sensitivity;
			
		ShootMainGun = Input.GetButton("Shoot");
		ShootMachineGun = Input.GetButton("mg");
		ShootCommander50Cal = Input.GetButton("commanderFiftyCalShoot");
		turnCameraThirdPerson = Input.GetAxis("turnCameraThirdPerson");
		yawCameraThirdPerson = Input.GetAxis("yawCameraThirdPerson");
			
		SwitchToGunCameraView = Input.GetButtonDown("gunCamView");
		SwitchToThirdPersonView = Input.GetButtonDown("thirdPersonView");
		SwitchToCommanderView = Input.GetButtonDown("commanderView");
		SwitchToCommanderFiftyCalView = Input.GetButtonDown("commanderFiftyCal");
			
		MouseWheel = Input.GetAxis("GunCamZoom");
		
		ChangeMainGunAmmo = Input.GetButtonDown("ChangeMainGunAmmo");
        steerInput = Input.GetAxis("Horizontal");
        // Must run before the vertical axis is read again, or GetDeltaAcceleration would always
        // return 0.
        lastAccelerationInput = accelerationInput;
        accelerationInput = Input.GetAxis("Vertical");
		
		ToggleBulletCamera = Input.GetButton("ToggleBulletCamera");
		resetTurretRotation = Input.GetButton("ResetTurretRotation");
		
		findTargetRange = Input.GetButtonDown("FindTargetRange");
		toggleTargetAssist = Input.GetButtonDown("ToggleTargetAssist");
	}
}
