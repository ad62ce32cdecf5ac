// Replacement for the bl_Notifier package (Notifier, PlaceScreen): a small working stand-in written from the game's calls.
using UnityEngine;

public enum PlaceScreen
{
	MiddleRight
}

/// <summary>
/// One notification: title and text, where on screen it goes and for how many seconds.
/// </summary>
public class Notifier
{
	public string m_Title;
	public string m_Text;
	public PlaceScreen m_Place;
	public float m_Time = 3f;

	public Notifier(string title, string text, Sprite icon, NotifierType type)
	{
		m_Title = title;
		m_Text = text;
	}
}
