/*
 * Options popup that slides in, shows music and engine volume with plus and minus buttons, and
 * slides out on Back or Escape. AddControls finds each option's container by the name option_
 * followed by its index and fills its value label. Every change rewrites that label from the value
 * game holds. Input is ignored until the slide-in finishes and a further 0.2 s has passed.
 * Finishing the slide-out hands control back to MainScreen.ReturnToLastPopup.
 */
using UnityEngine;

public class OptionsPop : SlideOn
{
	public const int	OPTION_MUSICVOL = 0;
	public const int	OPTION_ENGINEVOL = 1;
	public const int	NUM_OPTIONS = 2;

	public bool				displaying = false;

	Priralin.UIControl_Button	buttonBack = null;

	public float	pressTimer = 0.2f;

	/// <summary>
	/// Indexed by the OPTION_ constants. Entries stay null until AddControls runs, and
	/// CheckOptionButtons and FillOptionText skip any that are missing.
	/// </summary>
	private Priralin.UIControl_Container[]	optionEntries = new Priralin.UIControl_Container[ NUM_OPTIONS ];

	// constructors
	public OptionsPop()
	{
		rootName = "optionsPop";
		inTime = 0.4f;
		outTime = 0.4f;
		offDirection = onDirection;
		StartSlideIn();
	}

	public override void AddControls()
	{
		base.AddControls ();

		buttonBack = game.The.ui.FindControl<Priralin.UIControl_Button>( "buttonBack", true );

		// find options
		for( int i = 0; i < NUM_OPTIONS; i++ )
		{
			// Container names follow the OPTION_ indices: option_0 for music volume and option_1
			// for engine volume.
			optionEntries[ i ] = game.The.ui.FindControl<Priralin.UIControl_Container>( "option_" + i, true );

			FillOptionText( i );
		}
	}

	public void FillOptionText( int idx )
	{
		if ( optionEntries[ idx ] == null )
			return;

		// Each container holds its own label named option_value, so the search is scoped to that
		// container.
		Priralin.UIControl_Label	text = optionEntries[ idx ].FindControl<Priralin.UIControl_Label>( "option_value", true );
		if ( text == null )
			return;

		switch( idx )
		{
		case OPTION_MUSICVOL:
			text.text = "" + game.MusicVolume;
			break;
		case OPTION_ENGINEVOL:
			text.text = "" + game.EngineVolume;
			break;
		}
	}

	public void MinusButtonPressed( int idx )
	{
		switch( idx )
		{
		case OPTION_MUSICVOL:
			game.MusicVolume--;
			break;
		case OPTION_ENGINEVOL:
			game.EngineVolume--;
			break;
		}
	
		// The label is refreshed from game after the change, so it shows whatever value game
		// holds.
		FillOptionText( idx );
	}

	public void PlusButtonPressed( int idx )
	{
		switch( idx )
		{
		case OPTION_MUSICVOL:
			game.MusicVolume++;
			break;
		case OPTION_ENGINEVOL:
			game.EngineVolume++;
			break;
		}
		
		FillOptionText( idx );
	}

	/// <summary>
	/// Looks up each container's plus and minus buttons anew on every call and applies at most one
	/// plus and one minus step per option per call.
	/// </summary>
	public void CheckOptionButtons()
	{
		for( int i = 0; i < NUM_OPTIONS; i++ )
		{
			if ( optionEntries[ i ] == null )
				continue;

			Priralin.UIControl_Button	plusButton = optionEntries[ i ].FindControl<Priralin.UIControl_Button>( "opt_plus_button", true );

			if ( ( plusButton != null ) && plusButton.Clicked() )
			{
				PlusButtonPressed( i );
			}

			Priralin.UIControl_Button	minusButton = optionEntries[ i ].FindControl<Priralin.UIControl_Button>( "opt_minus_button", true );
			
			if ( ( minusButton != null ) && minusButton.Clicked() )
			{
				MinusButtonPressed( i );
			}
		}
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

		CheckOptionButtons();
	}


	public override void Update (float elapsed)
	{
		if ( displaying )
		{
			// Counts down only while displaying is true, so the delay starts after
			// FinishedSlideIn.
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
