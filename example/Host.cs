// The host program: it does Unity's part for the game. It makes the game behaviour as Unity would,
// then takes one command a line, as a player's touches and keys and as the car's physics:
//   wait SECONDS          run frames of 1/30 s
//   click BUTTON          touch a button in the next frame; a path of names joined by "/", each
//                         found inside the one before it, picks one of several of that name
//   key KEYCODE           press a key in the next frame
//   axis NAME VALUE       hold an input axis at a value
//   car FIELD VALUE...    set a field of GameControlManager.carValues (three numbers for a vector)
//   show                  print the UI, the car, the scene's objects and what was drawn
// Application.Quit ends it. Each argument names a switch of the game to turn on first, such as
// LOCAL_DESTINATIONS.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Host
{
	public const float FRAME_TIME = 1.0f / 30.0f;

	public static void Main(string[] args)
	{
		foreach (string flag in args)
			typeof(game).GetField(flag).SetValue(null, true);
		Start();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			Console.Write(Do(line));
	}

	/// <summary>
	/// A new start of the game, as Unity gives it: an empty scene with the game behaviour in it.
	/// </summary>
	public static void Start()
	{
		EngineLoop.Reset();
		new GameObject("game").AddComponent<game>();
	}

	/// <summary>
	/// Carries out one command and returns what it prints.
	/// </summary>
	public static string Do(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return string.Empty;

		switch (words[0])
		{
		case "wait":
			int frames = (int)Math.Round(Number(words[1]) / FRAME_TIME);
			for (int i = 0; i < frames && !Application.quitRequested; ++i)
				EngineLoop.RunFrame(FRAME_TIME);
			return string.Empty;
		case "click":
			// A path of names, each found inside the one before it, as in option_1/opt_minus_button.
			string[] path = words[1].Split('/');
			Priralin.UIControl parent = game.The.ui;
			for (int i = 0; i < path.Length - 1 && parent != null; ++i)
				parent = parent.FindControl<Priralin.UIControl>(path[i], true);
			Priralin.UIControl_Button button = parent == null ? null : parent.FindControl<Priralin.UIControl_Button>(path[path.Length - 1], true);
			if (button == null)
				return "no button " + words[1] + "\n";
			button.Press();
			EngineLoop.RunFrame(FRAME_TIME);
			return string.Empty;
		case "key":
			Input.PressKey(Enum.Parse<KeyCode>(words[1]));
			EngineLoop.RunFrame(FRAME_TIME);
			return string.Empty;
		case "axis":
			Input.SetAxis(words[1], Number(words[2]));
			return string.Empty;
		case "car":
			FieldInfo field = typeof(GameControlManager.CarValues).GetField(words[1]);
			if (field == null)
				return "no car field " + words[1] + "\n";
			object value;
			if (field.FieldType == typeof(Vector3))
				value = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
			else
				value = Convert.ChangeType(words[2], field.FieldType, CultureInfo.InvariantCulture);
			field.SetValue(GameControlManager.carValues, value);
			return string.Empty;
		case "show":
			return Show();
		}
		return "unknown command " + words[0] + "\n";
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static string Show()
	{
		StringWriter output = new StringWriter();
		output.WriteLine("ui");
		foreach (Priralin.UIControl control in game.The.ui.children)
		{
			output.WriteLine("\t" + control.name + " at " + control.position);
			ShowControls(output, control, "\t\t");
		}

		output.WriteLine("car");
		foreach (FieldInfo field in typeof(GameControlManager.CarValues).GetFields())
			output.WriteLine("\t" + field.Name + " " + field.GetValue(GameControlManager.carValues));
		output.WriteLine("\tExplode " + GameControlManager.Explode + ", Paused " + GameControlManager.Paused + ", Reset " + GameControlManager.Reset + ", Restart " + GameControlManager.Restart);

		output.WriteLine("scene");
		foreach (GameObject obj in EngineLoop.scene)
		{
			string line = "\t" + obj.name + " at " + obj.transform.position;
			GUITexture sprite = obj.GetComponent<GUITexture>();
			if (sprite != null)
				line += ", sprite " + sprite.color;
			AudioSource sound = obj.GetComponent<AudioSource>();
			if (sound != null && sound.isPlaying)
				line += ", playing " + sound.clip.name + " at volume " + sound.volume.ToString("0.00", CultureInfo.InvariantCulture);
			output.WriteLine(line);
		}

		foreach (var drawn in GUI.drawn)
			output.WriteLine("screen " + drawn.Key.name + " " + drawn.Value);
		return output.ToString();
	}

	static void ShowControls(StringWriter output, Priralin.UIControl parent, string indent)
	{
		foreach (Priralin.UIControl control in parent.children)
		{
			if (control is Priralin.UIControl_Label)
				output.WriteLine(indent + (control.name.Length > 0 ? control.name + ": " : string.Empty) + ((Priralin.UIControl_Label)control).text);
			else if (control is Priralin.UIControl_Button)
				output.WriteLine(indent + control.name + ": " + Caption(control));
			else
			{
				output.WriteLine(indent + control.name);
				ShowControls(output, control, indent + "\t");
			}
		}
	}

	static string Caption(Priralin.UIControl button)
	{
		string caption = string.Empty;
		foreach (Priralin.UIControl child in button.children)
			if (child is Priralin.UIControl_Label)
				caption += ((Priralin.UIControl_Label)child).text;
		return caption;
	}
}
