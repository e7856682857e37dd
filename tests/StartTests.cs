/*
 * Starts the game via Play, runs a newline-separated "wait 1" then "show" script, and checks the
 * returned text for expected entries.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartBuildsTheHudAndSlidesInTheFrontMenu()
	{
		Play.Start();
		string shown = Play.Do("wait 1\nshow");

		Assert.Contains("scoreText: Score: 0", shown);
		// After one wait step, the menu should already sit at the origin.
		Assert.Contains("frontMenuPop at (0.00, 0.00)", shown);
		Assert.Contains("buttonAttack: Score Attack", shown);
		Assert.Contains("buttonRace: Locked (12000 points)", shown);
		Assert.Contains("buttonFree: Locked (40 checkpoints)", shown);
	}
}
