/*
 * Keeps a file-backed list of route points, each a position, rotation and flags, and makes one at
 * a time the active checkpoint, shown by a single tall marker entity. The file has a count line,
 * then for each point an index line, two vectors and a flags line. ChooseNextCheckPoint finds a
 * heading, then steps on along the index order, picks at random among close top scorers at a
 * CHOICE point, or takes the single best point; each path ends in SelectIdx. With
 * game.DEBUG_DESTINATIONS points are drawn as barrels, and with game.LOCAL_DESTINATIONS Update
 * adds or deletes points by rewriting the file.
 */
using UnityEngine;
using System;
using System.IO;

public class Destinations
{
	/// <summary>
	/// START and CHOICE are set when a point is placed; VISITED is set by SelectIdx at run time.
	/// </summary>
	public const int FLAG_START =			(1 << 0);
	public const int FLAG_CHOICE =			(1 << 1);
	public const int FLAG_VISITED =			(1 << 2);
	
	/// <summary>
	/// Weights in GetBestIdxs: each unit of distance adds 1 to the score and each unit of (dot + 1)
	/// adds 120, and lower scores are preferred.
	/// </summary>
	public const float CHECKPOINT_DIST_MOD =	1.0f;
	public const float CHECKPOINT_DIR_MOD =		120.0f;
	
	//Where we started from...
	public Vector3 lastCheckPos;

	//World
	public Vector3[] destPositions;
	public Vector3[] destEuler;
	public int[] destFlags;
	public EntityObject[] entities;

	//Render
	public EntityObject checkEntity;
	
	/// <summary>
	/// Seconds left before another editing input is accepted.
	/// </summary>
	float pressTimer = 0.0f;
	
	/// <summary>
	/// -1 means no checkpoint; SelectIdx shifts the current value into previousPointIdx, and
	/// StopRenderCheckPoint sets both back to -1.
	/// </summary>
	public int checkPointIdx = -1;
	public int previousPointIdx = -1;
	
	public Destinations()
	{
		LoadDestinations();
		StartRenderAll();
	}

	/// <summary>
	/// Fills a 50 by 50 grid of points 100 units apart at height 50, with entry i, j at index
	/// 50*i+j, so i=2, j=3 is index 103 at (200, 50, 300). Flags stay zero and no entities are
	/// created.
	/// </summary>
	public void SetupGridDests()
	{
		int size = 50;
		int size2 = size * size;
		float space = 100.0f;
		destPositions = new Vector3[size2];
		destEuler = new Vector3[size2];
		destFlags = new int[size2];
		entities = new EntityObject[size2];
		
		for (int i = 0; i < size; ++i)
		{
			for (int j = 0; j < size; ++j)
			{
				destPositions[size * i + j] = new Vector3(i * space, 50.0f, j * space);
				destEuler[size * i + j] = new Vector3(0.0f, 0.0f, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// START wins over CHOICE when both bits are set: yellow for a start point, red for a choice
	/// point, blue otherwise.
	/// </summary>
	public void StartRender(int idx)
	{
		//Do different renders of entities based upon flags
		if ((destFlags[idx] & FLAG_START) > 0)
			entities[idx] = new EntityObject("Props/Barrel/BarrelYellow");
		else if ((destFlags[idx] & FLAG_CHOICE) > 0)
			entities[idx] = new EntityObject("Props/Barrel/BarrelRed");
		else
			entities[idx] = new EntityObject("Props/Barrel/BarrelBlue");
		
		entities[idx].GetTransform().localPosition = destPositions[idx];
		entities[idx].GetTransform().localEulerAngles = destEuler[idx];
		// Tall thin barrels, unlike the collectable scale.
		entities[idx].GetTransform().localScale = new Vector3(0.3f, 3.0f, 0.3f);
	}
	
	public void StopRender(int idx)
	{
		if (entities[idx] == null)
			return;
		
		entities[idx].Disable();
		entities[idx] = null;
	}
	
	public void StartRenderAll()
	{
		// Points are drawn only in debug mode, while StopRenderAll still runs in every mode
		// because StopRender ignores empty slots.
		if (!game.DEBUG_DESTINATIONS)
			return;
		
		for (int i = 0; i < entities.Length; ++i)
			StartRender(i);
	}
	
	public void StopRenderAll()
	{
		for (int i = 0; i < entities.Length; ++i)
			StopRender(i);
	}
	
	public void LoadDestinations()
	{
		StreamReader reader = null;
		
		if (game.LOCAL_DESTINATIONS)
		{
			string filename = Application.persistentDataPath + "/Destinations.txt";
			FileInfo info = new FileInfo(filename);
			if (info != null && info.Exists)
				reader = info.OpenText();
		}
		else
		{
			string filename = "Config/Destinations";
			reader = TextAssetStreamReader.Create(filename);
		}
		
		// With empty arrays every selection search finds nothing, so SelectIdx receives -1 and
		// leaves the state unchanged.
		if (reader == null)
		{
			destPositions = new Vector3[0];
			destEuler = new Vector3[0];
			destFlags = new int[0];
			entities = new EntityObject[0];
			return;
		}
		
		string currentLine = reader.ReadLine();
		int numPositions = System.Convert.ToInt32(currentLine);
		destPositions = new Vector3[numPositions];
		destEuler = new Vector3[numPositions];
		destFlags = new int[numPositions];
		entities = new EntityObject[numPositions];
		
		for (int i = 0; i < numPositions; ++i)
		{
			currentLine = reader.ReadLine();
			destPositions[i] = game.ReadVector3(reader);
			destEuler[i] = game.ReadVector3(reader);
			currentLine = reader.ReadLine();
			// Flags are taken as written; no bit is reset while loading.
			destFlags[i] = System.Convert.ToInt32(currentLine);
		}
		
		reader.Close();
		reader.Dispose();
	}
	
	public void SaveAddDestinations(Vector3 pos, Vector3 euler, int flags)
	{
		string filename = Application.persistentDataPath + "/Destinations.txt";
		StreamWriter writer = null;
		FileInfo info = new FileInfo(filename);
		if (!info.Exists)
			writer = info.CreateText();
		else
		{
			info.Delete();
			writer = info.CreateText();
		}

		int numPositions = destPositions.Length;
		
		// The count goes up by one for the appended point, which is written last with the passed
		// flags.
		writer.WriteLine(numPositions + 1);
		for (int i = 0; i < numPositions; ++i)
		{
			writer.WriteLine("Index : " + i);
			game.Write(writer, destPositions[i]);
			game.Write(writer, destEuler[i]);
			writer.WriteLine(destFlags[i]);
		}
		
		writer.WriteLine("Index : " + numPositions);
		game.Write(writer, pos);
		game.Write(writer, euler);
		writer.WriteLine(flags);
		
		writer.Close();
		writer.Dispose();
	}

	public void SaveRemoveDestinations(int idx)
	{
		string filename = Application.persistentDataPath + "/Destinations.txt";
		StreamWriter writer = null;
		FileInfo info = new FileInfo(filename);
		if (!info.Exists)
			writer = info.CreateText();
		else
		{
			info.Delete();
			writer = info.CreateText();
		}

		int numPositions = destPositions.Length;
		
		writer.WriteLine(numPositions - 1);
		for (int i = 0; i < numPositions; ++i)
		{
			if (i == idx)
				continue;
			
			writer.WriteLine("Index : " + i);
			game.Write(writer, destPositions[i]);
			game.Write(writer, destEuler[i]);
			writer.WriteLine(destFlags[i]);
		}

		writer.Close();
		writer.Dispose();
	}
	
	public void ChooseNextCheckPoint(Vector3 position)
	{
		//Find the vector3 of our direction
		Vector3 forward = new Vector3(0.0f, 0.0f, 1.0f);
		// The car's rotation turns the +Z axis into its facing; this is used only while there is
		// no previous checkpoint.
		Quaternion rotation = Quaternion.Euler(GameControlManager.carValues.eulerRotation);
		
		forward = rotation * forward;
		if (previousPointIdx >= 0)
		{
			// After the first pick the heading is the movement since the last call, e.g. from
			// (0,0,0) to (30,0,40) gives (0.6,0,0.8) after normalizing.
			forward = position - lastCheckPos;
		}
		lastCheckPos = position;
		// Unity's Normalize gives zero for a vector too short to normalize, which makes every
		// direction term in GetBestIdxs 0.
		forward.Normalize();
		
		if (checkPointIdx >= 0)
		{
			//We selected a choice, so go with it, regardless of position
			//can add the last in a line thing in here if we want
			if ((destFlags[checkPointIdx] & FLAG_CHOICE) > 0)
			{
				//Selct the right checkpoint idx in here
				ChooseCheckPoint(position, forward);
				return;
			}
			 //Hopefully not the one before... or after...
			else if (previousPointIdx >= 0)
			{
				// Two adjacent indices are treated as a line of points and the same step is taken
				// again: previous 4 and current 5 give 6, and previous 5 and current 4 give 3.
				if (previousPointIdx == (checkPointIdx - 1) || previousPointIdx == (checkPointIdx + 1))
				{
					int offset = checkPointIdx - previousPointIdx;
					int newVal = checkPointIdx + offset;
					
					// Past either end of the array it falls through to SelectBestCheckPoint.
					if (newVal >= 0 && newVal < destPositions.Length)
					{
						SelectIdx(newVal);
						return;
					}
				}
			}
		}

		SelectBestCheckPoint(position, forward);
	}
	
	public int[] GetBestIdxs(int numScores, Vector3 position, Vector3 forwardsDirection, float cutoff = 10000000000.0f)
	{
		// Kept sorted lowest first; slots start at 1,000,000, so only scores under that can fill a
		// slot and unfilled slots stay -1.
		float[] maxes = new float[numScores];
		int[] chosen = new int[numScores];
		for (int i = 0; i < numScores; ++i)
		{
			maxes[i] = 1000000.0f;
			chosen[i] = -1;
		}
		
		//Find the best scores among the destinations
		for (int i = 0; i < destPositions.Length; ++i)
		{
			// The current checkpoint is never offered again.
			if (i == checkPointIdx)
				continue;
			
			//Distance score thing....
			Vector3 diff = destPositions[i] - position;
			float distance = diff.magnitude;
			diff.Normalize();

			//Direction score thing???
			float direction = Vector3.Dot(-diff, forwardsDirection);

			// diff points from the car to the point, so the dot is -1 for a point straight ahead
			// and +1 for one straight behind. At 100 units the score is 100 ahead, 220 to the
			// side, and (100 + 240) * 2 = 680 behind.
			float score = CHECKPOINT_DIST_MOD * distance + CHECKPOINT_DIR_MOD * (direction + 1.0f);
			if (direction > 0.0f)
				score *= 2.0f;
			
			//Fit score
			for (int j = 0; j < numScores; ++j)
			{
				// Sorted insertion: with maxes 50, 80, 1000000 a score of 60 lands at j=1, the
				// later entries shift down and the last drops out, giving 50, 60, 80.
				if (score < maxes[j])
				{
					//push down bottom ones
					for (int k = numScores - 1; k > j; --k)
					{
						maxes[k] = maxes[k -1];
						chosen[k] = chosen[k -1];
					}
					
					maxes[j] = score;
					chosen[j] = i;
					break;
				}
			}
		}
		
		//Shortest distance cutoff if we have no distance
		for (int i = 1; i < numScores; ++i)
		{
			// Drops candidates whose score is more than cutoff times the best; 1.3 means within
			// 30 percent.
			if (maxes[i] > (maxes[0] * cutoff))
				chosen[i] = -1;
		}
		
		// Entries may be -1 where fewer candidates existed or the cutoff removed them.
		return chosen;
	}

	public void SelectIdx(int idx)
	{
		// A -1 from a failed search leaves the current checkpoint, the previous index and the
		// marker as they were.
		if (idx < 0)
			return;

		previousPointIdx = checkPointIdx;
		checkPointIdx = idx;
		// checkEntity must exist here; only ChooseCheckPoint and SelectBestCheckPoint create it,
		// and checkPointIdx becomes non-negative only through them.
		checkEntity.GetTransform().localPosition = destPositions[checkPointIdx];
		checkEntity.GetTransform().localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		// 13 by 1000 by 13 makes the marker a tall column.
		checkEntity.GetTransform().localScale = new Vector3(13.0f, 1000.0f, 13.0f);
		
		destFlags[checkPointIdx] |= FLAG_VISITED;
	}
	
	public void ChooseCheckPoint(Vector3 position, Vector3 forwardsDirection)
	{
		// VISITED is cleared only when this call is the one that creates the marker.
		if (checkEntity == null)
		{
			checkEntity = new EntityObject("primitives/hexa.gengon");
			
			//Remove visited from all for now
			for (int i = 0; i < destFlags.Length; ++i)
				destFlags[i] &= ~FLAG_VISITED;
		}
		
		int numChoices = 5;
		// Up to five candidates, keeping only those within 1.3 times the best score.
		int[] chosen = GetBestIdxs(numChoices, position, forwardsDirection, 1.3f);
		
		//Find a random choice
		int choiceIdx = -1;
		
		//Did we have a choice???
		int numOptions = 0;
		bool hasUnvisited = false;
		for (int i = 0; i < numChoices; ++i)
		{
			if (chosen[i] >= 0)
			{
				numOptions++;
				if ((destFlags[chosen[i]] & FLAG_VISITED) == 0)
				hasUnvisited = true;
			}
		}
		
		//Remove visited ones if there is an unvisited one left
		if (hasUnvisited)
		{
			// Visited candidates are dropped only when an unvisited one remains; if all are
			// visited they stay eligible, so the route can repeat rather than stop.
			numOptions = 0;
			for (int i = 0; i < numChoices; ++i)
			{
				if (chosen[i] >= 0 && (destFlags[chosen[i]] & FLAG_VISITED) > 0)
					chosen[i] = -1;
				
				if (chosen[i] >= 0)
				numOptions++;
			}
		}
		//Now just loop till we get one, if there is one; with none the current checkpoint stays
		while (choiceIdx < 0 && numOptions > 0)
			choiceIdx = chosen[UnityEngine.Random.Range(0, numChoices)];
		
		if (game.DEBUG_DESTINATIONS)
			game.mainScreen.AddTextRequest("Choices: " + numOptions);
		
		// The loop above retries random slots 0 to 4 until it hits a filled one, which numOptions
		// > 0 guarantees; with no options choiceIdx is still -1 and SelectIdx ignores it.
		SelectIdx(choiceIdx);
	}
	
	public void SelectBestCheckPoint(Vector3 position, Vector3 forwardsDirection)
	{
		if (checkEntity == null)
			checkEntity = new EntityObject("primitives/hexa.gengon");

		// No cutoff applies, so the only -1 result comes when no point other than the current
		// checkpoint scores under 1,000,000.
		int numBest = 1;
		int[] chosen = GetBestIdxs(numBest, position, forwardsDirection);

		//Set check point position to the lowest score
		SelectIdx(chosen[0]);
	}
	
	public void StopRenderCheckPoint()
	{
		if (checkEntity == null)
			return;
		
		checkEntity.Disable();
		checkEntity = null;
		
		// Resetting both indices makes the next ChooseNextCheckPoint use the car's facing and the
		// single best point.
		previousPointIdx = -1;
		checkPointIdx = -1;
	}
	
	public void DeleteNearestTo(Vector3 pos)
	{
		float bestDist = 1000000000000.0f;
		int bestIdx = -1;
		
		for (int i = 0; i < destPositions.Length; ++i)
		{
			Vector3 diff = destPositions[i] - pos;
			float dist = diff.magnitude;
			if (dist < bestDist)
			{
				bestIdx = i;
				bestDist = dist;
			}
		}
		
		// With no points there is nothing to delete, and saving would write a count of -1.
		if (bestIdx < 0)
			return;
		
		// Entities come down before the reload replaces the array they are stored in.
		StopRenderAll();
		SaveRemoveDestinations(bestIdx);
		LoadDestinations();
		StartRenderAll();
	}
	
	public void Update(float elapsed)
	{
		if (pressTimer > 0.0f)
			pressTimer -= elapsed;
		else if (game.LOCAL_DESTINATIONS)
		{
			// Jump adds a START point, Fire2 a CHOICE point and Fire3 a plain one.
			bool createSimple = (Input.GetAxis("Fire3") > 0.5f);
			// GetAxis reports a held value rather than a press, so the two second pressTimer is
			// what stops one held button from adding a point every frame.
			bool createStart = (Input.GetAxis("Jump") > 0.5f);
			bool createChoice = (Input.GetAxis("Fire2") > 0.5f);
			bool destroyer = Input.GetKeyDown(KeyCode.D);
			
			
			// Only one action runs per frame, in the order start, choice, plain, delete.
			if (createStart)
			{
				StopRenderAll();
				SaveAddDestinations(GameControlManager.carValues.position, GameControlManager.carValues.eulerRotation, FLAG_START);
				LoadDestinations();
				StartRenderAll();
				pressTimer = 2;
			}
			else if (createChoice)
			{
				StopRenderAll();
				SaveAddDestinations(GameControlManager.carValues.position, GameControlManager.carValues.eulerRotation, FLAG_CHOICE);
				LoadDestinations();
				StartRenderAll();
				pressTimer = 2;
			}
			else if (createSimple)
			{
				StopRenderAll();
				SaveAddDestinations(GameControlManager.carValues.position, GameControlManager.carValues.eulerRotation, 0);
				LoadDestinations();
				StartRenderAll();
				pressTimer = 2;
			}
			else if (destroyer)
			{
				DeleteNearestTo(GameControlManager.carValues.position);
				pressTimer = 2;
			}
		}
	}
}
