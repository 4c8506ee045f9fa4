/*
 * Every 0 to 5 seconds, finds a VehicleController in the scene and tries to fire at it. FireTOW
 * turns the bunker toward the target and spawns bullet at tip, at most once per reloadDelay
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class TOWBunkerAI : MonoBehaviour {

	// Use this for initialization
    public Transform tip;
    public GameObject bullet;
    public float reloadDelay = 30;
	void Start () {
		StartCoroutine(CUpdate());
	}

	private Transform currentTarget;

    public Transform currentTOW;

    /// <summary>
    /// Negative infinity lets the first call fire at once.
    /// </summary>
    float reloadTimer= float.NegativeInfinity;
    IEnumerator CUpdate()
    {
        while (true)
        {
            VehicleController vehicle = (VehicleController)FindObjectOfType(typeof(VehicleController));
            currentTarget = vehicle ? vehicle.transform : null;
            if (currentTarget)
            {
                FireTOW();
            }
            yield return new WaitForSeconds(5*UnityEngine.Random.value);
        }

    }

    public void FireTOW()
    {
        if (reloadTimer + reloadDelay > Time.time)
            return;
        reloadTimer = Time.time;
            // Turning first makes the spawned missile take the new rotation.
            transform.LookAt(currentTarget);
           currentTOW= (Instantiate(bullet, tip.position, transform.rotation) as GameObject).transform;
    }
}
