using UnityEngine;

/// <summary>
/// Base screen with a full-screen black fade drawn in OnGUI and driven by Update.
/// </summary>
public abstract class GameScreen : Messenger
{

	public const int MINIGAMES_POGO = 0;
	public const int MINIGAMES_MEMORY = 1;
	public const int MINIGAMES_SKATE = 2;
	public const int MINIGAMES_SING = 3;
	public const int NUM_MINIGAMES = 4;
	
	//Fader
	Texture fadeImage;
	public float fadeOutTime = -1.0f;
	float fadeInTime = -1.0f;
	float currentFadeTime = 0.0f;
	int fadeOutOption = -1;
	float fadeAlpha = -1.0f;
	
	//Used to overlap the fadeIn textures...
	float overFade = 0.0f;
	
	//Used for the callback, dont want this called twice
	bool hadBlackRender = false;
	bool calledCallback = false;

	public bool isZoo = false; //Is this the zoo?????
	
	public GameScreen()
	{
	}
	
	public virtual void Init()
	{		
		fadeImage = (Texture)Resources.Load("Graphics/BlankBlack");
	}
	
	public void FadeOut(float time, int opt = -1)
	{
		fadeOutTime = time;
		fadeInTime = -1.0f;
		currentFadeTime = 0.0f;
		fadeOutOption = opt;
		fadeAlpha = 0.0f;
		
		// Cleared so the callback waits for a fully black frame to be drawn after this fade
		// starts, and is then called once for this fade.
		hadBlackRender = false;
		calledCallback = false;
	}
	
	public virtual void ForceMove(Vector2 pos){
	}
	
	public virtual void StatsChanged()
	{
	}
	
	public void FadeIn(float time, int opt = -1)
	{
		fadeOutTime = -1.0f;
		fadeInTime = time;
		currentFadeTime = 0.0f;
		fadeOutOption = opt;
		fadeAlpha = 1.0f;
	}

	public virtual void LoadRelativityContent()
	{
	}
	
	public virtual void OnGUI()
	{
		//Fade in fade out at the end and beginning of games
		if (fadeAlpha > 0.0f)
		{
			float drawAlpha = fadeAlpha;
			if (drawAlpha >= 1.0f)
			{
				// OnFadedOut is called only after a frame drawn fully black, so the switch is
				// never seen mid-fade.
				hadBlackRender = true;
				drawAlpha = 1.0f;
			}
			else
				hadBlackRender = false;

			GUI.color = new Color(1.0f, 1.0f, 1.0f, drawAlpha);
			GUI.DrawTexture (new Rect(0.0f, 0.0f, Screen.width, Screen.height), fadeImage);
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}
	
	public virtual void OnApplicationFocus(bool gain)
	{
	}
	
	public virtual void OnApplicationPause(bool start)
	{
	}

	public virtual void OnScreenResChanged()
	{
		
	}
	
	public virtual bool OnFadedOut(int option)
	{
		return false;
	}
	
	public virtual bool Update(float elapsed)
	{
		if (fadeOutTime > 0.0f)
		{
			float normalisedTime = (fadeOutTime - currentFadeTime) / fadeOutTime;
			// Alpha goes from 0 to 1 over fadeOutTime; for a 1 second fade, alpha is 0.5 at 0.5 s.
			fadeAlpha = 1.0f - normalisedTime;
			fadeAlpha *= 1.0f + overFade;
			currentFadeTime += elapsed;
			if (currentFadeTime > fadeOutTime && hadBlackRender)
			{
				if (!calledCallback)
				{
					OnFadedOut(fadeOutOption);
					calledCallback = true;
				}
				// Time is clamped so alpha stays at 1 while the screen waits.
				currentFadeTime = fadeOutTime;
			}
		}
		else if (fadeInTime > 0.0f)
		{
			// Alpha goes from 1 to 0 over fadeInTime.
			float normalisedTime = (fadeInTime - currentFadeTime) / fadeInTime;
			fadeAlpha = normalisedTime;
			currentFadeTime += elapsed;
			if (currentFadeTime > fadeInTime)
			{
				fadeInTime = -1.0f;
				currentFadeTime = 0.0f;
			}
		}
		else
		{
			fadeAlpha = -1.0f;
		}
		
		return false;
	}
	
	public virtual void OnActivate()
	{
	}
	
	public virtual void OnDeactivate()
	{
	}
}
