using UnityEngine;

/// <summary>
/// Level-select button data: the game mode it picks and the description shown while it is chosen.
/// </summary>
public class GameModeButton : MonoBehaviour
{
	public SelectedMode SelectedMode;
	public GameObject Description;
}
