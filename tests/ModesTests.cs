/*
 * Plays the game modes through the front menu: Score Attack scoring and clock, the Checkpoint
 * Challenge race, Freeride, barrel pick-ups, the flip button, unlocks and checkpoint choice. Most
 * tests start with Play.StartMode or StartRace and steer the run by setting
 * GameControlManager.carValues, either through car commands or directly. Results are read from HUD
 * labels, slide-in messages and PlayerPrefs. Host.Start alone restarts on the same saved data,
 * whereas Play.Start gives a fresh folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ModesTests
{
	/// <summary>
	/// Puts the car in the air moving forwards at 10. A flight string is appended, and LAND closes
	/// it with a touchdown and a short wait in which the landing is scored.
	/// </summary>
	const string TAKE_OFF = "car offGround true\ncar totalSpeed 10\ncar forwardsSpeed 10\n";
	const string LAND = "\ncar offGround false\nwait 0.1";

	/// <summary>
	/// Position of the checkpoint the race is heading for, which changes once the car reaches it.
	/// </summary>
	static Vector3 CheckPoint()
	{
		return game.dest.destPositions[game.dest.checkPointIdx];
	}

	[Fact]
	public void FrontMenuIgnoresLockedModesAndQuitsOnEscape()
	{
		Play.Start();
		// Race and Freeride are still locked on fresh data, so those clicks leave the front menu
		// up.
		Play.Do("wait 1\nclick buttonRace\nclick buttonFree\nwait 1");
		Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);

		Play.Do("key Escape");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ScoreAttackScoresAJumpAndEndsWithTheBestScore()
	{
		Play.StartMode("buttonAttack");
		Assert.Equal("Score: 0", Play.Label("scoreText"));
		Assert.Equal("Time: 1:29", Play.Label("timeText"));

		Assert.Equal(new List<string> { "Do Crazy Stunts", "To Score Points", "And Get More Time" }, Play.Messages(5));

		Play.Do(TAKE_OFF + "wait 2.05" + LAND);
		// 2.05 s in the air scores 400.
		Assert.Equal("Score: 400", Play.Label("scoreText"));
		Assert.Equal(new List<string> { "Big Air +400", "Best Ever AirTime!", "Tilt The Screen To Steer" }, Play.Messages(4));

		// Time Low! appears within the next 80 s, and 10 s more runs the clock out.
		Assert.Contains("Time Low!", Play.Messages(80));
		Play.Do("wait 10");
		Assert.Equal("400 Points", Play.Label("overLine1"));
		Assert.Equal("Best Ever Score!!", Play.Label("overLine2"));
		Assert.Equal(400, PlayerPrefs.GetInt("BestAttackScore"));
		// Best_Air is kept in tenths of a second, so the 2.05 s flight saves as 20, just as the
		// stats screen shows 42 as 4.2.
		Assert.Equal(20, PlayerPrefs.GetInt("Best_Air"));
	}

	[Fact]
	public void GameOverWaitsForTheCarToLand()
	{
		Play.StartMode("buttonAttack");
		// 95 s is past the end of the clock, but no popup appears while the car is off the ground.
		Play.Do("car offGround true\nwait 95");
		Assert.Null(game.mainScreen.mainPopup);

		Play.Do(LAND);
		Assert.IsType<GameOverPop>(game.mainScreen.mainPopup);
	}

	// Each trick is the first of a new run, so the best trick saved is this one.
	[Theory]
	[InlineData("wait 2.05", "Big Air +400")]
	[InlineData("wait 7.05", "Awesome Air +2450")]
	[InlineData("wait 1.05\ncar forwardsSpeed -10\nwait 1", "Big Spinning Air +1000")]
	[InlineData("car uprightLevel -1\nwait 1.05\ncar forwardsSpeed -10\nwait 1", "Big Crazy Air +1200")]
	[InlineData("car uprightLevel -1\nwait 2.05", "Big Twisting Air +800")]
	[InlineData("car forwardsSpeed -10\nwait 2.05", "Big Backwards Air +800")]
	[InlineData("car wheelsOnGround 0\nwait 2.05", "Big Air Smash +280")]
	[InlineData("wait 0.6\ncar position 300 20 0\nwait 1.45", "Big Air Chain +400")]
	public void AirTricksAreNamedAndScored(string flight, string trick)
	{
		Play.StartMode("buttonAttack");
		Play.Do(TAKE_OFF + flight + LAND);

		// Saved names end with a space, so joining name, plus sign and score gives forms such as
		// Big Air +400.
		Assert.Equal(trick, PlayerPrefs.GetString("Best_Trick_Name") + "+" + PlayerPrefs.GetInt("Best_Trick_Score"));
	}

	[Fact]
	public void LandingSoonAfterABarrelIsAnExplosionTrick()
	{
		Play.StartMode("buttonAttack");
		Play.Do("car position 300 20 0\nwait 0.1\n" + TAKE_OFF + "wait 2.05" + LAND);

		// Any of the four trick words may be used, so the pattern accepts each one.
		Assert.Matches("^Big Air (Boom|Bang|Rocket|Expolosion) \\+160$", PlayerPrefs.GetString("Best_Trick_Name") + "+" + PlayerPrefs.GetInt("Best_Trick_Score"));
	}

	[Fact]
	public void JumpsAddTimeForTheirPoints()
	{
		Play.StartMode("buttonAttack");
		Play.Do("wait 10");
		float before = game.mainScreen.time;
		// Roughly 400 × 0.02 × 0.886 ≈ 7.1 s is added, less about 2.15 s that run off during the
		// flight and the landing wait, giving about 4.9 s net.
		Play.Do(TAKE_OFF + "wait 2.05" + LAND);

		// 400 points at about 0.02 * 0.99^12 seconds a point.
		Assert.InRange(game.mainScreen.time - before, 4.5f, 7.0f);
	}

	[Fact]
	public void SkidsAreScoredAndTheBestSaved()
	{
		Play.StartMode("buttonAttack");
		// 1.25 s of skidding scores 144 and saves Best_Skid as 12 tenths.
		Play.Do("car skidding true\nwait 1.25\ncar skidding false\nwait 0.1");

		Assert.Equal("Score: 144", Play.Label("scoreText"));
		Assert.Contains("Big Skid +144", Play.Messages(9));
		Assert.Equal(12, PlayerPrefs.GetInt("Best_Skid"));
	}

	[Fact]
	public void ScoreAttackUnlocksCheckpointChallenge()
	{
		Play.StartMode("buttonAttack");
		// Ten seconds upside down and then ten backwards earns enough for the unlock, which needs
		// a best of at least 12000.
		Play.Do(TAKE_OFF + "car uprightLevel -1\nwait 10\ncar forwardsSpeed -10\nwait 10" + LAND);
		Assert.Contains("New Gamemode Unlocked!", Play.Messages(12));

		// Escape pauses and Exit returns to the menu, where the race button now shows its mode
		// name.
		Play.Do("key Escape\nwait 1\nclick buttonExit\nwait 1.5");
		Assert.Contains("buttonRace: Checkpoint Challenge", Play.Do("show"));
		Play.Do("click buttonRace\nwait 0.5");
		Assert.Equal(MainScreen.GAMETYPE_RACE, game.mainScreen.gameType);
	}

	/// <summary>
	/// Unlocks the race through PlayerPrefs on fresh data, then starts it from the menu once the
	/// menu has slid in.
	/// </summary>
	static void StartRace()
	{
		Play.Start();
		PlayerPrefs.SetInt("Challenge_Unlocked", 1);
		Play.Do("wait 1\nclick buttonRace\nwait 0.5");
	}

	[Fact]
	public void CheckpointChallengeStartsOnAStartPointAndScoresCheckpoints()
	{
		StartRace();
		int start = game.dest.previousPointIdx;
		// The race starts on a point flagged FLAG_START, with the car two units above it.
		Assert.True((game.dest.destFlags[start] & Destinations.FLAG_START) > 0);
		Assert.Equal(game.dest.destPositions[start] + new Vector3(0.0f, 2.0f, 0.0f), GameControlManager.carValues.position);
		string shown = Play.Do("show");
		Assert.Contains("hexa.gengon(Clone) at " + CheckPoint(), shown);
		Assert.Contains("heightText: Check: 0", shown);

		Vector3 first = CheckPoint();
		float time = game.mainScreen.time;
		// Reaching the checkpoint scores 200, counts 1, adds time, picks a new checkpoint and
		// plays Sfx1 at volume 0.30.
		Play.MoveCarTo(first);
		Assert.Equal("Score: 200", Play.Label("scoreText"));
		Assert.Equal("Check: 1", Play.Label("heightText"));
		Assert.True(game.mainScreen.time > time);
		Assert.NotEqual(first, CheckPoint());
		Assert.Contains("SoundManager at (0.0, 0.0, 0.0), playing Sfx1 at volume 0.30", Play.Do("show"));

		// 70 s more runs the race clock out, and the game-over lines show this run's bests.
		Play.Do("car offGround false\nwait 70");
		Assert.Equal("Best Score: 200", Play.Label("overLine1"));
		Assert.Equal("Best Checkpoints: 1", Play.Label("overLine2"));
	}

	[Fact]
	public void ArrowsShowTheSideOfTheCheckpoint()
	{
		StartRace();
		Vector3 ahead = CheckPoint() - GameControlManager.carValues.position;
		// Yaw that faces the checkpoint in Unity's frame, atan2(x, z) in degrees, so a checkpoint
		// straight along +X gives 90.
		float heading = (float)(System.Math.Atan2(ahead.x, ahead.z) * 180.0 / System.Math.PI);

		// Turning 90 further puts the checkpoint on the car's left. With the checkpoint along +X
		// the car faces -Z, whose left is +X. The left arrow fades to 0.7 and the right one to 0.
		Play.Do("car eulerRotation 0 " + (heading + 90.0f) + " 0\nwait 1");
		Assert.Equal(0.7f, game.mainScreen.leftArrow.currentAlpha, 3);
		Assert.Equal(0.0f, game.mainScreen.rightArrow.currentAlpha, 3);

		Play.Do("car eulerRotation 0 " + (heading - 90.0f) + " 0\nwait 1");
		Assert.Equal(0.0f, game.mainScreen.leftArrow.currentAlpha, 3);
		Assert.Equal(0.7f, game.mainScreen.rightArrow.currentAlpha, 3);
	}

	[Fact]
	public void FortyCheckpointsUnlockFreeride()
	{
		StartRace();
		// Forty checkpoints is the Freeride threshold that UnlocksFollowTheSavedBests also checks.
		for (int i = 0; i < 40; ++i)
			Play.MoveCarTo(CheckPoint());

		Assert.Contains("New Gamemode Unlocked!", Play.Messages(12));
		Assert.True(PlayerPrefs.GetInt("Freeride_Unlocked") > 0);
	}

	[Fact]
	public void FreerideHasNoClockAndShowsTheSavedBest()
	{
		Play.Start();
		PlayerPrefs.SetInt("Freeride_Unlocked", 1);
		PlayerPrefs.SetInt("Freeride_Score", 500);
		// Freeride has no clock, so 100 s bring no game over, and the 144 skid adds to the saved
		// 500, making 644.
		Play.Do("wait 1\nclick buttonFree\nwait 0.5\ncar skidding true\nwait 1.25\ncar skidding false\nwait 100");

		Assert.Null(game.mainScreen.mainPopup);
		Assert.Equal("   Total Score", Play.Label("scoreText"));
		Assert.Equal("644", Play.Label("timeText"));
		Assert.Equal(644, PlayerPrefs.GetInt("Freeride_Score"));
	}

	[Fact]
	public void BarrelsAreFoundOnceAndKept()
	{
		Play.StartMode("buttonAttack");
		// (298,20,4) is about 4.5 units from the barrel at (300,20,0), which is close enough to
		// pick it up.
		Play.MoveCarTo(new Vector3(298.0f, 20.0f, 4.0f));

		string shown = Play.Do("show");
		Assert.DoesNotContain("BarrelRed(Clone) at (300.0, 20.0, 0.0)", shown);
		Assert.Contains("ExplosionMedium(Clone) at (300.0, 20.0, 0.0)", shown);
		Assert.InRange(GameControlManager.Explode, 1, 7);
		Assert.Contains("Barrels Found: 1/4", Play.Messages(8));

		// Restarting on the same data keeps the found count, and the found barrel is now shown
		// yellow where it was red.
		Host.Start();
		Assert.Equal(1, game.collect.collectablesFound);
		Assert.Contains("BarrelYellow(Clone) at (300.0, 20.0, 0.0)", Play.Do("show"));
	}

	[Fact]
	public void FlipPutsTheCarOnTheLastCheckpointFacingTheNext()
	{
		StartRace();
		Play.MoveCarTo(CheckPoint());
		// lastCheckPos holds the checkpoint just reached, and flip is pressed well away from it.
		Vector3 last = game.dest.lastCheckPos;
		Play.Do("car position 500 0 500\nclick buttonFlip");

		// The car's forward is (0,0,1) turned by its Euler angles. toNext is flattened to the
		// ground, and a dot above 0.999 means within about 2.6 degrees of it.
		Vector3 facing = Quaternion.Euler(GameControlManager.carValues.eulerRotation) * new Vector3(0.0f, 0.0f, 1.0f);
		Vector3 toNext = CheckPoint() - last;
		toNext.y = 0.0f;
		toNext.Normalize();
		Assert.Equal(last, GameControlManager.carValues.position);
		Assert.True(Vector3.Dot(facing, toNext) > 0.999f);
		Assert.True(GameControlManager.Reset);

		// A race started on point 0 has that point for its last checkpoint too.
		Play.Start();
		game.LOCAL_DESTINATIONS = true;
		// Point 0 is saved as the start with yaw 90. Point 1 lies along +X, which is also heading
		// 90 from point 0.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Destinations.txt"), "2\nIndex : 0\n0,20,0\n0,90,0\n1\nIndex : 1\n100,20,0\n0,0,0\n0\n");
		Host.Start();
		PlayerPrefs.SetInt("Challenge_Unlocked", 1);
		// The car is moved off and rolled over, and flip must put it back on point 0.
		Play.Do("wait 1\nclick buttonRace\nwait 0.5\ncar position 40 5 40\ncar eulerRotation 0 0 180\nclick buttonFlip");
		Assert.Equal(new Vector3(0.0f, 20.0f, 0.0f), GameControlManager.carValues.position);
		Assert.Equal(90.0f, GameControlManager.carValues.eulerRotation.y, 3);
	}

	[Fact]
	public void FlipOutsideARaceResetsTheCarWhereItIs()
	{
		Play.StartMode("buttonAttack");
		// Outside a race, flip leaves the car where it is and sets Reset.
		Play.Do("car position 500 0 500\nclick buttonFlip");

		Assert.Equal(new Vector3(500.0f, 0.0f, 500.0f), GameControlManager.carValues.position);
		Assert.True(GameControlManager.Reset);
	}

	[Fact]
	public void GameOverRetriesTheModeOrExitsToTheMenu()
	{
		StartRace();
		// 61 s outlasts the race clock. Retry starts a new race, whose clock reads 0:59 half a
		// second in.
		Play.Do("wait 61\nclick buttonRetry\nwait 0.5");
		Assert.Null(game.mainScreen.mainPopup);
		Assert.Equal(MainScreen.GAMETYPE_RACE, game.mainScreen.gameType);
		Assert.Equal("Time: 0:59", Play.Label("timeText"));

		// Escape on the second game over goes back to the front menu.
		Play.Do("wait 61\nkey Escape\nwait 1");
		Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);
	}

	[Fact]
	public void HintsCarryOnFromTheSavedCount()
	{
		Play.StartMode("buttonAttack");
		Assert.Contains("Tilt The Screen To Steer", Play.Messages(12));
		// HintsDone counts the hints shown, so after Host.Start on the same data the next hint
		// follows.
		Assert.Equal(1, PlayerPrefs.GetInt("HintsDone"));

		Host.Start();
		Play.Do("wait 1\nclick buttonAttack\nwait 0.5");
		Assert.Contains("Press The Screen To Brake", Play.Messages(12));
	}

	[Fact]
	public void UnlocksFollowTheSavedBests()
	{
		Play.Start();
		// One below each threshold (12000 score, 40 checkpoints) keeps both modes locked.
		PlayerPrefs.SetInt("BestAttackScore", 11999);
		PlayerPrefs.SetInt("BestRaceCheckPoints", 39);
		Assert.False(game.mainScreen.IsChallengeUnlocked());
		Assert.False(game.mainScreen.IsFreerideUnlocked());

		PlayerPrefs.SetInt("BestAttackScore", 12000);
		PlayerPrefs.SetInt("BestRaceCheckPoints", 40);
		Assert.True(game.mainScreen.IsChallengeUnlocked());
		Assert.True(game.mainScreen.IsFreerideUnlocked());
	}

	[Fact]
	public void CheckpointsLieAheadThenFollowTheList()
	{
		Play.Start();
		Destinations dest = game.dest;
		dest.checkPointIdx = 4;
		// With index 4 and yaw 210 the choice goes up the list to 5, and from there it follows the
		// list to 6.
		GameControlManager.carValues.eulerRotation = new Vector3(0.0f, 90.0f + 120.0f, 0.0f);
		dest.ChooseNextCheckPoint(dest.destPositions[4]);
		Assert.Equal(5, dest.checkPointIdx);

		dest.ChooseNextCheckPoint(dest.destPositions[5]);
		Assert.Equal(6, dest.checkPointIdx);

		dest.StopRenderCheckPoint();
		dest.checkPointIdx = 4;
		// Turned round by 180 degrees, the choice from 4 goes down to 3 instead.
		GameControlManager.carValues.eulerRotation = new Vector3(0.0f, 90.0f + 120.0f + 180.0f, 0.0f);
		dest.ChooseNextCheckPoint(dest.destPositions[4]);
		Assert.Equal(3, dest.checkPointIdx);
	}

	[Fact]
	public void ChoicePointsPickAnUnvisitedCloseCandidate()
	{
		Play.Start();
		Destinations dest = game.dest;
		// Point 0 is a choice point with two candidates 100 ahead at x ±50 and one 100 behind.
		dest.destPositions = new Vector3[] { Vector3.zero, new Vector3(-50.0f, 0.0f, 100.0f), new Vector3(50.0f, 0.0f, 100.0f), new Vector3(0.0f, 0.0f, -100.0f) };
		dest.destFlags = new int[] { Destinations.FLAG_CHOICE, 0, 0, 0 };
		Vector3 forward = new Vector3(0.0f, 0.0f, 1.0f);

		dest.checkPointIdx = 0;
		dest.ChooseCheckPoint(Vector3.zero, forward);
		int first = dest.checkPointIdx;
		dest.checkPointIdx = 0;
		dest.ChooseCheckPoint(Vector3.zero, forward);

		// Facing +Z, the first pick is 1 or 2, never point 3 behind. The second pick takes the
		// other one, 3 - first, so 1 gives 2 and 2 gives 1.
		Assert.Contains(first, new[] { 1, 2 });
		Assert.Equal(3 - first, dest.checkPointIdx);
	}
}
