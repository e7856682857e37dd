using UnityEngine;

/// <summary>
/// An object in the world made from a prefab in Resources, until Disable removes it.
/// </summary>
public class EntityObject
{
	GameObject gameObject;
	
	public EntityObject(string path)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		
		// A missing prefab still gives an empty object, so the caller can place it.
		if (prefab != null)
			gameObject = GameObject.Instantiate(prefab) as GameObject;
		else
			gameObject = new GameObject(path);
	}
	
	public Transform GetTransform()
	{
		return gameObject.transform;
	}
	
	public void Disable()
	{
		GameObject.Destroy(gameObject);
	}
}
