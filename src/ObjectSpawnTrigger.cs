/*
 * Hides a set of objects at start and turns them back on when something enters this object's
 * trigger. Objects appear gradually, one per physics step and children before their parent, so a
 * large hierarchy does not appear in a single frame.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class ObjectSpawnTrigger : MonoBehaviour {
	
	public GameObject[] toSpawn = new GameObject[0];
	
	void Start () {
		collider.isTrigger = true;
		foreach (GameObject obj in toSpawn) {
			obj.SetActiveRecursively(false);
		}
	}
	
	void OnDrawGizmosSelected() {
		foreach (GameObject obj in toSpawn) {
			Gizmos.DrawIcon(obj.transform.position, "move.tiff");
		}
	}
	
	/// <summary>
	/// Each nested coroutine is waited on, so a whole subtree finishes before the next sibling
	/// starts. Example: a parent with two leaf children turns on child one, waits a step, turns on
	/// child two, waits a step, then turns on the parent.
	/// </summary>
	IEnumerator ActiveRecursive(Transform parent, bool v) {
		foreach (Transform child in parent) {
			yield return StartCoroutine(ActiveRecursive(child, v));
			yield return new WaitForFixedUpdate();
		}
		parent.gameObject.active = v;
	}
	
	IEnumerator ActiveRecursiveSmooth(bool v) {
		yield return new WaitForFixedUpdate();
		for (int i=0;i<toSpawn.Length;i++) {
			foreach (Transform child in toSpawn[i].transform) {
				yield return StartCoroutine(ActiveRecursive(child, v));
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForFixedUpdate();
			toSpawn[i].active = v;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		StartCoroutine(ActiveRecursiveSmooth(true));
	}
}
