/*
 * Singly linked node holding one queued on-screen message.
 */
using UnityEngine;

public class TextRequest
{
	public string		text;

	public TextRequest	next;

	// constructors
	public TextRequest()
	{
	}
}
