using UnityEngine;

/// <summary>
/// Plays the sound effects Sounds/Sfx0, Sfx1 and so on from Resources.
/// </summary>
public class SoundManager : MonoBehaviour
{
	static SoundManager the = null;
	
	AudioSource source = null;
	
	public static SoundManager The()
	{
		if (the == null)
		{
			the = new GameObject("SoundManager").AddComponent<SoundManager>();
			the.source = the.gameObject.AddComponent<AudioSource>();
		}
		return the;
	}
	
	//interrupt cuts off the sound that is playing; otherwise the new one is dropped while it plays
	public void PlaySFX(int sfx, float volume, bool interrupt)
	{
		if (source.isPlaying && !interrupt)
			return;
		
		source.clip = Resources.Load("Sounds/Sfx" + sfx) as AudioClip;
		source.volume = volume;
		source.Play();
	}
}
