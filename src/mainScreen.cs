/*
 * Runs a driving game session: it picks a start point, scores airborne and skid tricks when the
 * car lands or stops skidding, counts down a time limit that scored points and reached checkpoints
 * top up, and rewrites HUD labels only when their values change. Update either hands the frame to
 * the active popup, which pauses gameplay, or runs the gameplay steps in a fixed order and ends
 * the run through GameOver once time is out. Messages wait in a linked queue of TextRequest nodes
 * and are shown one at a time as SlideText. Best results and unlock flags persist in PlayerPrefs,
 * and NewGame resets per-run state from the gameType constants.
 */
using UnityEngine;

public class MainScreen : GameScreen
{
	public const int	GAMETYPE_MAINMENU = -1;
	public const int	GAMETYPE_NONE = 0;
	public const int	GAMETYPE_SCOREATTACK = 1;
	public const int	GAMETYPE_RACE = 2;
	public const int	GAMETYPE_FREERIDE = 3;
	public const float	START_TIME_RACE = 60.0f;
	public const float	START_TIME_SCORE = 90.0f;
	public const int	NUM_HINTS = 3;
	public const int	CHECKPOINT_SCORE = 200;
	/// <summary>
	/// Seconds gained per point at the start of a score attack or freeride run. Update multiplies
	/// it by TIME_ATTACK_REDUCER once per elapsed second, so after 60 s it is about 0.02 × 0.99^60
	/// ≈ 0.011.
	/// </summary>
	public const float	TIME_ATTACK_STARTMULTIPLIER = 0.02f;
	public const float 	RACE_STARTMULTIPLIER = 0.005f;
	/// <summary>
	/// A race checkpoint counts as this many points for time. At the start that is 1200 × 0.005 = 6
	/// seconds, and after 100 s of RACE_REDUCER decay about 4.4 seconds, always capped by maxTime.
	/// </summary>
	public const float 	RACE_STARTCHECKTIME = 1200.0f;
	public const float	TIME_ATTACK_REDUCER = 0.99f;
	public const float	RACE_REDUCER = 0.997f;
	public const int	UNLOCK_CHALLENGE_POINTS = 12000;
	public const int	UNLOCK_FREERIDE_CHECKPOINTS = 40;
	public const float	LOW_TIME = 20.0f;
	
	public Priralin.UIControl	drivingHud = null;
	public Priralin.UIControl_Label	infoText = null;
	public Priralin.UIControl_Label	scoreText = null;
	public Priralin.UIControl_Label	timeText = null;
	public Priralin.UIControl_Label	speedText = null;
	public Priralin.UIControl_Label	heightText = null;
	public Priralin.UIControl_Button	buttonPause = null;
	public Priralin.UIControl_Button	buttonFlip = null;
	
	public FadeImage		leftArrow = null;
	public FadeImage		rightArrow = null;

	/// <summary>
	/// Upper bound on time. AddTimeForScore and CheckCheckPoints clip to it, and NewGame sets it to
	/// the mode's start time.
	/// </summary>
	public float			maxTime = 0.0f;
	public float			timeAddMultiplier = 0.0f;
	public float			timeReducer = 0.0f;
	/// <summary>
	/// Collects elapsed seconds so that the multiplier decay is applied once per whole second.
	/// </summary>
	public float			multTimer = 0.0f;
	/// <summary>
	/// While this is non-null, Update pauses gameplay and updates only this popup.
	/// </summary>
	public SlideOn			mainPopup	= null;
	
	/// <summary>
	/// Popup set aside by SwitchToOptions, SwitchToStats or SwitchToHelp, and brought back by
	/// ReturnToLastPopup.
	/// </summary>
	public SlideOn			returnPop = null;
	/// <summary>
	/// Message currently on screen. UpdateText pops the next queued message only after
	/// SlideFinished sets this back to null.
	/// </summary>
	public SlideText		slideInfo = null;
	private int				_score = 0;
	public float			airTime = 0.0f;
	public float			skidTime = 0.0f;
	/// <summary>
	/// When positive at landing, the trick pays 0.4 times and gets a random name. It counts down
	/// only on frames the car is on the ground.
	/// </summary>
	public float			explosionTimer = 0.0f;
	/// <summary>
	/// A positive chain names the trick Chain and skips the explosion penalty. Every grounded frame
	/// resets it to 0.
	/// </summary>
	public int				chain = 0;
	/// <summary>
	/// Airborne seconds split by driving direction and by being upside down. UpdateAirTime uses
	/// them to name and weight a trick.
	/// </summary>
	private float			timeForwards = 0.0f;
	private float			timeBackwards = 0.0f;
	private float			timeInverted = 0.0f;
	public float			time = 0.0f;
	private int				checkPointsDone = 0;
	public  int				gameType = GAMETYPE_MAINMENU;

	/// <summary>
	/// Head and tail of the message queue. They are either both null (empty queue) or both set.
	/// </summary>
	private TextRequest		textRequestHead = null;
	private TextRequest		textRequestTail = null;

	/// <summary>
	/// When set, OnFadedOut starts a new run after its cleanup.
	/// </summary>
	public bool	bAgain = true;

	/// <summary>
	/// Count of hints already shown. It is persisted as HintsDone, so hints are not repeated in
	/// later runs.
	/// </summary>
	public int	hintsDone = 0;

	/// <summary>
	/// NewGame sets this only when the current mode can still unlock the next one. CheckUnLock
	/// clears it once the unlock fires.
	/// </summary>
	public bool	checkUnlock = false;
	/// <summary>
	/// Allows the Time Low warning to fire once per run.
	/// </summary>
	public bool	checkLowtime = false;

	/// <summary>
	/// In freeride the getter returns the persisted total, so score += n adds n to that stored
	/// value and the setter saves it because it is larger. The total therefore carries across runs,
	/// while _score holds the latest assignment.
	/// </summary>
	public int	score
	{
		get
		{
			if ( gameType == GAMETYPE_FREERIDE )
			{
				return( PlayerPrefs.GetInt( "Freeride_Score", 0 ) );
			}

			return( _score );
		}
		set
		{
			if ( ( gameType == GAMETYPE_FREERIDE ) && ( value > PlayerPrefs.GetInt( "Freeride_Score", 0 ) ) )
			{
				PlayerPrefs.SetInt( "Freeride_Score", value );
			}

			_score = value;
		}
	}

	/// <summary>
	/// Last values written to each label. A value of -1 forces the first UpdateText call to write.
	/// In freeride, lastTime and lastScore track the score-label heading and the running total
	/// instead.
	/// </summary>
	private int lastScore = -1;
	private int lastTime = -1;
	private int lastSpeed = -1;
	private int lastHeight = -1;
	private string lastInfo = "----";
	/// <summary>
	/// Seconds until the next hint. NewGame sets it to 10, and DoHint sets the gap after each hint.
	/// </summary>
	public float hintsTimer = -1.0f;

	public override void OnActivate()
	{
		AddStartControls();
	}

	public override void OnDeactivate()
	{
		Cleanup ();
	}

	/// <summary>
	/// Creates the HUD and caches its labels and buttons by name. The MakeInfoUnique calls are not
	/// null-checked, so all five labels must exist in the HUD.
	/// </summary>
	public void AddStartControls()
	{
		drivingHud = Priralin.UISystem.CreateControl<Priralin.UIControl>( "drivingHud" );
		game.The.ui.Add<Priralin.UIControl>( drivingHud, true, -1 );
		
		infoText = game.The.ui.FindControl<Priralin.UIControl_Label>( "infoText", true );
		scoreText = game.The.ui.FindControl<Priralin.UIControl_Label>( "scoreText", true );
		timeText = game.The.ui.FindControl<Priralin.UIControl_Label>( "timeText", true );
		speedText = game.The.ui.FindControl<Priralin.UIControl_Label>( "speedText", true );
		heightText = game.The.ui.FindControl<Priralin.UIControl_Label>( "heightText", true );

		infoText.MakeInfoUnique();
		scoreText.MakeInfoUnique();
		timeText.MakeInfoUnique();
		speedText.MakeInfoUnique();
		heightText.MakeInfoUnique();

		buttonPause = game.The.ui.FindControl<Priralin.UIControl_Button>( "buttonPause", true );
		buttonFlip = game.The.ui.FindControl<Priralin.UIControl_Button>( "buttonFlip", true );
	}

	/// <summary>
	/// Picks a random start point among destinations flagged FLAG_START and places the car 2 units
	/// above it with that point's rotation.
	/// </summary>
	public void ChooseStartPosition()
	{
		// A fixed default pose, kept if no destination carries the start flag.
		GameControlManager.carValues.eulerRotation = new Vector3( 0.0f, 0.0f, 0.0f );
		GameControlManager.carValues.position = new Vector3( 108.0f, 22.6f, -151.0f );

		int		num = game.dest.destPositions.Length;
		int		numFree = 0;

		for( int idx = 0; idx < num; idx++ )
		{
			int	flags = game.dest.destFlags[ idx ];

			if ( ( flags & Destinations.FLAG_START ) > 0 )
			{
				numFree++;
			}
		}

		// no points (shouldn't happen), leave default position
		if ( numFree < 1 )
			return;

		// Random.Range with int arguments excludes the upper bound, so chosenFree is 0 to numFree
		// - 1.
		int	chosenFree = Random.Range( 0, numFree );

		int	foundValue = 0;

		// Finds the chosenFree-th flagged index. For example, with flags at indices 2, 5 and 9 and
		// chosenFree 1, index 2 decrements the count to 0 and index 5 is chosen.
		for( int idx = 0; idx < num; idx++ )
		{
			int	flags = game.dest.destFlags[ idx ];

			if ( ( flags & Destinations.FLAG_START ) > 0 )
			{
				if ( chosenFree <= 0 )
				{
					foundValue = idx;
					break;
				}
				else
				{
					chosenFree--;
				}
			}
		}
		
		GameControlManager.carValues.eulerRotation = game.dest.destEuler[ foundValue ];
		GameControlManager.carValues.position = game.dest.destPositions[ foundValue ] + new Vector3( 0.0f, 2.0f, 0.0f );

		// In a race the start point becomes the current checkpoint, and ChooseNextCheckPoint then
		// moves on from it. Other modes hide the checkpoint.
		if ( gameType == GAMETYPE_RACE )
		{
			game.dest.checkPointIdx = foundValue;
			game.dest.previousPointIdx = -1;

			game.dest.ChooseNextCheckPoint( game.dest.destPositions[ foundValue ] );
		}
		else
		{
			game.dest.StopRenderCheckPoint();
		}
	}
	
	/// <summary>
	/// Queues hint 1, 2 or 3 and sets the delay before the next one. Any other index does nothing.
	/// </summary>
	public void DoHint( int idx )
	{
		switch( idx )
		{
		case 1:
			AddTextRequest ( "Tilt The Screen To Steer" );
			hintsTimer = 10.0f;
			break;

		case 2:
			AddTextRequest ( "Press The Screen To Brake" );
			hintsTimer = 30.0f;
			break;

		case 3:
			AddTextRequest ( "Press Screen To Brake/Reverse" );
			hintsTimer = 30.0f;
			break;
						
		default:
			break;
		}
	}

	/// <summary>
	/// Shows the next hint each time hintsTimer runs out, until NUM_HINTS have been shown. For
	/// example, with HintsDone 1 stored, the next run shows hint 2 after 10 s and hint 3 after
	/// another 30 s, then stops.
	/// </summary>
	public void UpdateHints( float elapsed )
	{
		if ( hintsDone >= NUM_HINTS )
			return;

		if ( hintsTimer > 0.0f )
		{
			hintsTimer -= elapsed;
		}
		else
		{
			// The count is advanced and saved before any further wait, so a hint counts as done as
			// soon as it is queued.
			hintsDone++;

			DoHint( hintsDone );

			PlayerPrefs.SetInt( "HintsDone", hintsDone );
		}
	}
	
	/// <summary>
	/// Counts the current checkpoint as reached once the car is within 16 units of it horizontally.
	/// A negative checkPointIdx means no active checkpoint.
	/// </summary>
	public void CheckCheckPoints()
	{
		int	idx = game.dest.checkPointIdx;
		
		if ( idx < 0 )
			return;

		Vector3	pos = game.dest.destPositions[ idx ];
		Vector3	posd = pos - GameControlManager.carValues.position;

		// Zeroing y makes the distance ignore height.
		posd.y = 0.0f;

		float dist = posd.magnitude;

		if ( dist < 16.0f )
		{
			SoundManager.The (). PlaySFX( 1, 0.3f, true );

			// The reached position is passed on so the next checkpoint is chosen relative to it.
			game.dest.ChooseNextCheckPoint( pos );
			
			// The gain shrinks as timeAddMultiplier decays, and the result is clipped to maxTime.
			time += RACE_STARTCHECKTIME * timeAddMultiplier;
			if ( time > maxTime )
			{
				time = maxTime;
			}

			score += CHECKPOINT_SCORE;
			checkPointsDone++;
		}
	}

	/// <summary>
	/// Resets all per-run state for the current gameType and unpauses. gameType must already be
	/// set, and timeText must exist because its colour is reset unconditionally.
	/// </summary>
	public void NewGame()
	{
		// Drops messages left from the previous run before the new intro messages are queued.
		EmptyTextRequests();

		checkUnlock = false;
		timeText.info.color = "217,169,20,255";	
		checkLowtime = true;
		
		if ( ( gameType == GAMETYPE_SCOREATTACK ) && ( !IsChallengeUnlocked() ) )
		{
			checkUnlock = true;
		}

		if ( ( gameType == GAMETYPE_RACE ) && ( !IsFreerideUnlocked() ) )
		{
			checkUnlock = true;
		}

		if ( gameType == GAMETYPE_RACE )
		{
			GameControlManager.carValues.isChallenge = true;
		}
		else
		{
			GameControlManager.carValues.isChallenge = false;
		}

		game.The.PlayNextBackground();

		hintsDone = PlayerPrefs.GetInt( "HintsDone" );

		hintsTimer = 10.0f;

			// The Restart flag is raised before ChooseStartPosition writes the new start pose into
			// carValues.
			GameControlManager.Restart = true;
		ChooseStartPosition();

		ClearAirTimes();
		skidTime = 0.0f;
		GameControlManager.carValues.totalSpeed = 0.0f;
		GameControlManager.carValues.forwardsSpeed = 0.0f;

		lastScore = -1;
		lastTime = -1;
		lastSpeed = -1;
		lastHeight = -1;

		// Writing the field directly leaves the persisted freeride total untouched, which the
		// score setter would not.
		_score = 0;
		checkPointsDone = 0;

		// Race and score attack get different start times and decay. Freeride reuses the
		// score-attack values, although Update never counts its time down.
		if ( gameType == GAMETYPE_RACE )
		{
			time = START_TIME_RACE;
			timeAddMultiplier = RACE_STARTMULTIPLIER;
			timeReducer = RACE_REDUCER;
			maxTime = START_TIME_RACE;

			AddTextRequest( "Checkpoints Give Time" );
			AddTextRequest( ".. And Points" );
		}
		else if ( gameType == GAMETYPE_SCOREATTACK )
		{
			time = START_TIME_SCORE;
			timeAddMultiplier = TIME_ATTACK_STARTMULTIPLIER;
			timeReducer = TIME_ATTACK_REDUCER;
			maxTime = START_TIME_SCORE;

			AddTextRequest( "Do Crazy Stunts" );
			AddTextRequest( "To Score Points" );
			AddTextRequest( "And Get More Time" );
		}
		else if ( gameType == GAMETYPE_FREERIDE )
		{
			time = START_TIME_SCORE;
			timeAddMultiplier = TIME_ATTACK_STARTMULTIPLIER;
			timeReducer = TIME_ATTACK_REDUCER;
			maxTime = START_TIME_SCORE;

			AddTextRequest( "Run Free!" );
		}

		multTimer = 0.0f;

		GameControlManager.Paused = false;
		game.collect.StartRenderAll();
	}

	/// <summary>
	/// Reads the stored flag first. Otherwise it sets the flag once BestAttackScore reaches 12000,
	/// so later calls no longer depend on the stored score.
	/// </summary>
	public bool IsChallengeUnlocked()
	{
		if ( PlayerPrefs.GetInt( "Challenge_Unlocked" ) > 0 )
		{
			return( true );
		}

		int	bestScore = PlayerPrefs.GetInt( "BestAttackScore", 0 );

		if ( bestScore >= UNLOCK_CHALLENGE_POINTS )
		{
			PlayerPrefs.SetInt( "Challenge_Unlocked", 1 );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// Same latching as IsChallengeUnlocked, based on 40 best race checkpoints.
	/// </summary>
	public bool IsFreerideUnlocked()
	{
		if ( PlayerPrefs.GetInt( "Freeride_Unlocked" ) > 0 )
		{
			return( true );
		}

		int	bestCheckPoints = PlayerPrefs.GetInt( "BestRaceCheckPoints", 0 );

		if ( bestCheckPoints >= UNLOCK_FREERIDE_CHECKPOINTS )
		{
			PlayerPrefs.SetInt( "Freeride_Unlocked", 1 );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// Reports air time in preference to skid time, each only above 0.5 s. For example, airTime 0.6
	/// gives air 6 and "Air Time: 0.6", and an empty string is returned otherwise.
	/// </summary>
	public string GetInfo()
	{
		string	txt = string.Empty;

		int	air = (int)( airTime * 10.0f );
		int	skid = (int)( skidTime * 10.0f );

		if ( air > 5 )
		{
			txt = "Air Time: " + air / 10.0f;
		}
		else if ( skid > 5 )
		{
			txt = "Skid Time: " + skid / 10.0f;
		}

		return( txt );
	}

	/// <summary>
	/// Appends at the tail in constant time. An empty queue is detected by a null tail.
	/// </summary>
	public void AddTextRequest( string tex )
	{
		TextRequest	newRequest = new TextRequest();
		newRequest.text = tex;

		if ( textRequestTail == null )
		{
			textRequestHead = newRequest;
			textRequestTail = newRequest;
		}
		else
		{
			textRequestTail.next = newRequest;
			textRequestTail = newRequest;
		}
	}

	/// <summary>
	/// Detaches and returns the head. When head and tail are the same node the queue becomes empty.
	/// Both callers check that textRequestHead is non-null first.
	/// </summary>
	public TextRequest PopTextRequest()
	{
		TextRequest	tex = textRequestHead;

		if ( textRequestHead == textRequestTail )
		{
			textRequestHead = null;
			textRequestTail = null;
		}
		else
		{
			textRequestHead = tex.next;
		}

		// Unlinks the returned node so it holds no reference into the queue.
		tex.next = null;

		return( tex );
	}

	public void EmptyTextRequests()
	{
		while( textRequestHead != null )
		{
			PopTextRequest();
		}
	}

	/// <summary>
	/// Clearing slideInfo lets UpdateText show the next queued message on its next call.
	/// </summary>
	public override void SlideFinished()
	{
		slideInfo = null;
	}
	
	/// <summary>
	/// Hides the current popup's controls and keeps it as returnPop, so the options popup's
	/// slide-out can restore it through ReturnToLastPopup.
	/// </summary>
	public void SwitchToOptions()
	{
		if ( mainPopup != null )
		{
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new OptionsPop();
	}
	
	public void SwitchToStats()
	{
		if ( mainPopup != null )
		{
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new StatsPopup();
	}

	public void SwitchToHelp()
	{
		if ( mainPopup != null )
		{
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new HelpPopup();
	}
	
	/// <summary>
	/// Disposes of the current popup and slides the set-aside one back in. If returnPop is null, no
	/// popup remains and the next Update unpauses gameplay.
	/// </summary>
	public void ReturnToLastPopup()
	{
		if ( mainPopup != null )
		{
			mainPopup.Cleanup();
		}

		mainPopup = returnPop;

		if ( mainPopup != null )
		{
			mainPopup.StartSlideIn();
		}
	}

	/// <summary>
	/// Each label is rewritten only when its integer value differs from the cached one, so strings
	/// are not rebuilt every frame. The method then advances the on-screen message or starts the
	/// next queued one.
	/// </summary>
	public void UpdateText( float elapsed )
	{
		if ( gameType == GAMETYPE_FREERIDE )
		{
			if ( scoreText != null )
			{
				// In freeride the score label shows a fixed heading, and 999 in lastTime marks
				// that it has been written. The time label shows the running total instead.
				int	scoretxt = 999;
				
				if ( lastTime != scoretxt )
				{
					scoreText.text = "   Total Score"; 
					lastTime = scoretxt;
				}
			}

			if ( timeText != null )
			{
				int		sc = score;
				
				if ( lastScore != sc )
				{
					timeText.text = "" + sc;
					lastScore = sc;
				}
			}
		}
		else
		{
			if ( scoreText != null )
			{
				int	sc = score;

				// The displayed score is capped at 999999, while the comparison and cache use the
				// full score.
				if ( sc > 999999 )
					sc = 999999;

				if ( lastScore != score   )
				{
					scoreText.text = "Score: " + sc;
					lastScore = score;
				}
			}
	
			if ( timeText != null )
			{
				int	t = (int)time;
				
				if ( lastTime != t )
				{
					timeText.text = "Time: " + game.FormatTime( t );
					lastTime = t;
				}
			}
		}

		if ( infoText != null )
		{
			string	info = GetInfo();

			if ( lastInfo != info )
			{
				infoText.text = info;
				lastInfo = info;
			}
		}

		if ( speedText != null )
		{
			// Displayed speed is 2.5 times totalSpeed, truncated. For example, 20 shows "Speed:
			// 50".
			int	spd = (int)( 2.5f * GameControlManager.carValues.totalSpeed );

			if ( lastSpeed != spd )
			{
				speedText.text = "Speed: " + spd;
				lastSpeed = spd;
			}
		}

		if ( heightText != null )
		{
			// Outside races this label shows the car's height. In a race it shows the checkpoint
			// count, sharing the lastHeight cache.
			if ( gameType != GAMETYPE_RACE )
			{
				int	height = (int)GameControlManager.carValues.position.y;

				if ( lastHeight != height )
				{
					heightText.text = "Height: " + height;
					lastHeight = height;
				}
			}
			else
			{
				int	checks = checkPointsDone;

				if ( lastHeight != checks )
				{
					heightText.text = "Check: " + checks;
					lastHeight = checks;
				}
			}
		}

		if ( slideInfo != null )
		{
			slideInfo.Update( elapsed );
		}
		else
		{
			// check for new request
			if ( textRequestHead != null )
			{
				TextRequest	tex = PopTextRequest();

				slideInfo = new SlideText( this, tex.text );
			}
		}
	}


	/// <summary>
	/// Disposes of any popup. With mainPopup null, the next Update resumes gameplay.
	/// </summary>
	public void UnPause()
	{
		if ( mainPopup != null )
		{
			mainPopup.Cleanup();
		}

		mainPopup = null;
	}

	public void Restart()
	{
		UnPause();
		
		NewGame();
	}

	/// <summary>
	/// Ends the run. It hides the checkpoint, zeroes time, records bests for score attack or race,
	/// and opens GameOverPop, which pauses gameplay from the next Update. Freeride shows empty
	/// texts. The local scoreText hides the label field inside this method.
	/// </summary>
	public void GameOver()
	{
		game.dest.StopRenderCheckPoint();

		time = 0.0f;
		string	scoreText = string.Empty;
		string	info = string.Empty;

		if ( gameType == GAMETYPE_SCOREATTACK )
		{
			int		prevscore = PlayerPrefs.GetInt( "BestAttackScore", 0 );

			scoreText = "" + score + " Points";

			if ( score > prevscore )
			{
				info = "Best Ever Score!!";
			}
			else if ( score > 10000 )
			{
				info = "Great Score Attack";
			}
			else
			{
				info = "Score Attack";
			}
		
			// The best is saved after the messages are chosen, because they compare against the
			// previously stored prevscore.
			if ( score > prevscore )
			{
				PlayerPrefs.SetInt( "BestAttackScore", score );
			}
		}
		else if ( gameType == GAMETYPE_RACE )
		{
			int		prevscore = PlayerPrefs.GetInt( "BestRaceScore", 0 );
			int		prevcheckpoints = PlayerPrefs.GetInt( "BestRaceCheckPoints", 0 );

			scoreText = "Score: " + score;

			if ( score > prevscore )
			{
				scoreText = "Best Score: " + score;
				PlayerPrefs.SetInt( "BestRaceScore", score );
			}

			info = "Checkpoints: " + checkPointsDone;
			if ( checkPointsDone > prevcheckpoints )
			{
				info = "Best Checkpoints: " + checkPointsDone;
				PlayerPrefs.SetInt( "BestRaceCheckPoints", checkPointsDone );
			}
		}

		mainPopup = new GameOverPop( scoreText, info );
	}

	/// <summary>
	/// Resets the per-jump counters. It runs on every grounded frame, and when the car is flipped.
	/// </summary>
	public void ClearAirTimes()
	{
		airTime = 0.0f;
		timeBackwards = 0.0f;
		timeForwards = 0.0f;
		timeInverted = 0.0f;
	}

	/// <summary>
	/// The pause button or Escape opens PausePop, which pauses gameplay from the next Update.
	/// </summary>
	public void CheckButtonPresses()
	{
		if ( ( buttonPause != null ) && buttonPause.ClickedOnce() )
		{
			mainPopup = new PausePop();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			 mainPopup = new PausePop();
		}

		if ( ( buttonFlip != null ) && buttonFlip.ClickedOnce() )
		{
			// Resets the car onto the last checkpoint, facing the current one, once there is one
			// (previousPointIdx is not -1). Otherwise the car is reset in place.
			if ( game.dest.previousPointIdx >= 0 )
			{
				// The facing runs from the last reached checkpoint toward the current one,
				// flattened to the ground plane. FromToRotation turns the car's +z axis onto it.
				Vector3	dirVec = game.dest.destPositions[ game.dest.checkPointIdx ] - game.dest.lastCheckPos;
				dirVec.y = 0.0f;
				dirVec.Normalize();

				Quaternion	newRot = Quaternion.FromToRotation( new Vector3( 0.0f, 0.0f, 1.0f ), dirVec );
				
				GameControlManager.carValues.eulerRotation = newRot.eulerAngles;
				GameControlManager.carValues.position = game.dest.lastCheckPos;
			}

			// Reset is raised in both cases. Clearing the air counters stops the flip from scoring
			// as a jump.
			GameControlManager.Reset = true;
			
			ClearAirTimes();
		}
	}

	/// <summary>
	/// Converts points to seconds. For example, 1225 points at the score-attack start multiplier
	/// 0.02 add 24.5 s, clipped to maxTime.
	/// </summary>
	public void AddTimeForScore( int score )
	{
		time += score * timeAddMultiplier;
		
		if ( time > maxTime )
		{
			time = maxTime;
		}
	}

	/// <summary>
	/// Accumulates air time while the car is off the ground and faster than 1. On the first
	/// grounded frame it scores and names the jump, queues its message, updates bests, then clears
	/// the counters.
	/// </summary>
	public void UpdateAirTime( float elapsed )
	{
		if ( GameControlManager.carValues.offGround )
		{
			if ( GameControlManager.carValues.totalSpeed > 1.0f )
			{
				airTime += elapsed;
				
				if ( GameControlManager.carValues.forwardsSpeed > 0.0f )
				{
					timeForwards += elapsed;
				}
				else
				{
					timeBackwards += elapsed;
				}
				
				if ( GameControlManager.carValues.uprightLevel  < 0.0f )
				{
					timeInverted += elapsed;
				}
			}
		}
		else
		{
			// Air time in tenths of a second, truncated. Only jumps of at least 0.6 s score.
			int	tenAirTime = (int)( airTime * 10.0f );
			
			if ( tenAirTime > 5 )
			{
				float	mult = 1.0f;
				// The base score uses at most 3.5 s. Longer jumps keep growing linearly through
				// mult instead of quadratically.
				int		limit = 35;
				int		cappedTime = tenAirTime;
				
				if ( cappedTime > limit )
				{
					mult = (float)tenAirTime / limit;
					cappedTime = limit;
				}
				
				// Worked example: airTime 4.2 gives tenAirTime 42, mult 42/35 = 1.2 and capped
				// score 35² = 1225, named "Massive".
				int		score = cappedTime * cappedTime;
				
				string	qresult = string.Empty;
				bool	isBig = false;
				
				if ( tenAirTime > 50 )
				{
					qresult = "Awesome ";
				}
				else if ( tenAirTime > 40 )
				{
					qresult = "Massive ";
				}
				else if ( tenAirTime > 30 )
				{
					qresult = "Giant ";
				}
				else if ( tenAirTime > 20 )
				{
					qresult = "Super ";
				}
				else if ( tenAirTime > 10 )
				{
					qresult = "Big ";
					isBig = true;
				}
				
				string	result = "Air ";
				string	exp = string.Empty;
				
				// Going both forwards and backwards for over 0.3 s each counts as a spin, and also
				// being inverted makes it Crazy. The branches are exclusive, so only the first
				// matching one sets the multiplier.
				if ( ( timeBackwards > 0.3f ) && ( timeForwards > 0.3f ) )
				{
					if ( timeInverted > 0.3f )
					{
						result = "Crazy ";
						isBig = true;
						mult *= 3.0f;
					}
					else
					{
						result = "Spinning ";
						mult *= 2.5f;
					}
					
					exp = "Air ";
				}
				else if ( timeInverted > 0.3f )
				{
					result = "Twisting ";
					exp = "Air ";
					mult *= 2.0f;
				}
				else if ( timeBackwards > timeForwards )
				{
					result = "Backwards ";
					exp = "Air ";
					mult *= 2.0f;
				}
				
				// Landing with no wheels on the ground renames the trick to Smash and pays 0.7
				// times.
				if ( GameControlManager.carValues.wheelsOnGround < 1 )
				{
					exp = "Smash ";
					mult *= 0.7f;
				}
				
				// A chain takes precedence over the explosion case and avoids its 0.4 penalty.
				if ( chain > 0 )
				{
					exp = "Chain ";
				}
				else if ( explosionTimer > 0.0f )
				{
					
					mult *= 0.4f;
					int		ch = Random.Range( 0, 4 );
					
					if ( ch == 0 )
					{
						exp = "Boom ";
					}
					else if ( ch == 1 )
					{
						exp = "Bang ";
					}
					else if ( ch == 2 )
					{
						exp = "Rocket ";
					}
					else
					{
						if ( isBig )
						{
							exp = "Expolosion ";
						}
						else
						{
							exp = "Bomb ";
						}
					}
				}
				
				// Continuing the example, a spinning 4.2 s jump has mult 1.2 × 2.5 = 3.0 and
				// scores about 3675.
				score = (int)( mult * score );

				string		trickName = qresult + result + exp;

				AddTextRequest( trickName + "+" + score );
				
				// Best_Air is stored in tenths, matching tenAirTime.
				int prevBest = PlayerPrefs.GetInt( "Best_Air" );

				// The points go through the score property, so in freeride they add to the
				// persisted total.
				this.score += score;
				AddTimeForScore( score );
				
				if ( tenAirTime > prevBest )
				{
					AddTextRequest( "Best Ever AirTime!" );
					PlayerPrefs.SetInt( "Best_Air", tenAirTime );
				}

				// The best trick is compared by final points, and its full name is stored
				// alongside them.
				int prevBestTrick = PlayerPrefs.GetInt( "Best_Trick_Score", 0 );

				if ( score > prevBestTrick )
				{
					PlayerPrefs.SetString( "Best_Trick_Name", trickName );
					PlayerPrefs.SetInt( "Best_Trick_Score", score );
				}
			}
			
			ClearAirTimes();
			
			if ( explosionTimer > 0.0f )
			{
				explosionTimer -= elapsed;
			}
			
			chain = 0;
		}
	}

	/// <summary>
	/// Accumulates skid time while skidding. When the skid ends, it scores the square of its length
	/// in tenths. For example, 1.6 s gives 16 and "Super Skid +256", which is also converted to
	/// time.
	/// </summary>
	public void UpdateSkid( float elapsed )
	{
		if ( GameControlManager.carValues.skidding )
		{
			skidTime += elapsed;
		}
		else
		{
			int	tenSkidTime = (int)( skidTime * 10.0f );
			
			if ( tenSkidTime > 5 )
			{
				int	score = tenSkidTime * tenSkidTime;
			
				AddTimeForScore( score );
				this.score += score;
				
				string	qresult = string.Empty;
			
				if ( tenSkidTime > 20 )
				{
					qresult = "Awesome ";
				}
				else if ( tenSkidTime > 15 )
				{
					qresult = "Super ";
				}
				else if ( tenSkidTime > 10 )
				{
					qresult = "Big ";
				}
				
				AddTextRequest( qresult + "Skid +" + score );

				int prevBest = PlayerPrefs.GetInt( "Best_Skid" );

				if ( tenSkidTime > prevBest )
				{
					AddTextRequest( "Best Ever Skid!" );
					PlayerPrefs.SetInt( "Best_Skid", tenSkidTime );
				}
			}
			
			// Cleared on every non-skidding frame, so each skid scores once.
			skidTime = 0.0f;
		}
	}	

	/// <summary>
	/// In races, fades in a left or right arrow when the current checkpoint is not roughly ahead.
	/// In other modes it removes both arrows.
	/// </summary>
	public void UpdateArrows( float elapsed )
	{
		if ( gameType != GAMETYPE_RACE )
		{
			if ( leftArrow != null )
			{
				leftArrow.RemoveSprite();
				leftArrow = null;
			}

			if ( rightArrow != null )
			{
				rightArrow.RemoveSprite();
				rightArrow = null;
			}

			return;
		}

		// Arrows are created lazily, starting fully transparent, the first time this runs in a
		// race.
		if ( leftArrow == null )
		{
			leftArrow = new FadeImage();

			leftArrow.path = "LeftArrow";
			leftArrow.currentAlpha = 0.0f;
			leftArrow.targetAlpha = 0.0f;

			leftArrow.position = new Vector2( 0.02f, 0.5f );
			
			leftArrow.AddControl();
		}
		
		if ( rightArrow == null )
		{
			rightArrow = new FadeImage();
			
			rightArrow.path = "RightArrow";
			rightArrow.currentAlpha = 0.0f;
			rightArrow.targetAlpha = 0.0f;
			
			rightArrow.position = new Vector2( 0.88f, 0.5f );
			
			rightArrow.AddControl();
		}

		int	idx = game.dest.checkPointIdx;
		
		if ( idx < 0 )
			return;
		
		Vector3	pos = game.dest.destPositions[ idx ];
		Vector3	posd = pos - GameControlManager.carValues.position;

		posd.y = 0.0f;
		
		posd.Normalize();

		Vector3	carForward = new Vector3( 0.0f, 0.0f, 1.0f );
		Quaternion quat = Quaternion.Euler( GameControlManager.carValues.eulerRotation );
		carForward = quat * carForward;
		carForward.y = 0.0f;
		carForward.Normalize();

		// Both vectors are flat and normalised, so dot is the cosine of the angle to the
		// checkpoint. Below 0.7 means more than about 45.6 degrees off.
		float	dot = Vector3.Dot( posd, carForward );
		
		// Both targets are reset every frame, so an arrow fades out once the checkpoint is ahead
		// again.
		leftArrow.targetAlpha = 0.0f;
		rightArrow.targetAlpha = 0.0f;
		
		if ( dot < 0.7f )
		{
			// The sign of the cross product's y component picks the side to show.
			if ( Vector3.Cross( posd, carForward ).y > 0.0f )
			{
				//turn left
				leftArrow.targetAlpha = 0.7f;
			}
			else
			{
				//turn right
				rightArrow.targetAlpha = 0.7f;
			}
		}
		
		leftArrow.Update( elapsed );
		rightArrow.Update( elapsed );
	}

	/// <summary>
	/// While checkUnlock is set, latches the next mode as soon as this run crosses its threshold
	/// and announces it once. The else branch covers races, the only other mode NewGame sets the
	/// flag for.
	/// </summary>
	public void CheckUnLock()
	{
		if ( !checkUnlock )
			return;

		if ( gameType == GAMETYPE_SCOREATTACK )
		{
			if ( score >= UNLOCK_CHALLENGE_POINTS )
			{
				PlayerPrefs.SetInt( "Challenge_Unlocked", 1 );
				AddTextRequest( "New Gamemode Unlocked!" );
				AddTextRequest( "Try Checkpoint Challenge" );
				checkUnlock = false;
			}
		}
		else if ( checkPointsDone >= UNLOCK_FREERIDE_CHECKPOINTS )
		{
			PlayerPrefs.SetInt( "Freeride_Unlocked", 1 );
			AddTextRequest( "New Gamemode Unlocked!" );
			AddTextRequest( "Try Freeride" );
			checkUnlock = false;
		}
	}
	
	/// <summary>
	/// The order matters. Checkpoints and tricks are scored before the labels are refreshed, and
	/// time is counted down after the button checks. Arrows update even while paused.
	/// </summary>
	public override bool Update( float elapsed )
	{
		// A negative gameType is the main menu, so it always has a popup open.
		if ( ( gameType < 0 ) && ( mainPopup == null ) )
		{
			mainPopup = new FrontMenuPop();
		}

		if ( mainPopup != null )
		{
			GameControlManager.Paused = true;

			mainPopup.Update( elapsed );
		}
		else
		{
			GameControlManager.Paused = false;

			CheckCheckPoints();
			UpdateAirTime( elapsed );
			UpdateSkid( elapsed );
			
			UpdateText( elapsed );
	
			CheckButtonPresses();

			if ( gameType != GAMETYPE_FREERIDE )
			{
				time -= elapsed;
				
				// Game over waits until the car is on the ground and no message is queued or
				// showing. A trick scored on landing can therefore still add time before the
				// check.
				if ( ( time < 0.0f ) && ( !GameControlManager.carValues.offGround ) && ( textRequestHead == null ) && ( slideInfo == null ) )
				{
					GameOver();
				}
				
				// Fires once per run. NewGame re-arms it and restores the label colour.
				if ( ( time <= LOW_TIME ) && ( checkLowtime ) )
				{
					AddTextRequest( "Time Low!" );

					timeText.info.color = "255,0,0,255";	

					checkLowtime = false;
				}
				
				multTimer += elapsed;
				
				// A loop rather than an if, so a frame longer than a second still applies one
				// decay step per whole second.
				while ( multTimer > 1.0f )
				{
					timeAddMultiplier *= timeReducer;
					multTimer -= 1.0f;
				}
			}

			UpdateHints( elapsed );

			CheckUnLock();
		}

		UpdateArrows( elapsed );

		return( base.Update( elapsed ) );
	}

	/// <summary>
	/// Removes the HUD if present and drops the cached references listed here.
	/// </summary>
	public void Cleanup()
	{
		if ( drivingHud != null )
		{
			game.The.ui.Remove( drivingHud );

			drivingHud = null;
			infoText = null;
			scoreText = null;
			buttonFlip = null;
			buttonPause = null;
		}
	}

	/// <summary>
	/// After the fade, frees the HUD and unused assets and forces a garbage collection. It starts a
	/// new run if bAgain is set.
	/// </summary>
	public override bool OnFadedOut( int option )
	{
		base.OnFadedOut( option );
		
		Cleanup();

		Resources.UnloadUnusedAssets();
		
		System.GC.Collect();

		if ( bAgain )
		{
			NewGame();
		}

		return( false );
	}
}
