/*
 * Drives the main menu, the settings page, level select and the in-game pause menu through their
 * buttons and the Submit, Cancel and Menu inputs in an EngineHost-run scene, then checks
 * PlayerPrefs, engine settings, shown text and scene changes. Each test gets fresh prefs and a
 * loaded scene from Start, then presses buttons by hierarchy path with Press, which always
 * advances one frame so the handler's effects are visible to the next assertion. Settings and Get
 * look controls up under the cloned settings page, so they work only while that page is open, and
 * a null Settings is how the tests see that it closed. Every test ends by asserting that
 * EngineHost caught no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Prefs are reset before the optional setup, so anything `before` writes or registers, such as
	/// saved high scores or scene callbacks, is in place when the scene loads; the one frame after
	/// loading lets the scene's start-up code run before the test inspects it.
	/// </summary>
	static void Start(string scene, System.Action before = null)
	{
		TestLevel.NewPrefs();
		if (before != null)
			before();
		EngineHost.LoadScene(scene);
		EngineHost.Frame();
	}

	/// <summary>
	/// Calls the button's onClick listeners directly, with no pointer input; GameObject.Find sees
	/// only active objects, so pressing a hidden button fails with a NullReferenceException.
	/// </summary>
	static void Press(string path)
	{
		GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
		EngineHost.Frame();
	}

	/// <summary>
	/// Null whenever the settings page is closed, which the tests use to check that Done, Back or
	/// the Cancel input dismissed it.
	/// </summary>
	static GameObject Settings { get { return GameObject.Find("SettingsMenuGUI(Clone)"); } }

	/// <summary>
	/// The path is relative to the settings page root, e.g. "Audio/SFXVolume".
	/// </summary>
	static T Get<T>(string path) where T : Component
	{
		return Settings.transform.Find(path).GetComponent<T>();
	}

	[Fact]
	public void MenuSettingsDoneAndBackSaveEveryControl()
	{
		Start("MainMenu");
		EngineHost.Run(1f);
		// The settings page opened next builds its resolution choices from this list. Two ">"
		// presses end on 2560x1440 and the later single "<" on 1600x900, with the zero entry
		// between them.
		Maximum_GameManager.Instance.ResolutionOptions = new List<Vector2> { new Vector2(1600, 900), Vector2.zero, new Vector2(2560, 1440) };
		Press("MainMenu/Settings");
		// Controls are set directly; the label and music asserts below show that the page reacts
		// to these changes before it is closed.
		Get<Slider>("Audio/SFXVolume").value = 0.2f;
		Get<Slider>("Audio/MusicVolume").value = 0.4f;
		Get<Slider>("Controls/MouseSens").value = 8f;
		Get<Toggle>("Controls/ShowTutorials").isOn = false;
		Get<Toggle>("Controls/InvertMouse").isOn = true;
		Get<Toggle>("Graphics/Fullscreen").isOn = false;
		Get<Toggle>("DeveloperOptions/AccessAllLevels").isOn = true;
		Press("SettingsMenuGUI(Clone)/Graphics/Resolution/>");
		Press("SettingsMenuGUI(Clone)/Graphics/Resolution/>");
		Press("SettingsMenuGUI(Clone)/Graphics/AntiAliasing/<");
		Press("SettingsMenuGUI(Clone)/Graphics/VSync/>");
		Assert.Equal("MOUSE SENSITIVITY: 8", Get<Text>("Controls/MouseSensLabel").text);
		Assert.Equal("2560x1440", Get<Text>("Graphics/Resolution/Value").text);
		// Music volume follows its slider at once, before Done is pressed.
		Assert.Equal(0.4f, Music.Instance.Audio.volume);
		Press("SettingsMenuGUI(Clone)/Done");

		Assert.NotNull(GameObject.Find("MainMenu"));
		Assert.Null(Settings);
		// The SFX slider is stored under "Volume", and the AccessAllLevels toggle as the float 1
		// under "CheatMode".
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("Volume"));
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(8f, PlayerPrefs.GetFloat("MouseSens"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("CheatMode"));
		Assert.False(Maximum_GameManager.Instance.ShowTutorials);
		Assert.True(Maximum_GameManager.Instance.InvertControls);
		Assert.Equal(new[] { 2560, 1440 }, new[] { Screen.width, Screen.height });
		Assert.False(Screen.fullScreen);
		// One "<" on AntiAliasing gives 8 and one ">" on VSync gives 2 from the values the fresh
		// prefs start with.
		Assert.Equal(8, QualitySettings.antiAliasing);
		Assert.Equal(2, QualitySettings.vSyncCount);

		// Opened again it shows the saved values; Back (button, then the Cancel input) saves as Done.
		Press("MainMenu/Settings");
		Assert.Equal(0.2f, Get<Slider>("Audio/SFXVolume").value);
		Assert.True(Get<Toggle>("Controls/InvertMouse").isOn);
		Assert.Equal("8x", Get<Text>("Graphics/AntiAliasing/Value").text);
		Get<Slider>("Audio/MusicVolume").value = 1f;
		Get<Slider>("Controls/MouseSens").value = 2f;
		Get<Toggle>("Controls/InvertMouse").isOn = false;
		Get<Toggle>("Graphics/Fullscreen").isOn = true;
		Press("SettingsMenuGUI(Clone)/Graphics/Resolution/<");
		Press("SettingsMenuGUI(Clone)/Graphics/AntiAliasing/>");
		Press("SettingsMenuGUI(Clone)/Graphics/VSync/<");
		// The extra frame lets the music pick up the new slider value before it is checked.
		EngineHost.Frame();
		Assert.Equal(1f, Music.Instance.Audio.volume);
		// The button named "Cancel" is the page's Back button; its changes are checked together
		// with the next session's.
		Press("SettingsMenuGUI(Clone)/Cancel");
		Assert.NotNull(GameObject.Find("MainMenu"));
		Assert.Null(Settings);
		Press("MainMenu/Settings");
		Get<Slider>("Controls/MouseSens").value = 3f;
		// Closing with the Cancel input instead of the button also saves: mouse sensitivity 3 from
		// this session joins the values changed in the session before.
		EngineHost.Tap("Cancel");

		Assert.Null(Settings);
		Assert.Equal(1f, PlayerPrefs.GetFloat("MusicVolume"));
		Assert.Equal(1f, Music.Instance.Audio.volume);
		Assert.Equal(3f, PlayerPrefs.GetFloat("MouseSens"));
		Assert.False(Maximum_GameManager.Instance.InvertControls);
		// Each arrow steps from the previous saved value: Resolution "<" from 2560x1440 gives
		// 1600x900, AntiAliasing ">" from 8 gives 0, VSync "<" from 2 gives 1.
		Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
		Assert.True(Screen.fullScreen);
		Assert.Equal(0, QualitySettings.antiAliasing);
		Assert.Equal(1, QualitySettings.vSyncCount);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MenuSettingsClearPlayerDataOnlyAfterItsConfirmation()
	{
		Start("MainMenu");
		// A high-score key is planted so that clearing player data can be seen removing it.
		PlayerPrefs.SetInt("HighScores_Downtown_Classic_Count", 0);
		Press("MainMenu/Settings");
		Press("SettingsMenuGUI(Clone)/Credits");
		Assert.True(Get<Transform>("CreditsPanel").gameObject.activeSelf);
		// The Cancel input closes only the credits panel; the settings page stays open.
		EngineHost.Tap("Cancel");
		Assert.False(Get<Transform>("CreditsPanel").gameObject.activeSelf);

		Press("SettingsMenuGUI(Clone)/Clear player data");
		Press("SettingsMenuGUI(Clone)/Confirmation/No");
		Assert.True(PlayerPrefs.HasKey("HighScores_Downtown_Classic_Count"));
		Press("SettingsMenuGUI(Clone)/Clear player data");
		// While the confirmation is up, Cancel neither closes the page nor hides the confirmation.
		EngineHost.Tap("Cancel");
		Assert.NotNull(Settings);
		Assert.True(Get<Transform>("Confirmation").gameObject.activeSelf);
		Press("SettingsMenuGUI(Clone)/Confirmation/Yes");
		Assert.False(Get<Transform>("Confirmation").gameObject.activeSelf);
		// Yes removes the planted high-score key and every key the settings page writes.
		foreach (string key in new[] { "HighScores_Downtown_Classic_Count", "Volume", "MusicVolume", "MouseSens", "ShowTutorials", "InvertControls" })
			Assert.False(PlayerPrefs.HasKey(key), key);
		// Back then saves what the page shows, so the sound stays on.
		EngineHost.Tap("Cancel");
		Assert.Null(Settings);
		// 0.75 is the volume the page shows once its keys are gone; the music only reaches it
		// after the scene has run on.
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume"));
		EngineHost.Run(0.5f);
		Assert.Equal(0.75f, Music.Instance.Audio.volume);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Loads the table saved for the city and mode, inserts each value at its index so the first
	/// argument is rank 0, and saves it back. The value is passed twice and startPopulation last,
	/// which the percent rows use: 3 of 4 shows "...75%".
	/// </summary>
	static void SaveScores(string city, SelectedMode mode, int startPopulation, params int[] values)
	{
		HighScores table = HighScores.LoadFromPlayerPrefs(city, mode.ToString());
		for (int i = 0; i < values.Length; i++)
			table.InsertScore(i, new Score("MAX", city, mode.ToString(), values[i], 0, values[i], 0, 0, 0, 0, "", 0, 0, startPopulation));
		table.SaveToPlayerPrefs();
	}

	static string[] Rows()
	{
		// Keeps the texts at odd positions under Scores, the value column, e.g. "...1100".
		return GameObject.Find("LevelSelect/Scores").GetComponentsInChildren<Text>().Where((t, i) => i % 2 == 1).Select(t => t.text).ToArray();
	}

	static bool Shown(string path) { return GameObject.Find(path) != null; }

	/// <summary>
	/// Holds the axis for one frame and releases it for another, so the menu sees exactly one step
	/// and the next Move counts as a new one.
	/// </summary>
	static void Move(string axis, float value)
	{
		EngineHost.Axis(axis, value);
		EngineHost.Frame();
		EngineHost.Axis(axis, 0f);
		EngineHost.Frame();
	}

	[Fact]
	public void MenuLevelSelectWrapsTheCitiesListsTheTopTenAndLoadsTheCityInTheChosenMode()
	{
		Start("LevelSelect", () =>
		{
			// Eleven classic scores, so the top ten shown after Submit run from 1100 down to 200
			// and the 100 is dropped.
			SaveScores("Snow", SelectedMode.Classic, 0, 1100, 1000, 900, 800, 700, 600, 500, 400, 300, 200, 100);
			// Elimination scores show as a share of the start population: Snow's 3 of 4 is
			// "...75%", Downtown's 1 of 4 is "...25%".
			SaveScores("Snow", SelectedMode.GmanElimination, 4, 3);
			SaveScores("Downtown", SelectedMode.GmanElimination, 4, 1);
		});
		Text name = GameObject.Find("LevelSelect/LevelName").GetComponent<Text>();
		Assert.Equal("Downtown", name.text);
		Assert.Equal(new[] { "...25%" }, Rows());
		// Prev from the first city wraps to "Generate Your Own". Two Nexts pass Downtown to Snowy
		// Town, Horizontal +1 reaches Desert Town, and -0.9 is still enough to step back to Snowy
		// Town.
		Press("LevelSelect/Prev");
		Assert.Equal("Generate Your Own", name.text);
		Press("LevelSelect/Next");
		Press("LevelSelect/Next");
		Move("Horizontal", 1f);
		Assert.Equal("Desert Town", name.text);
		Move("Horizontal", -0.9f);
		Assert.Equal("Snowy Town", name.text);
		Assert.Equal(new[] { "...75%" }, Rows());
		EngineHost.Run(1.5f);
		// After 1.5 seconds the globe has turned to within 8.5 degrees of the Snowy Town view at
		// 90 degrees yaw.
		Assert.True(Quaternion.Angle(GameObject.Find("LevelSelect/Earth").transform.rotation, Quaternion.Euler(0, 90, 0)) < 8.5f);
		Assert.True(Shown("LevelSelect/UFOEffect"));

		// Submit opens the game modes on Classic and hides the city arrows.
		EngineHost.Tap("Submit");
		EngineHost.Frame();
		Assert.True(Shown("LevelSelect/GameModes/ClassicDescription"));
		Assert.False(Shown("LevelSelect/Prev"));
		Assert.Equal(Enumerable.Range(2, 10).Reverse().Select(i => "..." + i * 100), Rows());
		Press("LevelSelect/GameModes/Zen");
		Assert.Empty(Rows());
		Assert.False(Shown("LevelSelect/GameModes/ClassicDescription"));
		// Vertical -1 moves the mode choice from Zen to GmanElimination, which switches the
		// description and the score rows.
		Move("Vertical", -1f);
		Assert.True(Shown("LevelSelect/GameModes/GmanEliminationDescription"));
		Assert.Equal(new[] { "...75%" }, Rows());

		Press("LevelSelect/Accept");
		// Accept loads the scene named "Snow" in the chosen mode within five seconds.
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "Snow", 5f));
		Assert.Equal(SelectedMode.GmanElimination, Maximum_GameManager.Instance.CurrentMode);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MenuLevelSelectCustomCityPanelSetsTypeAndSizeAndLoadsTheGeneratedCity()
	{
		int loads = 0;
		// Counts builds of the GenerateYourOwn scene; the run after it loads checks that it is
		// loaded exactly once.
		Start("LevelSelect", () => EngineHost.Scene("GenerateYourOwn", () => loads++));
		Press("LevelSelect/Prev");
		// The first Accept opens the game modes; on "Generate Your Own" the second opens the
		// custom city panel instead of loading.
		Press("LevelSelect/Accept");
		Press("LevelSelect/Accept");
		Assert.True(Shown("LevelSelect/GenerateYourOwn"));
		Assert.False(Shown("LevelSelect/GameModes"));
		Assert.Equal(TestGenerationController.Type.City, TestGenerationController.type);
		Press("LevelSelect/GenerateYourOwn/Size 2");
		Assert.Equal(TestGenerationController.Size.Long, TestGenerationController.size);
		Move("Horizontal", 1f);
		Assert.Equal(TestGenerationController.Size.Small, TestGenerationController.size);
		Assert.True(GameObject.Find("LevelSelect/GenerateYourOwn/SizeHighlight").GetComponent<Image>().enabled);
		// Vertical moves the highlight from the size row to the type row, so Horizontal -1 now
		// changes the type to Rural and the size highlight turns off.
		Move("Vertical", 1f);
		Move("Horizontal", -1f);
		Assert.Equal(TestGenerationController.Type.Rural, TestGenerationController.type);
		Assert.False(GameObject.Find("LevelSelect/GenerateYourOwn/SizeHighlight").GetComponent<Image>().enabled);

		EngineHost.Tap("Cancel");
		Assert.True(Shown("LevelSelect/GameModes"));
		Assert.False(Shown("LevelSelect/GenerateYourOwn"));
		Press("LevelSelect/GameModes/Zen");
		Press("LevelSelect/Accept");
		// Accept from Zen reopens the panel, and the two Submits start generation with the type
		// chosen before.
		EngineHost.Tap("Submit");
		EngineHost.Tap("Submit");
		Assert.True(TestGenerationController.cameFromLevelSelect);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "GenerateYourOwn", 5f));
		EngineHost.Run(2f);
		Assert.Equal(1, loads);
		Assert.Equal(SelectedMode.Zen, Maximum_GameManager.Instance.CurrentMode);
		Assert.Equal(TestGenerationController.Type.Rural, TestGenerationController.type);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MenuLevelSelectCancelStepsBackAndReturnsToTheMainMenu()
	{
		Start("MainMenu");
		EngineHost.LoadScene("LevelSelect");
		EngineHost.Frame();
		Press("LevelSelect/Accept");
		EngineHost.Tap("Cancel");
		Assert.True(Shown("LevelSelect/Prev"));
		Assert.False(Shown("LevelSelect/GameModes"));
		// Accept then Cancel returns to the city choice, and Back leaves for the main menu within
		// one second.
		Press("LevelSelect/Back");
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 1f));
		EngineHost.Frames(2);
		Assert.Empty(EngineHost.Exceptions);
	}

	static void Level()
	{
		// The contents of the Downtown scene: an event system and an FPS Engine.
		Scenes.EventSystemObject();
		new GameObject("Engine").AddComponent<Engine>().GameType = GameType.FPS;
	}

	[Fact]
	public void MenuPausesTheLevelAndResumeRestartSettingsAndQuitDoWhatTheySay()
	{
		Start("MainMenu", () =>
		{
			EngineHost.Build(() =>
			{
				TestLevel.Bare("Vehicle_GlobalControl", "Destruct_FPS_GameManager");
			});
			EngineHost.Scene("Downtown", Level);
		});
		EngineHost.Run(2f);
		EngineHost.LoadScene("Downtown");
		EngineHost.Run(4f);
		Engine engine = Engine.Instance;
		GameObject menu = IngameMenu.Instance.gameObject;
		Assert.False(menu.activeSelf);
		Assert.True(Music.Instance.Audio.isPlaying);

		// Menu pauses: the menu shows, time stops and the music stops; Resume undoes all three.
		EngineHost.Tap("Menu");
		Assert.True(menu.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Music.Instance.Audio.isPlaying);
		Press("IngameMenu(Clone)/Resume");
		Assert.False(menu.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Music.Instance.Audio.isPlaying);
		// Two Menu taps open and close the menu, leaving the game running.
		EngineHost.Tap("Menu");
		EngineHost.Tap("Menu");
		Assert.False(menu.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		EngineHost.Tap("Menu");
		// Settings hides the pause menu; Done brings it back, still paused.
		Press("IngameMenu(Clone)/Settings");
		Assert.False(menu.activeSelf);
		Press("SettingsMenuGUI(Clone)/Done");
		Assert.True(menu.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		// Restart resets the time scale before reloading, and the wait requires a new Engine, not
		// the old one.
		Press("IngameMenu(Clone)/Restart");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => Engine.Instance != engine && Engine.Instance != null, 5f));
		Assert.Equal("Downtown", EngineHost.ActiveScene);
		Assert.False(IngameMenu.Instance.gameObject.activeSelf);

		// After the round is over "Menu" no longer pauses.
		Engine.Instance.GameOver = true;
		EngineHost.Tap("Menu");
		Assert.False(IngameMenu.Instance.gameObject.activeSelf);
		Engine.Instance.GameOver = false;
		EngineHost.Tap("Menu");
		// Quit also resets the time scale before returning to the main menu.
		Press("IngameMenu(Clone)/Quit");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "MainMenu", 5f));
		EngineHost.Frames(2);
		Assert.Empty(EngineHost.Exceptions);
	}
}
