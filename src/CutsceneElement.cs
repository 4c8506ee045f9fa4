/*
 * One serializable cutscene step: a position and rotation to reach at the given speeds, an
 * optional point to look at, a description, and a wait that defaults to one second.
 */
using System;
using UnityEngine;

[Serializable]
public class CutsceneElement {
	public Vector3 lookAtTargetPosition;
	public Vector3 targetPosition;
	public Quaternion targetRotation;
	public float moveSpeed;
	public float rotationSpeed;
	public bool lookAtTarget;
	public string description = "";
	public float wait = 1f;
}
