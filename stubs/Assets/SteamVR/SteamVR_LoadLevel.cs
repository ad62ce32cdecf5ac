// Replacement for the SteamVR plugin's SteamVR_LoadLevel: a plain stand-in for the VR headset's level loader, written from the game's calls.
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a level after fading the headset's view out: Begin makes a loader that lives through
/// the load, waits the fade time, loads the level and removes itself.
/// </summary>
public class SteamVR_LoadLevel : MonoBehaviour
{
	public string levelName;
	public float fadeOutTime = 0.5f;

	public static void Begin(string levelName, bool showGrid = false, float fadeOutTime = 0.5f, float r = 0f, float g = 0f, float b = 0f, float a = 1f)
	{
		SteamVR_LoadLevel loader = new GameObject("loader").AddComponent<SteamVR_LoadLevel>();
		loader.levelName = levelName;
		loader.fadeOutTime = fadeOutTime;
		DontDestroyOnLoad(loader.gameObject);
		loader.StartCoroutine(loader.LoadLevel());
	}

	private IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(fadeOutTime);
		SceneManager.LoadScene(levelName);
		Destroy(gameObject);
	}
}
