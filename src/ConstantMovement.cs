/*
 * Moves the object by velocity units per second, independent of frame rate.
 */
using UnityEngine;

public class ConstantMovement : MonoBehaviour
{
	public Vector3 velocity  = Vector3.zero;
	
	void Update()
	{
		transform.position += velocity * Time.deltaTime;
	}
}
