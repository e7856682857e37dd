/*
 * Tests the level editors that write Destinations.txt and Collectables.txt in the saved-data
 * folder, the grid of destinations, particle prefab instancing and explosion drift. Each test
 * begins with Play.Start, which gives it an empty data folder of its own. Later, Host.Start
 * restarts the game on that same folder, so a reload reads what the editor wrote. Edits are driven
 * by Play.Do command scripts and checked by reading the saved files line by line.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// Reads a file that the game saved in this test's data folder, one entry per line, so a saved
	/// format can be compared as a whole.
	/// </summary>
	static string[] File(string name)
	{
		return System.IO.File.ReadAllLines(Path.Combine(Application.persistentDataPath, name));
	}

	[Fact]
	public void DestinationEditorAddsAndDeletesPointsInTheFile()
	{
		Play.Start();
		// These switches are set after Play.Start, which clears them, and before Host.Start, so
		// the restarted game runs with them on.
		game.LOCAL_DESTINATIONS = true;
		game.DEBUG_DESTINATIONS = true;
		Host.Start();
		Play.Do("wait 1\nclick buttonAttack\nwait 0.5\nkey D\nwait 2");
		// The data folder is new, so pressing D with no points leaves no file behind.
		Assert.False(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "Destinations.txt")));
		// Jump, Fire2 and Fire3 each add a point at the car's position and rotation. The last
		// field saved differs by button (1, 2 and 0), and so does the barrel colour shown for the
		// point.
		Play.Do("car position 10 5 10\ncar eulerRotation 0 45 0\naxis Jump 1\nwait 1\naxis Jump 0");
		Play.Do("car position 50 5 10\ncar eulerRotation 0 0 0\naxis Fire2 1\nwait 1.5\naxis Fire2 0");
		// No rotation is set here, so the point keeps 0,0,0 from the line before.
		Play.Do("car position 90 5 10\naxis Fire3 1\nwait 2\naxis Fire3 0");

		// Layout: the count, then for each point an Index line, the position, the Euler rotation
		// and that field.
		Assert.Equal(new[] { "3", "Index : 0", "10,5,10", "0,45,0", "1", "Index : 1", "50,5,10", "0,0,0", "2", "Index : 2", "90,5,10", "0,0,0", "0" }, File("Destinations.txt"));
		string shown = Play.Do("show");
		Assert.Contains("BarrelYellow(Clone) at (10.0, 5.0, 10.0)", shown);
		Assert.Contains("BarrelRed(Clone) at (50.0, 5.0, 10.0)", shown);
		Assert.Contains("BarrelBlue(Clone) at (90.0, 5.0, 10.0)", shown);

		// From (45,0,0) the point at (50,5,10) is about 12 away, against about 37 and 47 for the
		// others, and it is the one D removes. The rest keep their Index labels 0 and 2, and the
		// count drops to 2.
		Play.Do("wait 2\ncar position 45 0 0\nkey D\nwait 2");
		Assert.Equal(new[] { "2", "Index : 0", "10,5,10", "0,45,0", "1", "Index : 2", "90,5,10", "0,0,0", "0" }, File("Destinations.txt"));

		// Restarting on the same folder reloads the file into a packed array, so index 1 now holds
		// (90,5,10).
		Host.Start();
		Assert.Equal(new Vector3(90.0f, 5.0f, 10.0f), game.dest.destPositions[1]);
		PlayerPrefs.SetInt("Challenge_Unlocked", 1);
		Play.Do("wait 1\nclick buttonRace\nwait 0.5");
		// The race begins two units above the point saved with field 1, with point 1 as the next
		// checkpoint.
		Assert.Equal(new Vector3(10.0f, 7.0f, 10.0f), GameControlManager.carValues.position);
		Assert.Equal(1, game.dest.checkPointIdx);
	}

	[Fact]
	public void BarrelEditorAddsAndDeletesBarrelsWithoutPickingThemUp()
	{
		Play.Start();
		game.LOCAL_COLLECABLES = true;
		Host.Start();
		Play.Do("wait 1\nclick buttonAttack\nwait 0.5\nkey D\nwait 2.1");
		Assert.False(System.IO.File.Exists(Path.Combine(Application.persistentDataPath, "Collectables.txt")));
		// Key B drops a barrel at the car, and the two-second waits separate the presses.
		Play.Do("car position 10 5 10\ncar eulerRotation 0 0 0\nkey B\nwait 2.1\ncar position 60 5 10\nkey B\nwait 2.1");

		Assert.Equal(new[] { "2", "Index : 0", "10,5,10", "0,0,0", "0", "Index : 1", "60,5,10", "0,0,0", "0" }, File("Collectables.txt"));
		// The car sits right on the first barrel, yet nothing is counted as found and nothing
		// explodes.
		Assert.Equal(0, game.collect.collectablesFound);
		Assert.Equal(0, GameControlManager.Explode);

		// D at (15,5,10) removes the barrel 5 away rather than the one 45 away, and the remaining
		// barrel moves to index 0.
		Play.Do("car position 15 5 10\nkey D\nwait 0.1");
		Assert.Equal(new[] { "1", "Index : 1", "60,5,10", "0,0,0", "0" }, File("Collectables.txt"));
		Assert.Equal(new Vector3(60.0f, 5.0f, 10.0f), game.collect.collectPositions[0]);
	}

	[Fact]
	public void GridHasFiftyByFiftyPoints()
	{
		Play.Start();
		// Fifty rows of fifty points, 100 apart, at height 50. Index 157 is row 3, column 7,
		// giving (300,50,700), and index 2499 is row 49, column 49, giving (4900,50,4900).
		game.dest.SetupGridDests();

		Assert.Equal(2500, game.dest.destPositions.Length);
		Assert.Equal(new Vector3(300.0f, 50.0f, 700.0f), game.dest.destPositions[50 * 3 + 7]);
		Assert.Equal(new Vector3(4900.0f, 50.0f, 4900.0f), game.dest.destPositions[2499]);
	}

	[Theory]
	[InlineData(ParticleSystemType.ShipBackBooster, "NewBackBooster(Clone)")]
	[InlineData(ParticleSystemType.ShipFrontBooster, "NewFrontBooster(Clone)")]
	[InlineData(ParticleSystemType.ShipSideBoosterLeft, "NewLeftBooster(Clone)")]
	[InlineData(ParticleSystemType.ShipSideBoosterRight, "NewRightBooster(Clone)")]
	[InlineData(ParticleSystemType.Sun, "HabitablePlanets(Clone)")]
	public void ParticleSystemsAreNewInstancesOfTheirPrefabs(ParticleSystemType type, string name)
	{
		Play.Start();
		// Create gives an object named after its prefab plus (Clone) and adds it to the scene, and
		// a second call returns a different object.
		GameObject first = ParticleSystemCreator.Create(type);

		Assert.Equal(name, first.name);
		Assert.NotSame(first, ParticleSystemCreator.Create(type));
		Assert.Contains(first, EngineLoop.scene);
	}

	[Fact]
	public void ParticleSystemIsNullWithoutItsPrefab()
	{
		Play.Start();
		string prefab = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Particles", "NewBackBooster.prefab");
		// The prefab is renamed away and put back in finally, so later tests still find it even
		// when the assertion fails.
		System.IO.File.Move(prefab, prefab + ".gone");
		try
		{
			Assert.Null(ParticleSystemCreator.Create(ParticleSystemType.ShipBackBooster));
		}
		finally
		{
			System.IO.File.Move(prefab + ".gone", prefab);
		}
	}

	[Fact]
	public void ExplosionsDriftWithTheirVelocity()
	{
		Play.Start();
		// One second at velocity (3,0,-6) from (1,2,3) should end at (4,2,-3), checked to three
		// decimals.
		GameObject explosion = Explosion.Create(new Vector3(1.0f, 2.0f, 3.0f), new Vector3(3.0f, 0.0f, -6.0f), Explosion.Type.Medium);
		Play.Do("wait 1");

		Assert.Equal(4.0f, explosion.transform.position.x, 3);
		Assert.Equal(2.0f, explosion.transform.position.y, 3);
		Assert.Equal(-3.0f, explosion.transform.position.z, 3);
	}
}
