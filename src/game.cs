using UnityEngine;
using System.Globalization;
using System.IO;

/// <summary>
/// The start of the game: Unity makes this behaviour, which builds the UI, the course, the barrels
/// and the driving screen, then runs the screen every frame.
/// </summary>
public class game : MonoBehaviour
{
	public const int NUM_BACKGROUNDS = 2;
	public const int MAX_VOLUME = 10;
	
	public static game The = null;
	public static MainScreen mainScreen = null;
	public static Destinations dest = null;
	public static Collectables collect = null;
	
	//Edit the course files under Application.persistentDataPath instead of playing the given ones
	public static bool LOCAL_COLLECABLES = false;
	public static bool LOCAL_DESTINATIONS = false;
	public static bool DEBUG_DESTINATIONS = false;
	
	public Priralin.UISystem ui = null;
	
	AudioSource music = null;
	int background = -1;
	
	/// <summary>
	/// Volumes run from 0 to MAX_VOLUME and are saved; the music volume is applied at once.
	/// </summary>
	public static int MusicVolume
	{
		get
		{
			return PlayerPrefs.GetInt("MusicVolume", MAX_VOLUME);
		}
		set
		{
			PlayerPrefs.SetInt("MusicVolume", Mathf.Clamp(value, 0, MAX_VOLUME));
			if (The != null)
				The.music.volume = (float)MusicVolume / MAX_VOLUME;
		}
	}
	
	public static int EngineVolume
	{
		get
		{
			return PlayerPrefs.GetInt("EngineVolume", MAX_VOLUME);
		}
		set
		{
			PlayerPrefs.SetInt("EngineVolume", Mathf.Clamp(value, 0, MAX_VOLUME));
		}
	}
	
	void Awake()
	{
		The = this;
		ui = new Priralin.UISystem();
		music = gameObject.AddComponent<AudioSource>();
		
		dest = new Destinations();
		collect = new Collectables();
		
		mainScreen = new MainScreen();
		mainScreen.Init();
		mainScreen.OnActivate();
	}
	
	void Update()
	{
		mainScreen.Update(Time.deltaTime);
		
		// The course editors and barrel pickups stand still while a popup is up.
		if (!GameControlManager.Paused)
		{
			dest.Update(Time.deltaTime);
			collect.Update(Time.deltaTime);
		}
	}
	
	void OnGUI()
	{
		mainScreen.OnGUI();
	}
	
	public void PlayNextBackground()
	{
		background = (background + 1) % NUM_BACKGROUNDS;
		music.clip = Resources.Load("Music/Background" + background) as AudioClip;
		music.volume = (float)MusicVolume / MAX_VOLUME;
		music.Play();
	}
	
	/// <summary>
	/// Course files keep a vector on one line as x,y,z.
	/// </summary>
	public static Vector3 ReadVector3(StreamReader reader)
	{
		string[] parts = reader.ReadLine().Split(',');
		return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
	}
	
	public static void Write(StreamWriter writer, Vector3 v)
	{
		writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z));
	}
	
	/// <summary>
	/// Seconds as m:ss; time below zero shows as 0:00.
	/// </summary>
	public static string FormatTime(int seconds)
	{
		if (seconds < 0)
			seconds = 0;
		
		return (seconds / 60) + ":" + (seconds % 60).ToString("00");
	}
}
