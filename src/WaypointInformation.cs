/*
 * Asset holding the waypoint list and a looping flag; next and prev are indices into waypoints,
 * with -1 meaning none.
 */
using UnityEngine;

public class WaypointInformation : ScriptableObject {
	
	[System.Serializable]
	public class Waypoint {
		public string name;
		public float waitForSeconds = 0f;
		public Vector3 position;
		public EditorWaypoint.WaypointType type;
		public int next = -1;
		public int prev = -1;
	}
	
	public Waypoint[] waypoints = new Waypoint[0];
	public bool waypointsLooping = false;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
