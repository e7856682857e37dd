using UnityEngine;

/// <summary>
/// An explosion placed in the world, drifting with the velocity it is given.
/// </summary>
public class Explosion
{
	public enum Type
	{
		Medium
	}
	
	// Returns null when the prefab is not found.
	public static GameObject Create(Vector3 position, Vector3 velocity, Type type)
	{
		GameObject prefab = Resources.Load("Particles/Explosion" + type) as GameObject;
		if (prefab == null)
			return null;
		
		GameObject explosion = GameObject.Instantiate(prefab) as GameObject;
		explosion.transform.position = position;
		explosion.AddComponent<ConstantMovement>().velocity = velocity;
		return explosion;
	}
}
