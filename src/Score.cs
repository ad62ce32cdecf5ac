using System.Globalization;
using UnityEngine;

/// <summary>
/// One finished run as the high-score table keeps it: the player's initials, where and how it was
/// played, and the round's statistics.
/// </summary>
public class Score
{
	public string Username;
	public string City;
	public string Mode;
	public int ScoreValue;
	public int Overrides;
	public int Kills;
	public int VehiclesDestroyed;
	public int BuildingsDestroyed;
	public int SpecialsDestroyed;
	public int BestCombo;
	public string BestEntityName;
	public int BestEntityScore;
	public float TimeLeft;
	public int StartPopulation;

	public Score(string username, string city, string mode, int scoreValue, int overrides, int kills,
		int vehiclesDestroyed, int buildingsDestroyed, int specialsDestroyed, int bestCombo,
		string bestEntityName, int bestEntityScore, float timeLeft, int startPopulation)
	{
		Username = username;
		City = city;
		Mode = mode;
		ScoreValue = scoreValue;
		Overrides = overrides;
		Kills = kills;
		VehiclesDestroyed = vehiclesDestroyed;
		BuildingsDestroyed = buildingsDestroyed;
		SpecialsDestroyed = specialsDestroyed;
		BestCombo = bestCombo;
		BestEntityName = bestEntityName;
		BestEntityScore = bestEntityScore;
		TimeLeft = timeLeft;
		StartPopulation = startPopulation;
	}

	/// <summary>
	/// Share of the level's G-men killed, as a whole percentage (0 when the level had none).
	/// </summary>
	public int GManPercent()
	{
		if (StartPopulation == 0)
		{
			return 0;
		}
		return Kills * 100 / StartPopulation;
	}

	/// <summary>
	/// The score as one tab-separated PlayerPrefs string; the entity name goes last, so it may hold
	/// any character.
	/// </summary>
	internal string ToPrefsString()
	{
		return string.Join("\t", Username, City, Mode, ScoreValue, Overrides, Kills, VehiclesDestroyed,
			BuildingsDestroyed, SpecialsDestroyed, BestCombo, BestEntityScore,
			TimeLeft.ToString(CultureInfo.InvariantCulture), StartPopulation, BestEntityName);
	}

	internal static Score FromPrefsString(string saved)
	{
		string[] fields = saved.Split('\t', 14);
		return new Score(fields[0], fields[1], fields[2], int.Parse(fields[3]), int.Parse(fields[4]), int.Parse(fields[5]), int.Parse(fields[6]),
			int.Parse(fields[7]), int.Parse(fields[8]), int.Parse(fields[9]), fields[13], int.Parse(fields[10]),
			float.Parse(fields[11], CultureInfo.InvariantCulture), int.Parse(fields[12]));
	}
}
