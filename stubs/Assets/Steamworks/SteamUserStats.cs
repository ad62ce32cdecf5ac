// Replacement for Steamworks.NET's SteamUserStats: a plain stand-in for the Steam achievements service, written from the game's calls.
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Achievements kept in memory: SetAchievement unlocks one, StoreStats stores what is unlocked.
	/// </summary>
	public static class SteamUserStats
	{
		public static readonly HashSet<string> Unlocked = new HashSet<string>();
		public static readonly HashSet<string> Stored = new HashSet<string>();

		public static bool SetAchievement(string name)
		{
			Unlocked.Add(name);
			return true;
		}

		public static bool StoreStats()
		{
			Stored.UnionWith(Unlocked);
			return true;
		}
	}
}
