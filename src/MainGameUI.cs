using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-level HUD, which also runs the round: each frame it counts the GameSettings timer down and
/// shows score, multiplier and time left. When the time is up (not in Zen), or in GmanElimination
/// once every G-man of the level is gone, it ends the round once: game over, end music, the
/// camera's end orbit and the initials entry.
/// </summary>
public class MainGameUI : MonoBehaviour
{
	public static MainGameUI Instance;

	public Text ScoreText;
	public Text MultiplierText;
	public Text TimeText;
	public Text InstructionsText;
	/// <summary>
	/// Control text of each InstructionType, indexed by its value.
	/// </summary>
	public string[] InstructionTexts;
	public Text ConsoleText;
	public GameObject Fullmap;
	public GameObject FullmapPlayerIcon;
	public GameObject MinimapPlayerIcon;

	/// <summary>
	/// The Engine's StartPopulation, taken once the level is generated.
	/// </summary>
	internal int startPopulation;

	private bool populationTaken;
	private bool roundOver;
	private readonly List<string> consoleMessages = new List<string>();
	private readonly List<float> consoleMessageEnds = new List<float>();

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		GameSettings settings = GameSettings.Instance;
		if (!populationTaken && Engine.Instance.LevelGenerated)
		{
			startPopulation = Engine.Instance.StartPopulation;
			populationTaken = true;
		}
		// The clock stops with the round, so the time left is what the score keeps.
		if (!roundOver)
		{
			settings.UpdateTimer(Time.deltaTime);
		}

		ScoreText.text = settings.Score.ToString();
		MultiplierText.text = "x" + settings.scoreMultiplier;
		TimeSpan left = TimeSpan.FromSeconds(Mathf.Max(0, settings.TimeLeftInSeconds));
		TimeText.text = string.Format("{0:D2}:{1:D2}", left.Minutes, left.Seconds);

		for (int i = consoleMessages.Count - 1; i >= 0; i--)
		{
			if (Time.time >= consoleMessageEnds[i])
			{
				consoleMessages.RemoveAt(i);
				consoleMessageEnds.RemoveAt(i);
			}
		}
		ConsoleText.text = string.Join("\n", consoleMessages);

		if (roundOver)
		{
			return;
		}
		SelectedMode mode = Maximum_GameManager.Instance.CurrentMode;
		if (mode != SelectedMode.Zen && settings.TimeLeftInSeconds <= 0)
		{
			EndRound(true);
		}
		else if (mode == SelectedMode.GmanElimination && startPopulation > 0 && Engine.Instance.TotalPopulation <= 0)
		{
			EndRound(false);
		}
	}

	private void EndRound(bool timesUp)
	{
		roundOver = true;
		Engine.Instance.GameOver = true;
		if (timesUp)
		{
			Engine.Instance.TimesUp = true;
		}
		if (Music.Instance != null)
		{
			Music.Instance.GoToEndGameMusic();
		}
		// The orbit needs the camera free of any followed machine.
		if (RtsCamera.Instance.IsFollowing)
		{
			RtsCamera.Instance.EndFollow();
		}
		RtsCamera.Instance.GetComponent<EndOfLevelOrbit>().EndLevel();
		GameObject nameInput = Instantiate(Resources.Load("GUI/PlayerNameInput")) as GameObject;
		// Once the initials are in, the pause menu comes back for Restart or Quit.
		nameInput.GetComponent<PlayerNameInput>().CallerMenu = IngameMenu.Instance.gameObject;
	}

	/// <summary>
	/// Shows the control text of the machine just taken over.
	/// </summary>
	public void UpdateInstructions(InstructionType type)
	{
		InstructionsText.text = (int)type < InstructionTexts.Length ? InstructionTexts[(int)type] : string.Empty;
	}

	public void FullmapToggle(bool on)
	{
		Fullmap.SetActive(on);
	}

	/// <summary>
	/// Shows a line in the HUD console for the given seconds.
	/// </summary>
	public void AddConsoleMessage(string message, float seconds)
	{
		consoleMessages.Add(message);
		consoleMessageEnds.Add(Time.time + seconds);
	}
}
