/*
 * Keeps a set of barrel collectables read from a text file and spawns one barrel entity per entry,
 * yellow once found and red otherwise. The file holds a count line, then for each entry an index
 * line, two vectors and a flags line. The found bit comes from PlayerPrefs keys built from the
 * entry index, not from the file. When game.LOCAL_COLLECABLES is set, Update edits the file
 * instead: each add or delete rewrites the whole file from the arrays, reloads it and respawns
 * every entity. Otherwise Update collects a barrel the car comes near.
 */
using UnityEngine;
using System;
using System.IO;

public class Collectables
{
	/// <summary>
	/// Bit in collectFlags; LoadCollectables sets or clears it from PlayerPrefs for every entry.
	/// </summary>
	public const int FLAG_FOUND =			(1 << 0);

	//World
	public Vector3[] collectPositions;
	public Vector3[] collectEuler;
	public int[] collectFlags;
	/// <summary>
	/// Parallel to the other arrays; an entry is null while its barrel is not shown, which
	/// CollidedWith uses to ignore a barrel already collected.
	/// </summary>
	public EntityObject[] entities;
	
	/// <summary>
	/// Seconds left before another editing key is accepted.
	/// </summary>
	float pressTimer = 0.0f;
	
	public int collectablesFound = 0;
		
	public Collectables()
	{
		LoadCollectables();
		StartRenderAll();
	}
	
	public void StartRender(int idx)
	{
		// Skipping an existing entity lets StartRenderAll run again without spawning duplicates.
		if (entities[idx] != null)
			return;
		
		if ((collectFlags[idx] & FLAG_FOUND) > 0)
			entities[idx] = new EntityObject("Props/Barrel/BarrelYellow");
		else
			entities[idx] = new EntityObject("Props/Barrel/BarrelRed");
		
		entities[idx].GetTransform().localPosition = collectPositions[idx];
		entities[idx].GetTransform().localEulerAngles = collectEuler[idx];
		entities[idx].GetTransform().localScale = new Vector3(0.6f, 0.6f, 0.6f);
	}
	
	public void StopRender(int idx)
	{
		if (entities[idx] == null)
			return;
		
		// Nulling the slot lets StartRender create it again later.
		entities[idx].Disable();
		entities[idx] = null;
	}
	
	public void StartRenderAll()
	{
		for (int i = 0; i < entities.Length; ++i)
			StartRender(i);
	}
	
	public void StopRenderAll()
	{
		for (int i = 0; i < entities.Length; ++i)
			StopRender(i);
	}
	
	public void LoadCollectables()
	{
		StreamReader reader = null;
		
		if (game.LOCAL_COLLECABLES)
		{
			string filename = Application.persistentDataPath + "/Collectables.txt";
			FileInfo info = new FileInfo(filename);
			if (info != null && info.Exists)
				reader = info.OpenText();
		}
		else
		{
			string filename = "Config/Collectables";
			reader = TextAssetStreamReader.Create(filename);
		}
		
		// With no file the arrays are emptied, so every loop over them does nothing.
		if (reader == null)
		{
			collectPositions = new Vector3[0];
			collectEuler = new Vector3[0];
			collectFlags = new int[0];
			entities = new EntityObject[0];
			return;
		}
		
		string currentLine = reader.ReadLine();
		int numPositions = System.Convert.ToInt32(currentLine);
		collectPositions = new Vector3[numPositions];
		collectEuler = new Vector3[numPositions];
		collectFlags = new int[numPositions];
		entities = new EntityObject[numPositions];
		
		collectablesFound = 0;
		
		for (int i = 0; i < numPositions; ++i)
		{
			// The index line is read and discarded, so its number need not match the entry's
			// position in the file.
			currentLine = reader.ReadLine();
			collectPositions[i] = game.ReadVector3(reader);
			collectEuler[i] = game.ReadVector3(reader);
			currentLine = reader.ReadLine();
			collectFlags[i] = System.Convert.ToInt32(currentLine);
			
			// GetInt returns 0 for a missing key, so a barrel counts as found only after it has
			// been collected; the flag from the file is overridden either way.
			if (PlayerPrefs.GetInt("CollectableFound_" + i) > 0)
			{
				collectFlags[i] |= FLAG_FOUND;
				collectablesFound++;
			}
			else
				collectFlags[i] &= ~FLAG_FOUND;
		}
		
		reader.Close();
		reader.Dispose();
	}
	
	public void SaveAddCollectables(Vector3 pos, Vector3 euler, int flags)
	{
		string filename = Application.persistentDataPath + "/Collectables.txt";
		StreamWriter writer = null;
		FileInfo info = new FileInfo(filename);
		// The file is rebuilt in full from the arrays in memory, so they must hold the current
		// contents before a point is appended.
		if (!info.Exists)
			writer = info.CreateText();
		else
		{
			info.Delete();
			writer = info.CreateText();
		}

		int numPositions = collectPositions.Length;
		
		writer.WriteLine(numPositions + 1);
		for (int i = 0; i < numPositions; ++i)
		{
			// Index lines are written only for readability; the loader skips them.
			writer.WriteLine("Index : " + i);
			game.Write(writer, collectPositions[i]);
			game.Write(writer, collectEuler[i]);
			writer.WriteLine(collectFlags[i]);
		}
		
		writer.WriteLine("Index : " + numPositions);
		game.Write(writer, pos);
		game.Write(writer, euler);
		writer.WriteLine(flags);
		
		writer.Close();
		writer.Dispose();
	}
	
	public void SaveRemoveCollectables(int idx)
	{
		string filename = Application.persistentDataPath + "/Collectables.txt";
		StreamWriter writer = null;
		FileInfo info = new FileInfo(filename);
		if (!info.Exists)
			writer = info.CreateText();
		else
		{
			info.Delete();
			writer = info.CreateText();
		}

		int numPositions = collectPositions.Length;
		
		writer.WriteLine(numPositions - 1);
		for (int i = 0; i < numPositions; ++i)
		{
			// A removed entry leaves a gap in the written index numbers: with three entries and
			// idx 1 the file gets count 2 and the lines "Index : 0" and "Index : 2".
			if (i == idx)
				continue;
			
			writer.WriteLine("Index : " + i);
			game.Write(writer, collectPositions[i]);
			game.Write(writer, collectEuler[i]);
			writer.WriteLine(collectFlags[i]);
		}

		writer.Close();
		writer.Dispose();
	}
	
	public void DeleteNearestTo(Vector3 pos)
	{
		// Linear search; on equal distances the first index wins.
		float bestDist = 1000000000000.0f;
		int bestIdx = -1;
		
		for (int i = 0; i < collectPositions.Length; ++i)
		{
			Vector3 diff = collectPositions[i] - pos;
			float dist = diff.magnitude;
			if (dist < bestDist)
			{
				bestIdx = i;
				bestDist = dist;
			}
		}
		
		// With no barrels there is nothing to delete, and saving would write a count of -1.
		if (bestIdx < 0)
			return;
		
		// Entities are removed before the reload replaces the arrays, since StopRenderAll walks
		// the old entities array.
		StopRenderAll();
		SaveRemoveCollectables(bestIdx);
		LoadCollectables();
		StartRenderAll();
	}

	
	public void CollidedWith(int idx)
	{
		// A null entity means the barrel is not shown, so repeated contact with a spot already
		// collected does nothing.
		if (entities[idx] == null)
			return;
		
		// Only the first find raises the count and shows the progress text; a barrel found in an
		// earlier session still explodes and disappears.
		if ((collectFlags[idx] & FLAG_FOUND) == 0)
		{
			collectablesFound++;
			game.mainScreen.AddTextRequest("Barrels Found: " + collectablesFound + "/" + collectPositions.Length);
			collectFlags[idx] |= FLAG_FOUND;
		}
		
		PlayerPrefs.SetInt("CollectableFound_" + idx, 1);
		
		StopRender(idx); 
		Explosion.Create(collectPositions[idx], new Vector3(0.0f, 0.0f, 0.0f), Explosion.Type.Medium);
		
		// Random.Range with integers excludes the top value, so this is 1 to 7.
		GameControlManager.Explode = UnityEngine.Random.Range(1, 8);
		game.mainScreen.explosionTimer = 0.5f;
		
		if (game.mainScreen.airTime > 0.5f)
			game.mainScreen.chain++; //as well for collectables
	}
	public void CheckCollisions(Vector3 pos)
	{
		for (int i = 0; i < collectPositions.Length; ++i)
		{
			Vector3 diff = collectPositions[i] - pos;
			float sqrMag = diff.sqrMagnitude;
			// Comparing squared distances against 7 squared avoids a square root; the break limits
			// collection to at most one barrel per frame.
			if (sqrMag < (7.0f * 7.0f))
			{
				CollidedWith(i);
				break;
			}
		}
	}
	
	public void Update(float elapsed)
	{
		if (pressTimer > 0.0f)
			pressTimer -= elapsed;
		else if (game.LOCAL_COLLECABLES)
		{
			// GetKeyDown fires only on the frame the key goes down; the two second timer set after
			// an action adds a further pause.
			bool creator = Input.GetKeyDown(KeyCode.B);
			bool destroyer = Input.GetKeyDown(KeyCode.D);
			
			if (creator)
			{
				StopRenderAll();
				SaveAddCollectables(GameControlManager.carValues.position, GameControlManager.carValues.eulerRotation, 0);
				LoadCollectables();
				StartRenderAll();
				pressTimer = 2;
			}
			else if (destroyer)
			{
				DeleteNearestTo(GameControlManager.carValues.position);
				pressTimer = 2;
			}
		}
		
		// Collisions are checked only outside editing mode, so barrels cannot be collected while
		// they are being placed.
		if (!game.LOCAL_COLLECABLES)
			CheckCollisions(GameControlManager.carValues.position);
	}
}
