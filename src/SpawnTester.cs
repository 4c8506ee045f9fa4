/*
 * The ToggleArtillery button toggles firing. While active, spawns grenadePrefab aimed near target
 * with a random lift of up to 1000 and a random offset of up to 9000 along world forward.
 */
using UnityEngine;

public class SpawnTester : MonoBehaviour{
	// Use this for initialization

    public Transform grenadePrefab,target;
    float reloadtimer;
    bool holdFire = true;
    float shotsprsecond = 2000;
	void Start(){

        
     
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetButtonDown("ToggleArtillery"))
            holdFire = !holdFire;
	}

	void FixedUpdate () {
        if (holdFire || reloadtimer<1)
        {
            // Keeps counting while firing is held. At 2000 per second with a 0.02 second step, one
            // step adds 40, so a shot comes every second fixed step.
            reloadtimer += Time.deltaTime * shotsprsecond;
            return;
        }
        reloadtimer = 0;
        Instantiate(grenadePrefab, transform.position, Quaternion.FromToRotation(Vector3.forward, target.position+Vector3.up*10+Vector3.up*1000*Random.value+Random.Range(-1f,1f)*Vector3.forward*9000 - transform.position));
	
	}

    
}
