using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh, with saved data of its own, and drives it with the example's commands.
/// </summary>
public static class Play
{
	public static void Start()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "stuntcar-tests", Guid.NewGuid().ToString());
		game.LOCAL_COLLECABLES = false;
		game.LOCAL_DESTINATIONS = false;
		game.DEBUG_DESTINATIONS = false;
		GameControlManager.carValues = new GameControlManager.CarValues();
		GameControlManager.Explode = 0;
		GameControlManager.Reset = false;
		Host.Start();
	}

	/// <summary>
	/// Starts the game and picks a mode from the front menu once it has slid in.
	/// </summary>
	public static void StartMode(string button)
	{
		Start();
		Do("wait 1\nclick " + button + "\nwait 0.5");
	}

	public static string Do(string commands)
	{
		string output = string.Empty;
		foreach (string line in commands.Split('\n'))
			output += Host.Do(line);
		return output;
	}

	public static string Label(string name)
	{
		return game.The.ui.FindControl<Priralin.UIControl_Label>(name, true).text;
	}

	/// <summary>
	/// Runs frames for that long and returns each message that slid in, in order.
	/// </summary>
	public static List<string> Messages(float seconds)
	{
		List<string> seen = new List<string>();
		for (int i = 0; i < seconds * 30; ++i)
		{
			EngineLoop.RunFrame(Host.FRAME_TIME);
			Priralin.UIControl_Label label = game.The.ui.FindControl<Priralin.UIControl_Label>("slideLabel", true);
			if (label != null && (seen.Count == 0 || seen[seen.Count - 1] != label.text))
				seen.Add(label.text);
		}
		return seen;
	}

	public static void MoveCarTo(Vector3 position)
	{
		GameControlManager.carValues.position = position;
		Do("wait 0.1");
	}
}
