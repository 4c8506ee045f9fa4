/*
 * Drives a computer-controlled vehicle by writing steering, throttle and target choices into its
 * InputController. Update runs three separate timers. Behaviour picks the move state and
 * destination. Movement turns that destination into steer and acceleration. Combat, left to
 * subclasses, searches for and engages enemies. currentWaypoint carries the destination from
 * behaviour to movement, and currentTarget carries the chosen enemy between search, movement and
 * combat. Setup is held back until a coroutine resumes, so the init methods always run before the
 * first Update tick, and SetDestroyed stops the whole loop.
 */
using System.Collections;
using UnityEngine;

public class AIControllerBase : MonoBehaviour
{
	[System.Serializable]
	public enum MoveState {
		Idle,
		InFormation,
		Patrol,
		Guard,
		Retreat,
		Flee,
		Random
	}

	/// <summary>
	/// Starts at negative infinity so a subclass's first search throttle check lets a search
	/// through at once.
	/// </summary>
	protected float lastSearchTime = -Mathf.Infinity;

	[System.Serializable]
	public enum CombatState {
		Safe,
		Alert,
		InCombat
	}

	public Transform currentTarget;

	protected bool ignoreVisual = false;

	protected VehicleController currentTargetController;

	Vector3 currentTargetLastKnownPosition = new Vector3 ();
	
	// AI Behaviour control vars
	float behaviourUpdateRate = 0.5f;
	/// <summary>
	/// Each rate is how fast a timer climbs toward 1 per second: 4 gives a movement tick about
	/// every 0.25 s, and 0.5 a behaviour tick about every 2 s.
	/// </summary>
	float movementUpdateRate = 4f;
	float combatUpdateRate = 0.5f;
	
	/// <summary>
	/// Random starting values stagger the ticks between units created together.
	/// </summary>
	float behaviourUpdateTimer = Random.value;
	float movementUpdateTimer = Random.value;
	float combatUpdateTimer = Random.value;
	
	// AI Data
	public WaypointInformation waypointInformation;
	
	public VehicleController vc;
	public InputController ic;
	public SoundController sc;

	public MoveState currentMoveState;
	public CombatState currentCombatState;

	/// <summary>
	/// A target counts only within this many units and within this many degrees of the gun sight's
	/// forward direction.
	/// </summary>
	public float aiViewDistance = 1500f;
	public float aiViewAngle = 35f;

	/// <summary>
	/// Only a unit patrolling waypoints on its own counts as lead; Idle and Guard units are neither
	/// lead nor in formation.
	/// </summary>
	bool IsLead (){
		return (currentMoveState == MoveState.Patrol);
	}

	bool IsInFormation (){
		return (currentMoveState == MoveState.InFormation);
	}

	// Additional AI Data
	VehicleController leadController;
	public Transform lead;
	public int formationPosition;
	
	/// <summary>
	/// Seconds left at a Wait or Guard waypoint, loaded from waitForSeconds in SelectNextWaypoint.
	/// </summary>
	float currentWaitSecondRemaining = 0;

	public WaypointInformation.Waypoint currentWaypoint;

	/// <summary>
	/// Stopping coroutines also cancels a pending DelayedActivation, and disabling the component
	/// halts Update so no more inputs are written.
	/// </summary>
	public void SetDestroyed(bool value){
		StopAllCoroutines();
		enabled = false;
		if(sc){
			sc.DestroyedVoice();
		}
	}

	
	// Initial Set up
	void Start (){
		// Kept disabled so Update can't tick before the init methods set up inputs and move state.
		enabled = false;
		StartCoroutine(DelayedActivation());
	}

	IEnumerator DelayedActivation(){
		yield return new WaitForSeconds(0);
		enabled = true;
		MovementInit();
		CombatInit();
		BehaviourInit();
	}
	
	// Update is called once per frame
	void Update (){
		// Behaviour
		if (behaviourUpdateTimer > 1){
			HandleBehaviour();
			behaviourUpdateTimer = 0;
		} else {
			behaviourUpdateTimer += Time.deltaTime * behaviourUpdateRate;
		}
		// Movement
		if (movementUpdateTimer > 1){
			HandleMovement();
			movementUpdateTimer = 0;
		} else {
			movementUpdateTimer += Time.deltaTime * movementUpdateRate;
		}
		// Combat
		if (combatUpdateTimer > 1){
			HandleCombat();
			combatUpdateTimer = 0;
		} else {
			// With a target the combat timer climbs at 10 per second, so engagement runs about
			// every 0.1 s instead of every 2 s.
			combatUpdateTimer += Time.deltaTime * (currentTarget==null?combatUpdateRate:10f);
		}
	}
	
	// Behaviour
	void BehaviourInit (){
		// A lead puts this unit in formation; otherwise a non-empty waypoint list starts a patrol
		// at index 0; with neither, the move state keeps its serialized value.
		if (lead != null){
			currentMoveState = MoveState.InFormation;
		} else if (waypointInformation != null){
			if (waypointInformation.waypoints != null){
				if (waypointInformation.waypoints.Length > 0){
					currentMoveState = MoveState.Patrol;
					currentWaypoint = waypointInformation.waypoints[0];
				}
			}
		}
	}
	
	void HandleBehaviour (){
		// A unit waiting (Idle) or guarding at its waypoint keeps counting down its seconds there.
		if (IsLead () || currentMoveState == MoveState.Idle || currentMoveState == MoveState.Guard){
			// Arrival means within 15 units; until then the state is left alone and movement keeps
			// driving toward the waypoint.
			if (Vector3.Distance (transform.position, currentWaypoint.position) < 15){
				if (currentWaypoint.type == EditorWaypoint.WaypointType.Wait && currentWaitSecondRemaining > 0){
					currentMoveState = MoveState.Idle;
					// Behaviour ticks are about 1/0.5 = 2 seconds apart, so each tick takes 2
					// seconds off the remaining wait.
					currentWaitSecondRemaining  -= 1/behaviourUpdateRate;
				} else if (currentWaypoint.type == EditorWaypoint.WaypointType.Guard && currentWaitSecondRemaining  > 0){
					currentMoveState = MoveState.Guard;
					currentWaitSecondRemaining  -= 1/behaviourUpdateRate;
				} else if (currentWaypoint.type == EditorWaypoint.WaypointType.Guard && currentWaypoint.waitForSeconds == 0){
					currentMoveState = MoveState.Guard;
				} else {
					SelectNextWaypoint();
				}
			}
		} else if (IsInFormation ()){
			if (lead != null){
				leadController = lead.GetComponent(typeof(VehicleController)) as VehicleController;
				currentWaypoint = new WaypointInformation.Waypoint();
				if (leadController.formationType == VehicleController.FormationType.Column){
					// Column slot: 15 units per position straight behind the lead, e.g. position 2
					// is 30 units back.
					currentWaypoint.position = lead.position - (lead.forward * 15 * formationPosition);
				} else if (leadController.formationType == VehicleController.FormationType.Line){
					// Line slot: 15 units per position to the lead's left, pushed ahead by 4
					// seconds of the lead's travel; position 1 with the lead at 5 units/s is 15
					// left and 20 ahead.
					currentWaypoint.position = lead.position - (lead.right * 15 * formationPosition) + (lead.rigidbody.velocity * 4);
				}
			} else if (!FindLead()){
				BreakFormation();
			}
		}
	}

	bool FindLead (){
		return true;
	}

	void BreakFormation (){
		currentMoveState = MoveState.Patrol;
	}
	
	void SelectNextWaypoint (){
		// A next index of -1 ends the route and leaves the unit Idle.
		if (currentWaypoint.next != -1){
			currentMoveState = MoveState.Patrol;
			currentWaypoint = waypointInformation.waypoints[currentWaypoint.next];
			currentWaitSecondRemaining = currentWaypoint.waitForSeconds;
		} else {
			currentMoveState = MoveState.Idle;
		}
	}

	
	// Movement
	void MovementInit (){
		ic.accelerationInput = 0;
	}
	
	void HandleMovement (){
		if (currentMoveState == MoveState.Idle || currentMoveState == MoveState.Guard || vc.cannotMove || vc.destroyed){
			ic.steerInput = 0;
			ic.accelerationInput = 0;
			// Still try to face the target, in case a nearby AI is shooting at it
			if (currentTarget != null){
				// The dot of the right axis with the direction to the target is positive when the
				// target lies to the right, giving a steer value from -1 to 1.
				ic.steerInput = Vector3.Dot(transform.right, (currentTarget.position - transform.position).normalized);
			}
		} else if (IsLead()){
			// Throttle gains 0.125 (0.5/4) per tick before the 0.8 factor, so from 0 it goes 0.1,
			// 0.18, and so on, settling at 0.5, where (a + 0.125) * 0.8 = a.
			ic.accelerationInput = Mathf.Clamp01(ic.accelerationInput + (0.5f/movementUpdateRate))*0.8f;
			ic.steerInput = Vector3.Dot(transform.right, (currentWaypoint.position - transform.position).normalized);
		} else if (IsInFormation()){
			// +1 when the slot is ahead, -1 when it is behind, so the unit backs into a slot it
			// has passed.
			float accSignage = Mathf.Sign(Vector3.Dot(transform.forward, (currentWaypoint.position - transform.position).normalized));
			float distance = Vector3.Distance(transform.position, currentWaypoint.position);
			// The far band starts closer as the lead speeds up; at lead speed 20 anything beyond
			// 15 units is far, and far units get throttle from 1.25 to 2.25, less when steering
			// hard.
			if (distance > 35 - lead.rigidbody.velocity.magnitude){
				ic.steerInput = Vector3.Dot(transform.right, (currentWaypoint.position - transform.position).normalized);
				ic.accelerationInput = (1.25f + (Mathf.Clamp01(ic.accelerationInput + (0.5f/movementUpdateRate) - Mathf.Abs(ic.steerInput)))) * accSignage;
			} else if (distance > 2){
				ic.steerInput = accSignage*Vector3.Dot(transform.right, (currentWaypoint.position - transform.position).normalized);
				// Throttle scales with distance minus steering; e.g. 8 units away with steer 0.3
				// gives 0.5, and steer is flipped when reversing.
				ic.accelerationInput = (Mathf.Clamp01(distance/10 - Mathf.Abs(ic.steerInput))) * accSignage;
			} else {
				// Within 2 units the unit stops and turns to match the lead's heading.
				ic.steerInput = Vector3.Dot(transform.right, lead.forward);
				ic.accelerationInput = 0;
			}
		}
	}
	
	// Combat
	protected virtual void Idle (){
	}
	
	protected virtual void Patrol (){
	}
	
	protected virtual void Combat (){
	}
	
	protected virtual void Flee (){
	}

	/// <summary>
	/// An attacker becomes the target at once, skipping SearchForTarget's range, view cone and
	/// line-of-sight checks; a null attacker changes nothing.
	/// </summary>
	public void SetHit(VehicleController by){
		if(by== null){
			return;
		}
		ignoreVisual = true;
		currentTargetController = by;
		currentTarget = by.transform;
	}
	
	/// <summary>
	/// Called once from DelayedActivation, before BehaviourInit.
	/// </summary>
	protected virtual void CombatInit (){
	}
	
	protected virtual void HandleCombat (){
	}

	protected virtual void CombatTarget(){
	}

	/// <summary>
	/// A candidate must be another vehicle, closer than aiViewDistance, within aiViewAngle of the
	/// gun sight's forward direction, hostile and not destroyed. The first in FindObjectsOfType
	/// order with no aiViewBlockerMask collider on the ray to it becomes the target; if none
	/// qualifies the current target is kept.
	/// </summary>
	protected virtual void SearchForTarget(){
		// Stamped before searching, so subclasses throttle from this time even when nothing is
		// found.
		lastSearchTime = Time.time;
		VehicleController[] vehicles = FindObjectsOfType(typeof(VehicleController)) as VehicleController[];
		
		ArrayList enemyintargets = new ArrayList();
		foreach(VehicleController _vc in vehicles){
			if(_vc == vc) {
				continue;
			}

			if(Vector3.Distance(_vc.transform.position, transform.position) < aiViewDistance){
				if(Vector3.Angle(vc.mainGunSightHelper.forward, _vc.transform.position - (transform.position)) < aiViewAngle){
					if(_vc.IsEnemy(vc.faction) && !_vc.destroyed){
						enemyintargets.Add(_vc);
					}
				}
			}
		} 
		
		if(enemyintargets.Count == 0){
			return;
		}
		
		vehicles = new VehicleController[enemyintargets.Count];
		int i=0;
		foreach(VehicleController item in enemyintargets){
		    vehicles[i++] = item; 
		}
		
		
		foreach(VehicleController _vc in vehicles){
			float visionDistance = Mathf.Clamp(Vector3.Distance(transform.position, _vc.transform.position), 0, aiViewDistance);

			if (!Physics.Raycast(vc.mainGunSightHelper.position, _vc.transform.position - vc.mainGunSightHelper.position, visionDistance, LayerController.aiViewBlockerMask)){
				currentTargetController = _vc;
				currentTarget = _vc.transform;
				break;
			}
		}
	}

	/// <summary>
	/// True if any aiFireBlockerMask hit along the muzzle's forward ray belongs to a non-hostile
	/// vehicle; hits beyond targetDistance are never considered.
	/// </summary>
	protected bool FriendlyInLineOfFire(Transform weaponMuzzle, float targetDistance){
		RaycastHit[] hits = Physics.RaycastAll(weaponMuzzle.position, weaponMuzzle.forward, targetDistance, LayerController.aiFireBlockerMask);
		foreach (RaycastHit _hit in hits){
			// The root is checked so hits on child colliders count for their whole vehicle.
			if (_hit.transform.root.GetComponent(typeof(VehicleController))){
				if(!(_hit.transform.root.GetComponent(typeof(VehicleController)) as VehicleController).IsEnemy(vc.faction)){
					return true;
				}
			}
		}
		
		return false;
	}
}
