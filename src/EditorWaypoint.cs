/*
 * Runs in the editor as well. Every Update snaps the waypoint 1.8 units above the terrain beneath
 * it. Gizmos draw an icon chosen by wpt and a link toward next.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class EditorWaypoint : MonoBehaviour {
	public float waitForSeconds;
	[Serializable]
	public enum WaypointType {
		Move,
		Guard,
		Wait,
		Size,
	}

	public int number;
	public GameObject owner;
	public WaypointType wpt;
	public GameObject prev;
	public GameObject next;
	
	void OnDrawGizmos () {
		if (wpt == WaypointType.Guard) {
			Gizmos.DrawIcon( transform.position, "guard.tiff" );
		}
		if (wpt == WaypointType.Move) {
			Gizmos.DrawIcon( transform.position, "move.tiff" );
		}
		if (number == 0) {
			Gizmos.color = Color.cyan;
		}
		if (next) {
			// Half of the vector to next: green is drawn from here to the midpoint and yellow from
			// next back to it, which shows the direction of the link.
			Vector3 nextpos = ( next.transform.position - transform.position ) * 0.5f;
			Gizmos.color = Color.green;
			Gizmos.DrawLine( transform.position, transform.position + nextpos );
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine( next.transform.position, next.transform.position - nextpos );
		}
	}
	
	void Update () {
		RaycastHit hit = new RaycastHit();
		int layer = 1 << LayerController.terrainLayer;
		// Casts down from 1000 units above, against the terrain layer only. If nothing is hit, the
		// position is left unchanged.
		if (Physics.Raycast( transform.position + (Vector3.up * 1000), -Vector3.up, out hit, float.PositiveInfinity, layer ) ) {
			transform.position = hit.point + (Vector3.up * 1.8f );
		}
	}
}
