/*
 * Help popup that slides in, starts taking input once the slide-in has finished and a further
 * pressTimer of 0.2 s has passed, and slides out on Back or Escape. Finishing the slide-out calls
 * MainScreen.ReturnToLastPopup, which restores the popup that SwitchToHelp set aside.
 */
using UnityEngine;

public class HelpPopup : SlideOn
{
	public bool			displaying = false;

	Priralin.UIControl_Button	buttonBack = null;

	public float	pressTimer = 0.2f;

	// constructors
	public HelpPopup()
	{
		rootName = "helpPop";
		inTime = 0.4f;
		outTime = 0.4f;
		offDirection = onDirection;
		StartSlideIn();
	}

	public override void AddControls()
	{
		base.AddControls ();

		buttonBack = game.The.ui.FindControl<Priralin.UIControl_Button>( "buttonBack", true );
	}

	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn ();

		displaying = true;
	}

	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut ();

		game.mainScreen.ReturnToLastPopup();
	}


	// Update
	public void CheckButtonPresses()
	{
		if ( ( buttonBack != null ) && buttonBack.ClickedOnce() )
		{
			displaying = false;
			StartSlideOut();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			displaying = false;
			StartSlideOut();
		}
	}


	public override void Update (float elapsed)
	{
		if ( displaying )
		{
			// The delay counts down only while displaying is true, so it starts after
			// FinishedSlideIn rather than at construction.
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
