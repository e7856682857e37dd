using UnityEngine;

/// <summary>
/// Base of the popups: the layout named rootName slides in from onDirection over inTime, and out
/// to offDirection over outTime, then FinishedSlideIn or FinishedSlideOut is called.
/// </summary>
public class SlideOn
{
	public const int SLIDE_NONE = 0;
	public const int SLIDE_IN = 1;
	public const int SLIDE_OUT = 2;
	
	public string rootName = string.Empty;
	public float inTime = 0.0f;
	public float outTime = 0.0f;
	
	//Where the popup comes from and goes to, in screen sizes
	public Vector2 onDirection = new Vector2(0.0f, 1.0f);
	public Vector2 offDirection = new Vector2(0.0f, -1.0f);
	
	//What the popup was closed for, so FinishedSlideOut can act on it
	public int choice = -1;
	
	Priralin.UIControl root = null;
	Priralin.UIControl_Button buttonOptions = null;
	Priralin.UIControl_Button buttonHelp = null;
	Priralin.UIControl_Button buttonStats = null;
	
	int sliding = SLIDE_NONE;
	float slideTimer = 0.0f;
	
	public void StartSlideIn()
	{
		AddControls();
		root.position = onDirection;
		sliding = SLIDE_IN;
		slideTimer = 0.0f;
	}
	
	public void StartSlideOut()
	{
		sliding = SLIDE_OUT;
		slideTimer = 0.0f;
	}
	
	public virtual void AddControls()
	{
		root = Priralin.UISystem.CreateControl<Priralin.UIControl>(rootName);
		game.The.ui.Add<Priralin.UIControl>(root, true, -1);
		
		//Not every popup has these
		buttonOptions = root.FindControl<Priralin.UIControl_Button>("buttonOptions", true);
		buttonHelp = root.FindControl<Priralin.UIControl_Button>("buttonHelp", true);
		buttonStats = root.FindControl<Priralin.UIControl_Button>("buttonStats", true);
	}
	
	public void RemoveControls()
	{
		if (root == null)
			return;
		
		game.The.ui.Remove(root);
		root = null;
	}
	
	public void Cleanup()
	{
		RemoveControls();
		sliding = SLIDE_NONE;
	}
	
	public virtual void FinishedSlideIn()
	{
	}
	
	public virtual void FinishedSlideOut()
	{
		RemoveControls();
	}
	
	/// <summary>
	/// The Options, Help and Stats buttons that several popups share. Returns true when one was
	/// pressed, and the popup it leads to has taken this one's place.
	/// </summary>
	public bool CheckCommonButtons()
	{
		if (buttonOptions != null && buttonOptions.ClickedOnce())
			game.mainScreen.SwitchToOptions();
		else if (buttonHelp != null && buttonHelp.ClickedOnce())
			game.mainScreen.SwitchToHelp();
		else if (buttonStats != null && buttonStats.ClickedOnce())
			game.mainScreen.SwitchToStats();
		else
			return false;
		
		return true;
	}
	
	public virtual void Update(float elapsed)
	{
		if (sliding == SLIDE_NONE)
			return;
		
		slideTimer += elapsed;
		float slideTime = (sliding == SLIDE_IN) ? inTime : outTime;
		float done = (slideTimer < slideTime) ? slideTimer / slideTime : 1.0f;
		
		if (root != null)
			root.position = (sliding == SLIDE_IN) ? onDirection * (1.0f - done) : offDirection * done;
		
		if (done < 1.0f)
			return;
		
		if (sliding == SLIDE_IN)
		{
			sliding = SLIDE_NONE;
			FinishedSlideIn();
		}
		else
		{
			sliding = SLIDE_NONE;
			FinishedSlideOut();
		}
	}
}
