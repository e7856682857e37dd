using UnityEngine;

/// <summary>
/// Popup with two buttons whose result is handed to the Messenger only after the slide out has
/// finished, not at the moment of the click.
/// </summary>
public class ChoicePop : SlideOn
{
	//This is the callback to tell what your choice was at the end of displaying the popup
	public Messenger callback;
	
	public string text = string.Empty;
	public string buttonText1 = string.Empty;
	public string buttonText2 = string.Empty;
	
	//Has the sliding in finished yet
	public bool displaying = false;

	//texts and buttons...
	Priralin.UIControl_Label textLabel;
	Priralin.UIControl_Button button1;
	Priralin.UIControl_Button button2;
	
	//The choice that has been made 1 or 2
	int choicePopChoice = -1;
	//This popup can be opend for more this one reason, this param lets the Messenger know what reason were doing things
	int passParam;
	
	//Timer to delay the pressing of the buttons, to make sure the "user" has actually seen the yes/no buttons etc
	public float pressTimer = 0.7f;
	
	public ChoicePop (Messenger pass, string txt, string but1, string but2, int passPar = 0)
	{
		//Put the popup in the current object tree so we can slide it etc
		rootName = "choicePop";
		
		//Some basic slide in and out parameters
		//You can set these to 0.0s if you dont want to slide in or out
		inTime = 0.4f;
		outTime = 0.4f;
		
		// Passed back unchanged with the choice so one Messenger can tell apart several popups it
		// opened.
		passParam = passPar;
		
		//We dont really need this as were only using onDirection but its good to close it when we quit
		offDirection = onDirection;
		
		//Setup popup class
		callback = pass;
		text = txt;
		buttonText1 = but1;
		buttonText2 = but2;
		
		//Start sliding in and displaying the popup
		StartSlideIn();
	}
	
	public override void AddControls()
	{
		//Some code here to add and remove sprites easily for nice 3d looking UI
		base.AddControls();
		
		textLabel = game.The.ui.FindControl<Priralin.UIControl_Label>("message_text", true);
		textLabel.text = text;
		
		button1 = game.The.ui.FindControl<Priralin.UIControl_Button>("button1", true);
		button1.SetTextInChildLabels(buttonText1);
		
		button2 = game.The.ui.FindControl<Priralin.UIControl_Button>("button2", true);
		button2.SetTextInChildLabels(buttonText2);
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		displaying = true;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		
		//Do some callback with the user chice after sliding out
		callback.ChoiceMade(choicePopChoice, passParam);
	}
	
	public override void Update(float elapsed)
	{
		// Clicks are ignored until the slide in has finished and the press timer has run out, so a
		// click meant for the previous screen cannot answer this one.
		if (displaying)
		{
			//Press timer is basically a cooline before buttons can be pressed. to mker sure user has a chance to see the
			//buttons
			if (pressTimer > 0.0f)
				pressTimer -= elapsed;
			else
			{				
				//Buttons have been suplied
				if (button1 != null && button1.ClickedOnce())
				{
					choicePopChoice = 1;
					displaying = false;
					StartSlideOut();
				}
				else if (button2 != null && button2.ClickedOnce())
				{
					choicePopChoice = 2;
					displaying = false;
					StartSlideOut();
				}
			}
		}

		//Due to a bug in the unity graphics engine, we need to manual do the update on sprites in this object
		base.Update(elapsed);
	}

}
