/*
 * Main runs in a fixed order: Scenes.Register must reset the host and set the PlayerPrefs file
 * before the first LoadScene, and after that reads of live objects alternate with EngineHost.Run
 * or Frame calls that move the clock. Show stamps each line with Time.realtimeSinceStartup, and
 * Visible turns a hierarchy path into the quoted text of its Text component.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the Unity player's part on the engine stand-in - loads "MainMenu", runs frames,
/// presses Start, and prints what the player would see until "LevelSelect" has loaded.
/// </summary>
public static class Program
{
	static void Show(string what)
	{
		Console.WriteLine(string.Format("[{0,5:0.00} s] {1}", Time.realtimeSinceStartup, what));
	}

	static string Visible(string path)
	{
		GameObject go = GameObject.Find(path);
		Text text = go == null ? null : go.GetComponent<Text>();
		// A path that finds no object and an object with no Text component both print as (hidden).
		return text == null ? "(hidden)" : "\"" + text.text + "\"";
	}

	public static void Main()
	{
		Scenes.Register(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
		EngineHost.LoadScene("MainMenu");
		Show("scene " + EngineHost.ActiveScene + ", buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
		Show("volume " + AudioListener.volume + ", music " + (Music.Instance.Audio.isPlaying ? Music.Instance.Audio.clip.name : "off"));
		EngineHost.Run(1.9f);
		// Read after 1.9 s and again 0.15 s later; Scenes.MainMenu builds the Version panel
		// inactive, so the two lines show whether it appeared in between.
		Show("version label " + Visible("MainMenu/Version/VersionLabel"));
		EngineHost.Run(0.15f);
		Show("version label " + Visible("MainMenu/Version/VersionLabel"));
		EngineHost.Run(0.1f);
		Show("volume " + AudioListener.volume + ", settings: Volume " + PlayerPrefs.GetFloat("Volume") + ", MusicVolume " + PlayerPrefs.GetFloat("MusicVolume") + ", MouseSens " + PlayerPrefs.GetFloat("MouseSens"));

		Show("pressing Start");
		GameObject.Find("MainMenu/Start").GetComponent<Button>().onClick.Invoke();
		string last = null;
		// The 600-frame cap ends the wait even if LevelSelect never loads.
		for (int i = 0; i < 600 && EngineHost.ActiveScene != "LevelSelect"; i++)
		{
			EngineHost.Frame();
			Text loading = Maximum_GameManager.Instance.LoadingScreen.loadingText;
			string seen = "loading screen up, text \"" + loading.text + "\"" + (loading.gameObject.activeInHierarchy ? "" : " (hidden for this scene)");
			if (seen != last)
				Show(seen);
			last = seen;
		}
		EngineHost.Run(1f);
		Show("scene " + EngineHost.ActiveScene + ", city " + Visible("LevelSelect/LevelName") + ", loading screen " + (Maximum_GameManager.Instance.LoadingScreen.gameObject.activeSelf ? "up" : "gone"));
		foreach (Exception e in EngineHost.Exceptions)
			Console.WriteLine("exception: " + e);
	}
}
