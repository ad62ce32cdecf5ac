using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top-10 table of one city scene and game mode, kept in PlayerPrefs, plus the last initials
/// entered.
/// </summary>
public class HighScores
{
	private const int MaxScores = 10;
	private const string PreviousUsernameKey = "PreviousUsername";

	/// <summary>
	/// Highest first.
	/// </summary>
	public List<Score> Scores = new List<Score>();
	private readonly string key;

	private HighScores(string city, string mode)
	{
		key = "HighScores_" + city + "_" + mode;
	}

	public static HighScores LoadFromPlayerPrefs(string city, string mode)
	{
		HighScores table = new HighScores(city, mode);
		int count = PlayerPrefs.GetInt(table.key + "_Count", 0);
		for (int i = 0; i < count; i++)
		{
			table.Scores.Add(Score.FromPrefsString(PlayerPrefs.GetString(table.key + "_" + i)));
		}
		return table;
	}

	/// <summary>
	/// Inserts at the given rank; scores pushed below the tenth place drop out.
	/// </summary>
	public void InsertScore(int index, Score score)
	{
		Scores.Insert(index, score);
		if (Scores.Count > MaxScores)
		{
			Scores.RemoveRange(MaxScores, Scores.Count - MaxScores);
		}
	}

	public void SaveToPlayerPrefs()
	{
		for (int i = 0; i < Scores.Count; i++)
		{
			PlayerPrefs.SetString(key + "_" + i, Scores[i].ToPrefsString());
		}
		PlayerPrefs.SetInt(key + "_Count", Scores.Count);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The three initials entered last, "AAA" when none were saved.
	/// </summary>
	public static string LoadPreviousUsername()
	{
		return PlayerPrefs.GetString(PreviousUsernameKey, "AAA");
	}

	public static void SavePreviousUsername(string username)
	{
		PlayerPrefs.SetString(PreviousUsernameKey, username);
	}

	public static string GetCurrentCityName()
	{
		return Application.loadedLevelName;
	}

	public static string GetCurrentGameMode()
	{
		return Maximum_GameManager.Instance.CurrentMode.ToString();
	}
}
