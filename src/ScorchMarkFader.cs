/*
 * Fades the material alpha from its starting value to zero, beginning fadeoutDelay seconds after
 * Start, then destroys the object.
 */
using UnityEngine;

public class ScorchMarkFader : MonoBehaviour {
    float fader=1;
    float birthTime;
    public float fadeoutDelay=5;
    public float seconds=5;

    void Start()
    {
        birthTime = Time.time;
        fader = renderer.material.color.a;
    }
    void Update()
    {
        if (Time.time > birthTime+fadeoutDelay)
        {
            // With a starting alpha of 1 and seconds at 5, the alpha drops 0.2 per second.
            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, fader -= Time.deltaTime * (1 / seconds));
        if (fader < 0)
        {
            Destroy(gameObject);
        }
        }
    }
}
