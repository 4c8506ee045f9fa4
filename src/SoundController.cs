/*
 * Drives one tank's audio. Start finds the child AudioSources by path, and Update sets turret,
 * track and engine pitch and volume each frame from tankController and inputController. Public
 * methods spawn one-shot sources for gunfire, voice lines and destruction through
 * CreateClipAtPoint, and these are destroyed after their clip length. For AI tanks a coroutine
 * turns off distant loops, and SetDestroyed removes the loops before the destruction sequence
 * plays.
 */
using UnityEngine;
using System.Collections;

public class SoundController : MonoBehaviour {
    public AudioClip suspensionCollision;
    public AudioClip[] mainGunShots,mainGunInsideShot, mainGunReload;
    public AudioClip failed;
    public AudioClip destroyedExplosion;
    public AudioClip destroyed;
    public AudioClip destroyedFollowup;
    public AudioClip engineLoopSound, engineInsideLoopSound;

    AudioSource tracksSound, turretSound, engineSound, coaxialSound, reloadSound;
    public AudioClip[] targetHit;
    public AudioClip[] targetDestroyed;
    public AudioClip[] takingFire;
    public AudioClip[] destroyedVoice;
    public float aiVoiceModifier =.5f;

    Transform mainGunSoundPosition;
    public InputController inputController;
    public TankController tankController;

    Transform cameraMain;
    /// <summary>
    /// Only the AI coroutine updates this, so for a player tank it stays 0 and SetDestroyed always
    /// plays the destruction sounds.
    /// </summary>
    float distanceToListener=0;

	// Use this for initialization
	void Start () {

        cameraMain = Camera.main.transform;
        // Each lookup leaves its field null when the child is missing, and every later use of
        // these sources checks the field first.
        reloadSound = transform.Find("Sounds/Reload") == null ? null : transform.Find("Sounds/Reload").audio;
        tracksSound = transform.Find("Sounds/Tracks")==null?null:transform.Find("Sounds/Tracks").audio;

        turretSound = transform.Find("Sounds/Turret") == null ? null : transform.Find("Sounds/Turret").audio;
        engineSound = transform.Find("Sounds/Engine") == null ? null : transform.Find("Sounds/Engine").audio;
        mainGunSoundPosition= transform.Find("CannonHouse/Cannon/CannonDummy/Cannon 1/Granate_Dummy");
        coaxialSound=transform.Find("CannonHouse/Cannon/CannonDummy/TurretCoeaxial/Coeaxial_Dummy") == null ? null : transform.Find("CannonHouse/Cannon/CannonDummy/TurretCoeaxial/Coeaxial_Dummy").audio;
        if (tankController.tanktype == VehicleController.TankType.AI)
            StartCoroutine(StopSoundsOnDistance());
	}

    IEnumerator StopSoundsOnDistance()
    {
        // Polls every 2.5 seconds until the tank is destroyed, turning the track and engine
        // objects off beyond 100 units from the main camera.
        while (!tankController.destroyed)
        {
            distanceToListener = Vector3.Distance(cameraMain.position, transform.position);
            
            // If AI gets too far away it should not make any sounds cause it wedt mute it
            if (tracksSound)
                tracksSound.gameObject.active = distanceToListener < 100;
            if (engineSound)
                engineSound.gameObject.active = distanceToListener < 100;
            
            yield return new WaitForSeconds(2.5F);
        }
    }

    /// <summary>
    /// Swaps the engine loop between the inside and outside clip according to gunner view and
    /// restarts it.
    /// </summary>
    public void PositionChange()
    {
        if (engineSound)
        {
            if (tankController.IsGunner())
            {
                engineSound.clip = engineInsideLoopSound;
            }
            else
            {
                engineSound.clip = engineLoopSound;
            }
            engineSound.Play();
        }
        
    }

	// Update is called once per frame
    void Update()
    {
        if (turretSound)
        {
            if (tankController.IsGunner())
            {
                turretSound.gameObject.active = true;
                // Uses the absolute value of the sum, so opposite sight inputs cancel. A sum of 4
                // with no acceleration gives a pitch of 1.2, held between 1 and 1.5.
                turretSound.pitch = Mathf.Clamp(1 + 0.05f * Mathf.Abs(tankController.gunSightX + tankController.gunSightY) + inputController.GetDeltaAcceleration(), 1f, 1.5f);
                // A sum of 4 gives 0.1 + 0.04 = 0.14, held between 0.05 and 0.3.
                turretSound.volume = Mathf.Clamp(0.1f + 0.01f * Mathf.Abs(tankController.gunSightX + tankController.gunSightY), 0.05f, 0.3f);
                if (!turretSound.isPlaying)
                {
                    turretSound.Play();
                }
            }
            else
            {
                turretSound.Stop();
                turretSound.gameObject.active = false;
            }
        }

        // Speed is converted to km/h and rounded, adding a quarter per 30 km/h, plus a quarter of
        // steering. Acceleration counts only when the hull points upward, so it adds nothing on
        // level ground. At 60 km/h with no input the result is 0.5.
        float velovityPitch = 0.25f * Mathf.Round(rigidbody.velocity.magnitude * 3.6f) / 30 + 0.25f * Mathf.Abs(inputController.steerInput) + 0.25f * Mathf.Abs(inputController.AccelerationInput) * Mathf.Clamp01(Vector3.Dot(transform.forward, Vector3.up)) * 4;
        if (tracksSound)
        {
            tracksSound.volume = Mathf.Clamp(velovityPitch, 0f, 0.5f);
        }
        // An immobilised tank stops its engine and skips the engine pitch, but the track volume
        // above is still set.
        if (tankController.cannotMove)
        {
            if (engineSound)
            {
                engineSound.Stop();
            }
            return;
        }
        if (engineSound)
        {
            // At 60 km/h on level ground with no input, the pitch is 0.9 + 0.5 = 1.4, capped at
            // 1.5.
            engineSound.pitch = Mathf.Clamp(0.9f + velovityPitch, 0, 1.5f);
        }
    }

    AudioSource suspensionSound;
    float lastPlay = 0;
    /// <summary>
    /// Creates the source once and reuses it. While it is still playing, a retrigger comes only
    /// after more than 0.5 seconds.
    /// </summary>
    public void PlaySuspensionCollision(float force)
    {
        if (!suspensionSound)
        {
            suspensionSound = CreateClipAtPoint("SuspensionCollision", suspensionCollision, transform, force, 2);
            suspensionSound.pitch = 1;
        }
        if (suspensionSound)
        {
            suspensionSound.volume=force;
            if (!suspensionSound.isPlaying || lastPlay + 0.5F < Time.time)
            {
                lastPlay = Time.time;
                suspensionSound.Play();
            }
        }
    }

    public void FireCoaxial()
    {
        if (coaxialSound)
        {
            if (!coaxialSound.audio.isPlaying)
            {
                coaxialSound.audio.Play();
            }
        }
    }
    public void StopCoaxial()
    {
        if (coaxialSound)
        {
            coaxialSound.Stop();
        }
    }
    public void DestroyedVoice()
    {
        if (destroyedVoice.Length>0)
        {
            int i = UnityEngine.Random.Range(0, destroyedVoice.Length);
            // The temporary source is destroyed after its clip length; rolloff 0 keeps the voice
            // from fading with distance.
            Destroy(CreateClipAtPoint("Target Hit", destroyedVoice[i], mainGunSoundPosition, aiVoiceModifier * 1.0f, 0).gameObject, destroyedVoice[i].length);
        }
    }
    public void TakingFire()
    {
        if (takingFire.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, takingFire.Length);
            Destroy(CreateClipAtPoint("Target Hit", takingFire[i], mainGunSoundPosition, aiVoiceModifier * 1.0f, 0).gameObject, takingFire[i].length);
        }
    }
    public void TargetHit()
    {
        if (targetHit.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, targetHit.Length);
            Destroy(CreateClipAtPoint("Target Hit", targetHit[i], mainGunSoundPosition, aiVoiceModifier * 1.0f, 0).gameObject, targetHit[i].length);
        }
    }
    public void TargetDestroyed()
    {
        if (targetDestroyed.Length > 0)
        {
            int i = UnityEngine.Random.Range(0, targetDestroyed.Length);
            Destroy(CreateClipAtPoint("Target Destroyed", targetDestroyed[i], mainGunSoundPosition, aiVoiceModifier * 1.0f, 0).gameObject, targetDestroyed[i].length);
        }
    }
    /// <summary>
    /// Gunner view plays a random inside clip and queues the reload sound; other views play the
    /// first outside clip with low rolloff.
    /// </summary>
    public void FireMainGun()
    {
        
            if (tankController.IsGunner())
            {
                int i = UnityEngine.Random.Range(0, mainGunInsideShot.Length);
                Destroy(CreateClipAtPoint("MainGunShot Inside", mainGunInsideShot[i], mainGunSoundPosition, 1, 1).gameObject, mainGunInsideShot[i].length);
                StartCoroutine(PlayMainGunReadySound(mainGunInsideShot[i].length));
            }
            else
            {
                Destroy(CreateClipAtPoint("MainGunShot", mainGunShots[0], mainGunSoundPosition, 1, 0.1f).gameObject, mainGunShots[0].length);
            }
                
    }

    public IEnumerator PlayMainGunReadySound(float wait)
    {
        yield return new WaitForSeconds(wait*0.5f);
        int i = UnityEngine.Random.Range(0, mainGunReload.Length);
        if (reloadSound)
        {
            reloadSound.clip = mainGunReload[i];
            reloadSound.Play();
        }
        
    }

    /// <summary>
    /// Removes the loops first so only the destruction sequence is heard. AI tanks last measured
    /// 400 units or more away skip it, and a player tank also gets the failure clip at the camera.
    /// </summary>
    public void SetDestroyed(bool destroyed)
    {
        if (reloadSound)
            Destroy(reloadSound.gameObject);
        if (tracksSound)
            Destroy(tracksSound.gameObject);
        if (turretSound)
            Destroy(turretSound.gameObject);
        if (engineSound)
            Destroy(engineSound.gameObject);
        if (coaxialSound)
            Destroy(coaxialSound.gameObject);
        
        // If this is an AI and the player is to far away cause of optimazation sounds those shouldnt play!!!!
        if (distanceToListener < 400)
        {
            StartCoroutine(PlayDestroyedSounds());
        }
        
        if (tankController.tanktype == VehicleController.TankType.Player)
            Destroy(CreateClipAtPoint("Mission Failed", failed, cameraMain, 1, 1).gameObject, failed.length);
    }

    /// <summary>
    /// Plays the destroyed clip with an explosion, then reuses the same source for the follow-up
    /// clip, lowering its volume by 0.1 every tenth of that clip's length before removing it.
    /// </summary>
    IEnumerator PlayDestroyedSounds()
    {
        while (true)
        {
            AudioSource source = CreateClipAtPoint("M1DestroyedSound", destroyed, transform, 1, .1f);
            source.Play();
            Destroy(CreateClipAtPoint("M1DestroyedSound", destroyedExplosion, transform, 1, .1f).gameObject, destroyed.length);
            yield return new WaitForSeconds(destroyed.length);
            source.clip = destroyedFollowup;
            source.Play();

            for (float v = 1f; v > 0; v -= .1f)
            {
                source.volume = v;
                yield return new WaitForSeconds(destroyedFollowup.length/10);
            }

            Destroy(source.gameObject);
            yield break;
        }
    }

    private AudioSource CreateClipAtPoint(string name, AudioClip c, Transform parentTransform, float vol, float rolloff)
    {
        var go = new GameObject(name);
        go.transform.position = parentTransform.position;
        // Parented so the sound follows its anchor; playback starts before the caller makes
        // further changes.
        go.transform.parent = parentTransform;
        AudioSource source = (AudioSource)go.AddComponent(typeof (AudioSource));
        source.clip = c;
        source.volume = vol;
        source.rolloffFactor = rolloff;
        source.Play();
        return source;
    }
}
