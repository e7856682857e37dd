// Stand-in for the advert service, which is not rebuilt here: it shows nothing and answers at once.
public static class Adverts
{
	public static void ShowFullscreen(System.Action onClosed)
	{
		if (onClosed != null)
			onClosed();
	}
}
