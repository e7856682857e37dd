// Stand-in for the Unity engine (UnityEngine is not to be had here): the objects, the frame, input,
// resources, saved preferences, sound and GUI drawing that the game calls, and no more. Nothing is
// rendered or played; what would be is kept where the host can read it. The engine's frame is run
// by EngineLoop, which the example program and the tests share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;
		internal bool destroyed = false;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aGone = ((object)a == null) || a.destroyed;
			bool bGone = ((object)b == null) || b.destroyed;
			if (aGone || bGone)
				return aGone && bGone;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = source.transform.position;
			copy.transform.localEulerAngles = source.transform.localEulerAngles;
			copy.transform.localScale = source.transform.localScale;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
			GameObject gameObject = obj as GameObject;
			if ((object)gameObject == null)
				return;
			EngineLoop.scene.Remove(gameObject);
			foreach (Component component in gameObject.GetComponents())
				component.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		public Transform transform = new Transform();
		readonly List<Component> components = new List<Component>();

		public GameObject(string name) : this(name, true)
		{
		}

		// Prefabs loaded from Resources are assets, not objects in the scene.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			if (inScene)
				EngineLoop.scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			EngineLoop.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in components)
				if (component is T)
					return (T)component;
			return null;
		}

		internal Component[] GetComponents()
		{
			return components.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
	}

	public class MonoBehaviour : Component
	{
	}

	public class Transform
	{
		public Vector3 position;
		public Vector3 localEulerAngles;
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);

		// Nothing has a parent here, so local and world positions are the same.
		public Vector3 localPosition { get { return position; } set { position = value; } }
	}

	/// <summary>
	/// The engine's frame, for the host: Update on every live behaviour, then OnGUI, with the input
	/// given for that frame.
	/// </summary>
	public static class EngineLoop
	{
		public static readonly List<GameObject> scene = new List<GameObject>();

		public static void RunFrame(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			GUI.drawn.Clear();
			SendAll("Update");
			SendAll("OnGUI");
		}

		static void SendAll(string message)
		{
			foreach (GameObject obj in scene.ToArray())
				foreach (Component component in obj.GetComponents())
					if (!obj.destroyed)
						Send(component, message);
		}

		internal static void Send(Component component, string message)
		{
			if (!(component is MonoBehaviour))
				return;
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null)
				method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		/// <summary>
		/// Empties the scene and the input, as a new start of the program would.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject obj in scene.ToArray())
				Object.Destroy(obj);
			Input.Reset();
			Application.quitRequested = false;
		}
	}

	public static class Time
	{
		public static float deltaTime = 0.0f;
		public static int frameCount = 0;
	}

	public enum KeyCode
	{
		B,
		D,
		Escape
	}

	public static class Input
	{
		static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return keyFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0.0f;
		}

		/// <summary>
		/// For the host: the key goes down in the next frame.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			keyFrames[key] = Time.frameCount + 1;
		}

		/// <summary>
		/// For the host: the axis keeps this value until it is set again.
		/// </summary>
		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		internal static void Reset()
		{
			keyFrames.Clear();
			axes.Clear();
		}
	}

	public static class Application
	{
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "StuntCar");

		// As in Unity, the folder is there to write in; the host may point it elsewhere.
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(dataPath).FullName; }
			set { dataPath = value; }
		}

		/// <summary>
		/// Set by Quit; the host ends the program when it sees it.
		/// </summary>
		public static bool quitRequested = false;

		public static void Quit()
		{
			quitRequested = true;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class Texture : Object
	{
	}

	public class AudioClip : Object
	{
	}

	/// <summary>
	/// Finds assets in the Resources folder beside the build by their path without the extension.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string leaf = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;

			foreach (string file in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(file) != leaf)
					continue;

				switch (Path.GetExtension(file))
				{
				case ".txt":
				case ".xml":
					return new TextAsset { name = leaf, bytes = File.ReadAllBytes(file) };
				case ".png":
					return new Texture { name = leaf };
				case ".prefab":
					return new GameObject(leaf, false);
				case ".wav":
					return new AudioClip { name = leaf };
				}
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	/// <summary>
	/// Kept in a file under Application.persistentDataPath, written on every change.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = null;
		static string loadedFrom = null;

		static string FileName { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != FileName)
				{
					values = new Dictionary<string, string>();
					loadedFrom = FileName;
					if (File.Exists(FileName))
					{
						foreach (string line in File.ReadAllLines(FileName))
						{
							int split = line.IndexOf('=');
							if (split > 0)
								values[line.Substring(0, split)] = line.Substring(split + 1);
						}
					}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int value;
			return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(FileName, lines);
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public bool isPlaying = false;

		public void Play()
		{
			isPlaying = true;
		}
	}

	/// <summary>
	/// A picture placed on the screen, at a position in fractions of the screen.
	/// </summary>
	public class GUITexture : Component
	{
		public Texture texture;
		public Color color;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class GUI
	{
		public static Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		/// <summary>
		/// What was drawn this frame, with the colour it was drawn in, for the host to read.
		/// </summary>
		public static readonly List<KeyValuePair<Texture, Color>> drawn = new List<KeyValuePair<Texture, Color>>();

		public static void DrawTexture(Rect position, Texture image)
		{
			drawn.Add(new KeyValuePair<Texture, Color>(image, color));
		}
	}
}
