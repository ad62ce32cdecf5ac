// Replacement for Steamworks.NET's SteamManager: a plain stand-in for the Steam client service, written from the game's calls.
using UnityEngine;

/// <summary>
/// Stands for the Steam client connection: Initialized while a SteamManager is alive in the scene.
/// </summary>
public class SteamManager : MonoBehaviour
{
	private static SteamManager s_Instance;

	public static bool Initialized
	{
		get { return s_Instance != null; }
	}

	private void Awake()
	{
		s_Instance = this;
	}
}
