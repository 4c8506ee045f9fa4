/*
 * Strips the collider, rigidbody and this script once physics lets the wheel sleep.
 */
using UnityEngine;

public class WheelBlowoffController : MonoBehaviour 
{
	
	private void Update() 
	{
		if(rigidbody.IsSleeping())
		{
			Destroy(collider);
			Destroy(rigidbody);
			Destroy(this);
		}
	}
}
