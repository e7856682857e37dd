using UnityEngine;

/// <summary>
/// Pause popup: Resume goes back to the run and Exit to the front menu, once it has slid out.
/// </summary>
public class PausePop : SlideOn
{
	//Has the sliding in finished yet
	public bool displaying = false;

	Priralin.UIControl_Button buttonResume;
	Priralin.UIControl_Button buttonExit;
	
	//Timer to delay the pressing of the buttons, so the press that paused is not read again
	public float pressTimer = 0.2f;
	
	public PausePop()
	{
		rootName = "pausePop";
		inTime = 0.4f;
		outTime = 0.4f;
		offDirection = onDirection;
		StartSlideIn();
	}

	public override void AddControls()
	{
		base.AddControls();
		
		buttonResume = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonResume", true);
		buttonExit = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonExit", true);
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		displaying = true;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		// With the game type set to the menu by Exit, the front menu opens once this is gone.
		game.mainScreen.UnPause();
	}
	
	public void CheckButtonPresses()
	{
		if (CheckCommonButtons())
			return;
		
		if ((buttonResume != null && buttonResume.ClickedOnce()) || Input.GetKeyDown(KeyCode.Escape))
		{
			displaying = false;
			StartSlideOut();
		}
		else if (buttonExit != null && buttonExit.ClickedOnce())
		{
			game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
			displaying = false;
			StartSlideOut();
		}
	}
	
	public override void Update(float elapsed)
	{
		if (displaying)
		{
			if (pressTimer > 0.0f)
				pressTimer -= elapsed;
			else
				CheckButtonPresses();
		}

		base.Update(elapsed);
	}
}
