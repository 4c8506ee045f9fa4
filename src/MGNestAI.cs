/*
 * Drives a machine-gun nest that fires bursts at the player's "CannonHouse" child. Start parents a
 * fire effect to the muzzle tip, finds the player and starts an endless coroutine of bursts
 * separated by random pauses. Shots are skipped while the player is over 125 units away.
 */
using UnityEngine;
using System.Collections;

public class MGNestAI : MonoBehaviour {

	public Transform tip;
	public GameObject bullet;

	public GameObject fireEffect;
	private Transform player;

	private GameObject effect;

	private void Start () {
		audio.Stop();
		effect = Instantiate(fireEffect, tip.position, transform.rotation) as GameObject;
		effect.transform.parent = tip;
		player = (GameObject.FindWithTag("Player").transform.Find("CannonHouse"));
		StartCoroutine(CUpdate());
	}

	private IEnumerator CUpdate(){
		while(true){
			// time lies in [1, 6), and the loop runs while i < time, so a burst has 1 to 6 steps;
			// 3.2 gives 4.
			float time = 5 * Random.value + 1;
			for(int i = 0; i < time; i++){
				float distance = Vector3.Distance(player.position, transform.position);
				// An out-of-range step has no yield, so the remaining steps pass within the same
				// frame.
				if(distance > 125){
					audio.Stop();
				} else {
					audio.Play();
			    	// Sideways aim jitter spans ±2.5% of the distance, so at 100 units it is ±2.5
			    	// units.
			    	transform.LookAt(player.position + player.up * Random.value * 2 +
			    	                player.right * Random.Range(-distance * .025f, distance * .025f));
			    	if(effect)
			    	    effect.particleEmitter.Emit();
			    	Instantiate(bullet, tip.position, transform.rotation);
			    	yield return new WaitForSeconds(.2f);
			    }
			}
			audio.Stop();
		    yield return new WaitForSeconds(5 * Random.value);
	    }
	}

}
