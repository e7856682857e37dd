using UnityEngine;

/// <summary>
/// One message that slides in, stays for SHOW_TIME seconds and slides out, then tells its
/// Messenger through SlideFinished.
/// </summary>
public class SlideText : SlideOn
{
	public const float SHOW_TIME = 1.0f;
	
	Messenger callback;
	string text;
	float showTimer = -1.0f;
	
	public SlideText(Messenger pass, string txt)
	{
		rootName = "slideText";
		inTime = 0.3f;
		outTime = 0.3f;
		
		//In from the right, out to the left
		onDirection = new Vector2(1.0f, 0.0f);
		offDirection = new Vector2(-1.0f, 0.0f);
		
		callback = pass;
		text = txt;
		StartSlideIn();
	}
	
	public override void AddControls()
	{
		base.AddControls();
		
		game.The.ui.FindControl<Priralin.UIControl_Label>("slideLabel", true).text = text;
	}
	
	public override void FinishedSlideIn()
	{
		base.FinishedSlideIn();
		showTimer = SHOW_TIME;
	}
	
	public override void FinishedSlideOut()
	{
		base.FinishedSlideOut();
		callback.SlideFinished();
	}
	
	public override void Update(float elapsed)
	{
		if (showTimer > 0.0f)
		{
			showTimer -= elapsed;
			if (showTimer <= 0.0f)
				StartSlideOut();
		}
		
		base.Update(elapsed);
	}
}
