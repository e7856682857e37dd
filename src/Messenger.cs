using UnityEngine;

/// <summary>
/// Told when a popup or a sliding message it started has finished; each does nothing unless
/// overridden.
/// </summary>
public class Messenger
{
	//choice is the button pressed (1 or 2), passParam whatever the popup was made with
	public virtual void ChoiceMade(int choice, int passParam)
	{
	}
	
	public virtual void SlideFinished()
	{
	}
}
