using UnityEngine;

/// <summary>
/// A picture from Resources/Graphics placed on the screen, at position in fractions of the screen
/// and tinted by color, given as "r,g,b,a" from 0 to 255.
/// </summary>
public class UISpriteHelper
{
	public string width = string.Empty;
	public string height = string.Empty;
	public Vector2 position;
	public string color = "255,255,255,255";
	public float zOffset = 0.0f;
	
	//Null until AddSprite
	public GameObject spriteDraw = null;
	
	public void AddSprite(string path, string name, float z)
	{
		zOffset = z;
		spriteDraw = new GameObject(path + " " + name);
		spriteDraw.AddComponent<GUITexture>().texture = Resources.Load("Graphics/" + path) as Texture;
		UpdateSprite(0.0f);
	}
	
	public void RemoveSprite()
	{
		if (spriteDraw == null)
			return;
		
		GameObject.Destroy(spriteDraw);
		spriteDraw = null;
	}
	
	public void UpdateSprite(float elapsed)
	{
		if (spriteDraw == null)
			return;
		
		string[] rgba = color.Split(',');
		spriteDraw.GetComponent<GUITexture>().color = new Color(int.Parse(rgba[0]) / 255.0f, int.Parse(rgba[1]) / 255.0f, int.Parse(rgba[2]) / 255.0f, int.Parse(rgba[3]) / 255.0f);
		spriteDraw.transform.position = new Vector3(position.x, position.y, zOffset);
	}
}
