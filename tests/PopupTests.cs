/*
 * Drives the popups: pause and its clock, the options volumes, going back from options, help and
 * stats, the stats lines, ChoicePop answers and the fade to black between runs. Popups slide in
 * and out over frames, so each test waits between clicks and reads game.mainScreen.mainPopup,
 * labels, the show dump or GUI.drawn. Host.Start reloads the same saved data to check that
 * settings persist.
 */
using UnityEngine;
using Xunit;

public class PopupTests
{
	/// <summary>
	/// Records the last answer it receives, and zeros mean no answer has come yet.
	/// </summary>
	class Answer : Messenger
	{
		public int choice = 0;
		public int passParam = 0;

		public override void ChoiceMade(int choice, int passParam)
		{
			this.choice = choice;
			this.passParam = passParam;
		}
	}

	[Fact]
	public void PauseStopsTheClockUntilResumed()
	{
		Play.StartMode("buttonAttack");
		// Escape pauses, and the clock is read once the popup is up; it must not move over the
		// next 2 s.
		Play.Do("key Escape\nwait 0.1");
		float time = game.mainScreen.time;
		Play.Do("wait 2");
		Assert.IsType<PausePop>(game.mainScreen.mainPopup);
		Assert.Equal(time, game.mainScreen.time);

		Play.Do("click buttonResume\nwait 0.5\nwait 1");
		Assert.Null(game.mainScreen.mainPopup);
		// After resuming and a second of play, the clock has run down by at least 0.9 s.
		Assert.True(game.mainScreen.time < time - 0.9f);

		Play.Do("click buttonPause\nwait 1\nclick buttonExit\nwait 0.5");
		Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);
	}

	[Fact]
	public void OptionsKeepTheVolumesInRangeAndSaveThem()
	{
		Play.Start();
		Play.Do("wait 1\nclick buttonOptions\nwait 1");
		Priralin.UIControl music = game.The.ui.FindControl<Priralin.UIControl>("option_0", true);
		Priralin.UIControl engine = game.The.ui.FindControl<Priralin.UIControl>("option_1", true);
		music.FindControl<Priralin.UIControl_Button>("opt_minus_button", true).Press();
		Play.Do("wait 0.1");
		for (int i = 0; i < 12; ++i)
		{
			engine.FindControl<Priralin.UIControl_Button>("opt_minus_button", true).Press();
			Play.Do("wait 0.1");
		}
		// One minus takes music to 9, and twelve presses on engine stop at 0.
		Assert.Equal("9", music.FindControl<Priralin.UIControl_Label>("option_value", true).text);
		Assert.Equal("0", engine.FindControl<Priralin.UIControl_Label>("option_value", true).text);

		music.FindControl<Priralin.UIControl_Button>("opt_plus_button", true).Press();
		Play.Do("wait 0.1");
		music.FindControl<Priralin.UIControl_Button>("opt_plus_button", true).Press();
		Play.Do("wait 0.1");
		// Two pluses from 9 stop at 10.
		Assert.Equal("10", music.FindControl<Priralin.UIControl_Label>("option_value", true).text);

		// Same data folder, so the volumes read back are the saved ones.
		Host.Start();
		Assert.Equal(10, game.MusicVolume);
		Assert.Equal(0, game.EngineVolume);
	}

	[Fact]
	public void MusicVolumeReachesTheMusic()
	{
		Play.StartMode("buttonAttack");
		Play.Do("key Escape\nwait 1\nclick buttonOptions\nwait 1\nclick opt_minus_button\nwait 0.1");

		// Music volume 9 of 10 plays the background music at 0.90.
		Assert.Contains("game at (0.0, 0.0, 0.0), playing Background0 at volume 0.90", Play.Do("show"));
	}

	[Theory]
	[InlineData("buttonOptions", "click buttonBack")]
	[InlineData("buttonOptions", "key Escape")]
	[InlineData("buttonHelp", "click buttonBack")]
	[InlineData("buttonHelp", "key Escape")]
	[InlineData("buttonStats", "click buttonBack")]
	public void BackSlidesInThePopupBefore(string open, string back)
	{
		Play.Start();
		// Back or Escape slides the popup out and the front menu back in, and half a second later
		// Attack starts a run.
		Play.Do("wait 1\nclick " + open + "\nwait 1\n" + back + "\nwait 0.5");
		Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);

		Play.Do("wait 0.5\nclick buttonAttack\nwait 0.5");
		Assert.Equal(MainScreen.GAMETYPE_SCOREATTACK, game.mainScreen.gameType);
		Assert.Null(game.mainScreen.mainPopup);
	}

	[Fact]
	public void OptionsFromPauseReturnToPause()
	{
		Play.StartMode("buttonAttack");
		// Back from options opened in pause returns to pause, not to the menu.
		Play.Do("click buttonPause\nwait 1\nclick buttonOptions\nwait 1\nclick buttonBack\nwait 1");

		Assert.IsType<PausePop>(game.mainScreen.mainPopup);
		Assert.Contains("buttonResume: Resume", Play.Do("show"));
	}

	[Fact]
	public void StatsShowTheSavedBests()
	{
		Play.Start();
		PlayerPrefs.SetInt("BestAttackScore", 12345);
		PlayerPrefs.SetInt("BestRaceScore", 2200);
		PlayerPrefs.SetInt("BestRaceCheckPoints", 11);
		PlayerPrefs.SetInt("Freeride_Score", 777);
		PlayerPrefs.SetInt("Best_Air", 42);
		PlayerPrefs.SetInt("Best_Skid", 15);
		PlayerPrefs.SetString("Best_Trick_Name", "Giant Crazy Air ");
		PlayerPrefs.SetInt("Best_Trick_Score", 3675);
		PlayerPrefs.SetInt("CollectableFound_2", 1);
		// The restart on the same data lets the stats read the saved values. Air and skid times
		// are kept in tenths, so 42 shows as 4.2 and 15 as 1.5, and the trick name's trailing
		// space sits before the plus sign.
		Host.Start();
		string shown = Play.Do("wait 1\nclick buttonStats\nwait 1\nshow");

		Assert.Contains("statAttackScore: Best Score Attack: 12345", shown);
		Assert.Contains("statRaceScore: Best Race Score: 2200", shown);
		Assert.Contains("statRaceCheckPoints: Best Checkpoints: 11", shown);
		Assert.Contains("statFreerideScore: Freeride Score: 777", shown);
		Assert.Contains("statBestAir: Best Air Time: 4.2", shown);
		Assert.Contains("statBestSkid: Best Skid Time: 1.5", shown);
		Assert.Contains("statBestTrick: Best Trick: Giant Crazy Air +3675", shown);
		Assert.Contains("statBarrels: Barrels Found: 1/4", shown);
	}

	[Fact]
	public void ChoicePopAnswersAfterItHasSlidOut()
	{
		Play.Start();
		Answer answer = new Answer();
		Play.Do("wait 0.1");
		// The popup is set directly, with 7 to be passed back as passParam.
		game.mainScreen.mainPopup = new ChoicePop(answer, "Sure?", "Yes", "No", 7);
		// This click comes while the popup is still sliding in, and it gives no answer even a
		// second later.
		string shown = Play.Do("wait 0.5\nclick button2\nshow");
		Assert.Contains("message_text: Sure?", shown);
		Assert.Contains("button1: Yes", shown);
		Assert.Contains("button2: No", shown);
		Play.Do("wait 1");
		Assert.Equal(0, answer.choice);

		// A click once the popup is in answers 2 with 7, arriving between 0.3 and 0.5 s after the
		// click, once the popup has slid out.
		Play.Do("click button2\nwait 0.3");
		Assert.Equal(0, answer.choice);
		Play.Do("wait 0.2");
		Assert.Equal(2, answer.choice);
		Assert.Equal(7, answer.passParam);
	}

	[Fact]
	public void FadeOutStartsOneNewRunAfterABlackFrame()
	{
		Play.StartMode("buttonAttack");
		Play.Do("wait 2");
		// FadeOut draws a black overlay as GUI.drawn[0] whose alpha grows, while the clock reads
		// 87 to the nearest second.
		game.mainScreen.FadeOut(0.5f, 0);
		Play.Do("wait 0.2");
		float alpha = GUI.drawn[0].Value.a;
		Play.Do("wait 0.2");
		Assert.True(GUI.drawn[0].Value.a > alpha);
		Assert.Equal(87.0f, game.mainScreen.time, 0);

		Play.Do("wait 0.2");
		// Fully black after 0.6 s. A second later the clock reads 89, above 87, so a new run has
		// started and drivingHud is gone.
		Assert.Equal(1.0f, GUI.drawn[0].Value.a);
		Play.Do("wait 1");
		Assert.Equal(89.0f, game.mainScreen.time, 0);
		Assert.Null(game.mainScreen.drivingHud);

		// FadeIn brings alpha down to 0.6 after 0.25 s, and after 0.35 s more nothing is drawn.
		game.mainScreen.FadeIn(0.5f);
		Play.Do("wait 0.25");
		Assert.Equal(0.6f, GUI.drawn[0].Value.a, 2);
		Play.Do("wait 0.35");
		Assert.Empty(GUI.drawn);
	}
}
