/*
 * Once the game reaches the intro state, slides the object 8000 units backward along its forward
 * axis, plays its audio during the intro, and destroys it on arrival.
 */
using UnityEngine;

public class SimpleObjectMove : MonoBehaviour {
    Vector3 startPos, destPos;
    float timer=0;
    // Use this for initialization
    void Start() {
        startPos = transform.position;
        destPos = startPos - 8000 * transform.forward;
    }

    // Update is called once per frame
    void Update() {
    if (GameController.state >= GameController.GameState.IngameIntro)
            transform.position=Vector3.Lerp(startPos,destPos,timer+=Time.deltaTime*.15f);
        if (!audio.isPlaying && GameController.state  == GameController.GameState.IngameIntro)
        {
            audio.Play();
        }
        if (Vector3.Distance(transform.position, destPos) < 5f)
            Destroy(gameObject);
    }
}
