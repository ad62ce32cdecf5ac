/*
 * Tests the main menu scene end to end. Startup writes default prefs, plays the menu music, and
 * reveals the version label and sound after about two seconds. Start fades the loading screen in,
 * loads LevelSelect and fades it out. Settings swaps menus and Quit saves. Stored settings survive
 * startup, and the music fades in and cross-fades to the next track. Buttons are pressed by
 * invoking their onClick, and time is driven through EngineHost.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainMenuTests
{
	static void Press(string path)
	{
		// Invokes the click listeners directly, with no pointer events.
		GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void StartUpShowsTheVersionThenSoundAndStartLoadsLevelSelectBehindTheLoadingScreen()
	{
		TestLevel.NewPrefs();
		EngineHost.LoadScene("MainMenu");
		// New prefs must get volume 0.75, music 0.75 and mouse sensitivity 5.
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume"));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(5f, PlayerPrefs.GetFloat("MouseSens"));
		Assert.True(Maximum_GameManager.Instance.ShowTutorials);
		Assert.False(Maximum_GameManager.Instance.InvertControls);
		Assert.Equal("MenuMusic", Music.Instance.Audio.clip.name);

		// At 1.9 seconds the version is still hidden and the listener silent; by 2.1 seconds both
		// are on.
		EngineHost.Run(1.9f);
		Assert.False(GameObject.Find("MainMenu").transform.Find("Version").gameObject.activeSelf);
		Assert.Equal(0f, AudioListener.volume);
		EngineHost.Run(0.2f);
		Assert.Equal("v" + Maximum_GameManager.VersionNumber, GameObject.Find("MainMenu/Version/VersionLabel").GetComponent<Text>().text);
		Assert.Equal(1f, AudioListener.volume);

		Press("MainMenu/Start");
		Image fade = Maximum_GameManager.Instance.LoadingScreen.fade;
		// The fade must reach full opacity while MainMenu is still active.
		Assert.True(EngineHost.RunUntil(() => fade.color.a == 1f, 1f));
		Assert.Equal("MainMenu", EngineHost.ActiveScene);
		Text loading = Maximum_GameManager.Instance.LoadingScreen.loadingText;
		Assert.True(EngineHost.RunUntil(() => loading.text.StartsWith("LOADING "), 2f));
		Assert.True(Maximum_GameManager.Instance.LoadingScreen.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "LevelSelect", 5f));
		EngineHost.Run(1f);
		Assert.Equal(0f, fade.color.a);
		Assert.False(Maximum_GameManager.Instance.LoadingScreen.gameObject.activeSelf);

		// Without a loading screen the load still runs.
		Maximum_GameManager.Instance.LoadingScreen = null;
		// Starts the load coroutine by name with no loading screen set.
		Maximum_GameManager.Instance.StartCoroutine("LoadScene", "MainMenu");
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 5f));
		EngineHost.Run(1f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SettingsSwapsTheMenusAndQuitQuits()
	{
		// NewPrefs returns the prefs file path, used below to read back what Quit wrote.
		string file = TestLevel.NewPrefs();
		EngineHost.LoadScene("MainMenu");
		EngineHost.Frame();
		Press("MainMenu/Settings");
		Assert.Null(GameObject.Find("MainMenu"));
		Assert.NotNull(GameObject.Find("SettingsMenuGUI(Clone)"));
		GameObject.Find("SettingsMenuGUI(Clone)/Audio/MusicVolume").GetComponent<Slider>().value = 0.3f;
		Press("SettingsMenuGUI(Clone)/Done");
		Assert.NotNull(GameObject.Find("MainMenu"));
		Press("MainMenu/Quit");
		Assert.True(EngineHost.QuitRequested);
		// Quitting wrote the saved settings to the prefs file.
		EngineHost.PlayerPrefsFile = file;
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void StoredSettingsAreKeptAndTheMusicFadesInTheMenuTrackThenCrossFades()
	{
		TestLevel.NewPrefs();
		PlayerPrefs.SetFloat("MusicVolume", 0.4f);
		PlayerPrefs.SetInt("InvertControls", 1);
		EngineHost.LoadScene("MainMenu");
		Assert.NotNull(GameObject.Find("SplashScreenGUI(Clone)"));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume"));
		Assert.True(Maximum_GameManager.Instance.InvertControls);
		AudioSource audio = Music.Instance.Audio;
		Assert.True(EngineHost.RunUntil(() => Music.Instance.CurrentTrack == Music.Instance.MenuMusic, 1f));
		Assert.True(audio.isPlaying);
		Assert.True(audio.volume < 0.1f);
		EngineHost.Run(0.5f);
		// The fade-in must end at the stored 0.4, not the default.
		Assert.Equal(0.4f, audio.volume, 2);

		Music.Instance.GoToNextTrack();
		// Six frames into the change the old clip still plays, at a volume lowered to between 0.1
		// and 0.3.
		EngineHost.Frames(6);
		Assert.Equal("MenuMusic", audio.clip.name);
		Assert.InRange(audio.volume, 0.1f, 0.3f);
		Assert.True(EngineHost.RunUntil(() => audio.clip.name == "Track1", 1f));
		Assert.True(audio.isPlaying);
		EngineHost.Run(0.5f);
		Assert.Equal(0.4f, audio.volume, 2);
		Assert.Empty(EngineHost.Exceptions);
	}
}
