/*
 * Moves a UI sprite's alpha toward targetAlpha by at most fadePerSec per second and writes it into
 * the color string as 0 to 255.
 */
using UnityEngine;

public class FadeImage : UISpriteHelper
{
	public float timer;
	public Vector2 velocity;
	
	public float fadePerSec;
	public float currentAlpha = 1.0f;
	public float targetAlpha = 1.0f;
	public string path;
	
	public FadeImage()
	{	
		velocity = new Vector2(0.0f, -0.1f);
		fadePerSec = 2.0f;
		currentAlpha = 1.0f;
		targetAlpha = 1.0f;
		timer = 0.0f;

		path = string.Empty;
		
		width = "10%sw";
		height = "10%sw";
	}
	
	public void AddControl()
	{
		// Returns early while a sprite exists, so repeated calls add only one sprite.
		if (spriteDraw != null)
			return;
		
		RemoveSprite();
		color = "255,255,255," + (int)(255.0f * currentAlpha);
		AddSprite(path, "main", zOffset);
	}
	
	public void Update(float elapsed)
	{
		float alphaChange = targetAlpha - currentAlpha;
		float maxChange = elapsed * fadePerSec;
		
		// With fadePerSec 2 and 0.1 seconds elapsed the step is at most 0.2, so a fade from 1 to 0
		// takes half a second.
		if (alphaChange > maxChange)
			alphaChange = maxChange;
		
		if (alphaChange < -maxChange)
			alphaChange = -maxChange;
		
		currentAlpha += alphaChange;
		
		color = "255,255,255," + (int)(255.0f * currentAlpha);
		UpdateSprite(elapsed);
	}
}
