using UnityEngine;

/// <summary>
/// Main menu choosing the game type; modes that are locked show their requirement and ignore
/// clicks.
/// </summary>
public class FrontMenuPop : SlideOn
{
	public const int CHOICE_GAME = 4;
		
	//Has the sliding in finished yet
	public bool displaying = false;

	Priralin.UIControl_Button buttonAttack;
	Priralin.UIControl_Button buttonRace;
	Priralin.UIControl_Button buttonFree;
	
	//Timer to delay the pressing of the buttons, to make sure the "user" has actually seen the yes/no buttons etc
	public float pressTimer = 0.2f;
	
	public FrontMenuPop ()
	{
		//Put the popup in the current object tree so we can slide it etc
		rootName = "frontMenuPop";
		
		//Some basic slide in and out parameters
		//You can set these to 0.0s if you dont want to slide in or out
		inTime = 0.4f;
		outTime = 0.4f;

		//We dont really need this as were only using onDirection but its good to close it when we quit
		offDirection = onDirection;
		
		StartSlideIn();
	}

	public override void AddControls()
	{
		//Some code here to add and remove sprites easily for nice 3d looking UI
		base.AddControls();
		
		buttonAttack = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonAttack", true);
		buttonRace = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonRace", true);
		buttonFree = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonFree", true);
		
		if (!game.mainScreen.IsChallengeUnlocked())
			buttonRace.SetTextInChildLabels("Locked (" + MainScreen.UNLOCK_CHALLENGE_POINTS + " points)");
		if (!game.mainScreen.IsFreerideUnlocked())
			buttonFree.SetTextInChildLabels("Locked (" + MainScreen.UNLOCK_FREERIDE_CHECKPOINTS + " checkpoints)");
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		Adverts.ShowFullscreen(null);
		displaying = true;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		// The game restarts only after the menu has finished sliding out.
		if (choice == CHOICE_GAME)
			game.mainScreen.Restart();
	}
	
	public void CheckButtonPresses()
	{
		if (CheckCommonButtons())
			return;
		
		//Buttons have been suplied
		if (buttonAttack != null && buttonAttack.ClickedOnce())
		{
			game.mainScreen.gameType = MainScreen.GAMETYPE_SCOREATTACK;
			
			choice = CHOICE_GAME;
			displaying = false;
			StartSlideOut();
		}
		else if (buttonRace != null && buttonRace.ClickedOnce() && game.mainScreen.IsChallengeUnlocked())
		{
			game.mainScreen.gameType = MainScreen.GAMETYPE_RACE;
			
			choice = CHOICE_GAME;
			displaying = false;
			StartSlideOut();
		}
		else if (buttonFree != null && buttonFree.ClickedOnce() && game.mainScreen.IsFreerideUnlocked())
		{
			game.mainScreen.gameType = MainScreen.GAMETYPE_FREERIDE;
			
			choice = CHOICE_GAME;
			displaying = false;
			StartSlideOut();
		}
		
		// Escape quits from the menu, even in the same frame as a button click.
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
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
