using UnityEngine;

/// <summary>
/// Game over popup offering retry or exit; the chosen action runs after the slide out.
/// </summary>
public class GameOverPop : SlideOn 
{
	public const int CHOICE_RESTART = 	4;
	public const int CHOICE_EXIT = 5;
	
	//Has the sliding in finished yet
	public bool displaying = false;

	Priralin.UIControl_Button buttonRetry;
	Priralin.UIControl_Button buttonExit;
	string line1 = string.Empty;
	string line2 = string.Empty;
	
	//Timer to delay the pressing of the buttons, to make sure the "user" has actually seen the yes/no buttons etc
	public float pressTimer = 0.7f;
	
	public GameOverPop(string l1, string l2)
	{
		//Put the popup in the current object tree so we can slide it etc
		rootName = "gameOverPop";
		
		//Some basic slide in and out parameters
		//You can set these to 0.0s if you dont want to slide in or out
		inTime = 0.4f;
		outTime = 0.4f;
		
		line1 = l1;
		line2 = l2;

		//We dont really need this as were only using onDirection but its good to close it when we quit
		offDirection = onDirection;
		
		//Start sliding in and displaying the popup
		StartSlideIn();
	}

	public override void AddControls()
	{
		//Some code here to add and remove sprites easily for nice 3d looking UI
		base.AddControls();
		
		buttonRetry = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonRetry", true);
		buttonExit = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonExit", true);
		
		Priralin.UIControl_Label overLine = game.The.ui.FindControl<Priralin.UIControl_Label>("overLine1", true);
		// The label info is made unique before setting text, so this text does not change other
		// labels sharing the same info.
		overLine.MakeInfoUnique();
		overLine.text = line1;
		
		overLine = game.The.ui.FindControl<Priralin.UIControl_Label>("overLine2", true);
		overLine.MakeInfoUnique();
		overLine.text = line2;
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		displaying = true;
		// Unused assets are unloaded and memory collected while the popup is on screen, before the
		// advert is shown.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Adverts.ShowFullscreen(null);
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		if (choice == CHOICE_RESTART)
			game.mainScreen.Restart();
		else if (choice == CHOICE_EXIT)
			game.mainScreen.UnPause();
	}
	
	public void CheckButtonPresses()
	{
		if (CheckCommonButtons())
			return;
		
		//Buttons have been suplied
		if (buttonRetry != null && buttonRetry.ClickedOnce())
		{
			choice = CHOICE_RESTART;
			displaying = false;
			StartSlideOut();
		}
		else if (buttonExit != null && buttonExit.ClickedOnce())
		{
			// The menu game type is set before unpausing, on both the Exit button and Escape.
			game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
			
			choice = CHOICE_EXIT;
			displaying = false;
			StartSlideOut();
		}
		
		// Escape acts like Exit, even in a frame where Retry was also clicked.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
			
			choice = CHOICE_EXIT;
			displaying = false;
			StartSlideOut();
		}
	}
	
	
	public override void Update(float elapsed)
	{
		if (displaying)
		{
			//Press timer is basically a cooline before buttons can be pressed. to mker sure user has a chance to see the
			//buttons
			if (pressTimer > 0.0f)
				pressTimer -= elapsed;
			else
				CheckButtonPresses();
		}

		//Due to a bug in the unity graphics engine, we need to manual do the update on sprites in this object
		base.Update(elapsed);
	}

}
