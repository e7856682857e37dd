/*
 * Builds the stats layout as soon as it is made, filling its labels from saved preferences and the
 * barrel count; once the slide-in ends and pressTimer runs out, Back or Escape starts the
 * slide-out, which SlideOn's Update times before calling FinishedSlideOut.
 */
using UnityEngine;

/// <summary>
/// Shows the saved bests. When it finishes sliding out, it hands control back to the popup that was
/// showing before it.
/// </summary>
public class StatsPopup : SlideOn
{
	public bool			displaying = false;

	Priralin.UIControl_Button	buttonBack = null;

	/// <summary>
	/// Counted down only while displaying; with 1/30 s frames, 0.2 lasts about six frames before
	/// the buttons are read.
	/// </summary>
	public float	pressTimer = 0.2f;

	// constructors
	public StatsPopup()
	{
		rootName = "statsPop";
		inTime = 0.4f;
		outTime = 0.4f;
		// Leaves the way it came: at half of outTime the root sits at (0, 0.5).
		offDirection = onDirection;
		StartSlideIn();
	}

	public override void AddControls()
	{
		base.AddControls ();

		buttonBack = game.The.ui.FindControl<Priralin.UIControl_Button>( "buttonBack", true );

		// Air and skid times are saved in tenths of a second.
		SetStat( "statAttackScore", "Best Score Attack: " + PlayerPrefs.GetInt( "BestAttackScore", 0 ) );
		SetStat( "statRaceScore", "Best Race Score: " + PlayerPrefs.GetInt( "BestRaceScore", 0 ) );
		SetStat( "statRaceCheckPoints", "Best Checkpoints: " + PlayerPrefs.GetInt( "BestRaceCheckPoints", 0 ) );
		SetStat( "statFreerideScore", "Freeride Score: " + PlayerPrefs.GetInt( "Freeride_Score", 0 ) );
		// A missing key reads as 0, and a stored 37 shows as 3.7.
		SetStat( "statBestAir", "Best Air Time: " + PlayerPrefs.GetInt( "Best_Air" ) / 10.0f );
		SetStat( "statBestSkid", "Best Skid Time: " + PlayerPrefs.GetInt( "Best_Skid" ) / 10.0f );
		SetStat( "statBestTrick", "Best Trick: " + PlayerPrefs.GetString( "Best_Trick_Name" ) + "+" + PlayerPrefs.GetInt( "Best_Trick_Score", 0 ) );
		SetStat( "statBarrels", "Barrels Found: " + game.collect.collectablesFound + "/" + game.collect.collectPositions.Length );
	}

	void SetStat( string labelName, string text )
	{
		game.The.ui.FindControl<Priralin.UIControl_Label>( labelName, true ).text = text;
	}

	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn ();

		displaying = true;
	}

	public override void FinishedSlideOut()
	{
		// The base call removes this layout before the earlier popup is restored.
		base.FinishedSlideOut ();

		game.mainScreen.ReturnToLastPopup();
	}


	// Update
	public void CheckButtonPresses()
	{
		if ( ( ( buttonBack != null ) && buttonBack.ClickedOnce() ) || Input.GetKeyDown(KeyCode.Escape) )
		{
			displaying = false;
			StartSlideOut();
		}
	}


	public override void Update (float elapsed)
	{
		if ( displaying )
		{
			if ( pressTimer > 0.0f )
			{
				pressTimer -= elapsed;
			}
			else
			{
				CheckButtonPresses();
			}
		}

		base.Update (elapsed);
	}
}
