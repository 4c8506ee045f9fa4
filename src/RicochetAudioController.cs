/*
 * Picks one random clip on wake; Random.Range with int bounds never returns clips.Length.
 */
using UnityEngine;

public class RicochetAudioController : MonoBehaviour { 
    public AudioClip[] clips;

    void Awake()
    {
        audio.clip = clips[Random.Range(0, clips.Length)];
    }
}
