/*
 * Builds every object the start needs, in code. Register resets the engine host, points it at the
 * PlayerPrefs file, creates six prefabs inside EngineHost.Build, and registers MainMenu,
 * LevelSelect and one near-empty scene per city, each by name with a builder delegate. The helpers
 * Panel, Label, MakeButton, MakeSlider and ScrollMenu each create a named child object, so the
 * names given here become the hierarchy paths that GameObject.Find looks up, such as
 * "MainMenu/Start". Each builder sets the game components' fields and points button listeners
 * straight at their methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does what the Unity editor's scene and prefab files do for the start: builds the prefabs and the
/// "MainMenu" and "LevelSelect" scenes from the game's own classes. Art is left blank.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The order is shared by index with the display names in GameSettingsPrefab and with the four
	/// rotations in LevelSelect's cityRot, so adding, removing or reordering a scene here means
	/// changing those lists too.
	/// </summary>
	public static readonly string[] CityScenes = { "Downtown", "Snow", "Desert", "GenerateYourOwn" };

	/// <summary>Resets the engine stand-in and registers the prefabs and scenes of the start.</summary>
	public static void Register(string playerPrefsFile)
	{
		// Reset comes first so that a second Register starts from an empty host, and the
		// PlayerPrefs file is set before any prefab or scene is built.
		EngineHost.Reset();
		EngineHost.PlayerPrefsFile = playerPrefsFile;
		EngineHost.Build(() =>
		{
			EngineHost.Prefab(GameManagers(), "_GameManagers");
			EngineHost.Prefab(new GameObject("SplashScreenGUI"), "GUI/SplashScreenGUI");
			EngineHost.Prefab(SettingsMenu(), "GUI/SettingsMenuGUI");
			EngineHost.Prefab(IngameMenuPrefab(), "GUI/IngameMenu");
			EngineHost.Prefab(GameSettingsPrefab(), "GameSettings");
			var uiSounds = new GameObject("UISounds").AddComponent<UISounds>();
			// Only this prefab copy gets a ButtonHit clip; the UISounds object that MainMenu
			// builds gets none.
			uiSounds.ButtonHit = Clip("ButtonHit", 0.2f);
			EngineHost.Prefab(uiSounds.gameObject, "GUI/UISounds");
		});
		EngineHost.Scene("MainMenu", MainMenu);
		EngineHost.Scene("LevelSelect", LevelSelect);
		foreach (string city in CityScenes)
			EngineHost.Scene(city, () => new GameObject(city));
	}

	public static AudioClip Clip(string name, float seconds)
	{
		// Samples are seconds times 44100, truncated: 0.2 s gives 8820 mono samples, and
		// AudioClip.length reads back 8820 / 44100 = 0.2 s. A length under one sample truncates to
		// 0, and AudioClip.Create throws on that.
		AudioClip clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		return clip;
	}

	public static Text Label(Transform parent, string name, string text = "")
	{
		var go = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale instead of
		// recalculating them to hold its world position.
		go.transform.SetParent(parent, false);
		Text t = go.AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Button MakeButton(Transform parent, string text, UnityAction onClick)
	{
		// The object is named after its caption, and that name is what callers search for, as in
		// "MainMenu/Start".
		var go = new GameObject(text);
		go.transform.SetParent(parent, false);
		Button b = go.AddComponent<Button>();
		// Every button gets UIButtonSounds and a child label named "Text" that holds its caption.
		go.AddComponent<UIButtonSounds>();
		Label(go.transform, "Text", text);
		// A null onClick leaves the button with no listener; the scroll-menu arrows are built this
		// way.
		if (onClick != null)
			b.onClick.AddListener(onClick);
		return b;
	}

	static GameObject Panel(Transform parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		// Panels passed active = false start hidden, as the credits, confirmation,
		// developer-options and mode-description panels do.
		go.SetActive(active);
		return go;
	}

	static GameObject GameManagers()
	{
		var root = new GameObject("_GameManagers");
		Maximum_GameManager manager = root.AddComponent<Maximum_GameManager>();
		// These two sizes are the only resolutions the manager is given.
		manager.ResolutionOptions = new List<Vector2> { new Vector2(1280, 720), new Vector2(1920, 1080) };
		// The loading screen is a child of the _GameManagers root, and Program reaches it through
		// Maximum_GameManager.Instance.LoadingScreen.
		GameObject screen = Panel(root.transform, "LoadingScreen");
		LoadingScreen loading = screen.AddComponent<LoadingScreen>();
		loading.fade = Panel(screen.transform, "Fade").AddComponent<Image>();
		loading.background = Panel(screen.transform, "Background").AddComponent<Image>();
		loading.loadingText = Label(screen.transform, "LoadingText");
		// Given an empty array, since art is left blank.
		loading.LoadingImages = new Sprite[0];
		manager.LoadingScreen = loading;
		return root;
	}

	static HorizontalButtonScrollMenu ScrollMenu(Transform parent, string name, params string[] content)
	{
		GameObject go = Panel(parent, name);
		var menu = go.AddComponent<HorizontalButtonScrollMenu>();
		// The params array is copied into a new list; the Resolution menu is built with no entries
		// at all.
		menu.Content = new List<string>(content);
		menu.Label = Label(go.transform, "Value");
		menu.LeftButton = MakeButton(go.transform, "<", null);
		menu.RightButton = MakeButton(go.transform, ">", null);
		return menu;
	}

	static Slider MakeSlider(Transform parent, string name, float min, float max)
	{
		Slider s = Panel(parent, name).AddComponent<Slider>();
		s.minValue = min;
		s.maxValue = max;
		return s;
	}

	static GameObject SettingsMenu()
	{
		var root = new GameObject("SettingsMenuGUI");
		SettingsMenuGUI settings = root.AddComponent<SettingsMenuGUI>();
		settings.ControlsPanel = Panel(root.transform, "Controls");
		settings.AudioPanel = Panel(root.transform, "Audio");
		settings.GraphicsPanel = Panel(root.transform, "Graphics");
		settings.CreditsPanel = Panel(root.transform, "CreditsPanel", false);
		settings.ConfirmationPanel = Panel(root.transform, "Confirmation", false);
		settings.DeveloperOptionsPanel = Panel(root.transform, "DeveloperOptions", false);
		settings.SFXVolumeSlider = MakeSlider(settings.AudioPanel.transform, "SFXVolume", 0, 1);
		settings.MusicVolumeSlider = MakeSlider(settings.AudioPanel.transform, "MusicVolume", 0, 1);
		// Mouse sensitivity runs from 1 to 10, while both volume sliders run from 0 to 1.
		settings.MouseSensSlider = MakeSlider(settings.ControlsPanel.transform, "MouseSens", 1, 10);
		settings.MouseSensLabel = Label(settings.ControlsPanel.transform, "MouseSensLabel");
		settings.ShowTutorialsToggle = Panel(settings.ControlsPanel.transform, "ShowTutorials").AddComponent<Toggle>();
		settings.InvertMouseToggle = Panel(settings.ControlsPanel.transform, "InvertMouse").AddComponent<Toggle>();
		settings.AccessAllLevelsToggle = Panel(settings.DeveloperOptionsPanel.transform, "AccessAllLevels").AddComponent<Toggle>();
		settings.FullscreenToggle = Panel(settings.GraphicsPanel.transform, "Fullscreen").AddComponent<Toggle>();
		settings.ResolutionScrollMenu = ScrollMenu(settings.GraphicsPanel.transform, "Resolution");
		settings.AAScrollMenu = ScrollMenu(settings.GraphicsPanel.transform, "AntiAliasing", "None", "2x", "4x", "8x");
		settings.VSyncScrollMenu = ScrollMenu(settings.GraphicsPanel.transform, "VSync", "Off", "Every frame", "Every second frame");
		MakeButton(root.transform, "Done", settings.Done);
		// Only Cancel is stored, and it is kept as its GameObject rather than as the Button.
		settings.CancelButton = MakeButton(root.transform, "Cancel", settings.Cancel).gameObject;
		MakeButton(root.transform, "Credits", settings.ShowCredits);
		MakeButton(root.transform, "Clear player data", settings.ShowConfirmationPanel);
		MakeButton(settings.ConfirmationPanel.transform, "Yes", settings.ClearPlayerData);
		MakeButton(settings.ConfirmationPanel.transform, "No", settings.HideConfirmationPanel);
		return root;
	}

	static GameObject IngameMenuPrefab()
	{
		var root = new GameObject("IngameMenu");
		IngameMenu menu = root.AddComponent<IngameMenu>();
		// The window is the prefab root itself.
		menu.Window = root;
		menu.ResumeButton = MakeButton(root.transform, "Resume", menu.ResumeButtonInteract);
		MakeButton(root.transform, "Restart", menu.RestartFloorButtonInteract);
		MakeButton(root.transform, "Settings", menu.SettingsButtonInteract);
		MakeButton(root.transform, "Quit", menu.QuitButtonInteract);
		return root;
	}

	static GameObject GameSettingsPrefab()
	{
		var go = new GameObject("GameSettings");
		GameSettings settings = go.AddComponent<GameSettings>();
		settings.Cities = new List<City>();
		// Names pair with CityScenes by index; the loop runs to CityScenes.Length, so a longer
		// CityScenes throws IndexOutOfRangeException here.
		string[] names = { "Downtown", "Snowy Town", "Desert Town", "Generate Your Own" };
		for (int i = 0; i < CityScenes.Length; i++)
			settings.Cities.Add(new City { SceneName = CityScenes[i], DisplayName = names[i] });
		return go;
	}

	public static void EventSystemObject()
	{
		// Each scene builds its own EventSystem object, with CustomInputModule as the input
		// module.
		var go = new GameObject("EventSystem");
		go.AddComponent<EventSystem>();
		go.AddComponent<CustomInputModule>();
	}

	public static void MainMenu()
	{
		EventSystemObject();
		var music = new GameObject("Music");
		music.AddComponent<AudioSource>();
		Music m = music.AddComponent<Music>();
		m.MenuMusic = Clip("MenuMusic", 60f);
		m.EndGameMusic = Clip("EndGameMusic", 60f);
		m.Silence = Clip("Silence", 1f);
		m.GameTracks = new List<AudioClip> { Clip("Track1", 60f) };
		new GameObject("UISounds").AddComponent<UISounds>();

		var canvas = new GameObject("MainMenu");
		MainMenuGUI menu = canvas.AddComponent<MainMenuGUI>();
		menu.StartButton = MakeButton(canvas.transform, "Start", menu.StartButtonInteract);
		MakeButton(canvas.transform, "Settings", menu.SettingsButtonInteract);
		MakeButton(canvas.transform, "Quit", menu.QuitButtonInteract);
		// Built under an inactive Version panel, so the label's path is
		// "MainMenu/Version/VersionLabel".
		menu.VersionLabel = Label(Panel(canvas.transform, "Version", false).transform, "VersionLabel");
	}

	static GameObject ModeButton(LevelSelectGUI gui, SelectedMode mode, string description)
	{
		Transform parent = gui.GameModePanel.transform;
		GameObject go = null;
		// go is declared before the lambda so the lambda captures the variable; it is assigned as
		// soon as MakeButton returns, so SetMode always gets the button's own object.
		go = MakeButton(parent, mode.ToString(), () => gui.SetMode(go)).gameObject;
		go.AddComponent<CanvasGroup>();
		GameModeButton b = go.AddComponent<GameModeButton>();
		b.SelectedMode = mode;
		// The description is a sibling panel named after the mode, such as "ZenDescription", and
		// starts hidden.
		b.Description = Panel(parent, mode + "Description", false);
		Label(b.Description.transform, "Text", description);
		return go;
	}

	static T Option<T>(Transform parent, string text, System.Action<T> onClick) where T : Component
	{
		T option = null;
		// Same capture as in ModeButton: option is filled in by the return statement, so the
		// listener passes the T component added to this button.
		GameObject go = MakeButton(parent, text, () => onClick(option)).gameObject;
		go.AddComponent<CanvasGroup>();
		return option = go.AddComponent<T>();
	}

	public static void LevelSelect()
	{
		EventSystemObject();
		var root = new GameObject("LevelSelect");
		LevelSelectGUI gui = root.AddComponent<LevelSelectGUI>();
		gui.LevelName = Label(root.transform, "LevelName");
		gui.Prev = MakeButton(root.transform, "Prev", gui.PrevButtonInteract);
		gui.Next = MakeButton(root.transform, "Next", gui.NextButtonInteract);
		gui.Accept = MakeButton(root.transform, "Accept", gui.StartButtonInteract);
		MakeButton(root.transform, "Back", gui.BackButtonInteract);
		gui.ScorePanel = Panel(root.transform, "Scores");
		gui.ScoreItem = Panel(root.transform, "ScoreItem", false);
		Label(gui.ScoreItem.transform, "Rank");
		Label(gui.ScoreItem.transform, "Value");
		gui.GameModePanel = Panel(root.transform, "GameModes");
		// The GmanElimination button is not stored on the GUI; Classic and Zen are.
		ModeButton(gui, SelectedMode.GmanElimination, "Eliminate every G-man");
		gui.ClassicButton = ModeButton(gui, SelectedMode.Classic, "Score as much as you can");
		gui.ZenModeOption = ModeButton(gui, SelectedMode.Zen, "No timer");
		gui.UFOEffect = Panel(root.transform, "UFOEffect", false);
		gui.Earth = Panel(root.transform, "Earth");
		// Four rotations 90 degrees apart about Y, one for each entry of CityScenes.
		gui.cityRot = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 90, 0), new Vector3(0, 180, 0), new Vector3(0, 270, 0) };
		gui.BeamClip = Clip("Beam", 3f);
		gui.GenerateYourOwnPanel = Panel(root.transform, "GenerateYourOwn");
		Transform gyo = gui.GenerateYourOwnPanel.transform;
		gui.GYO_allCityTypeOptions = new GenYrOwn_CityType[2];
		gui.GYO_allSizeOptions = new GenYrOwn_Size[3];
		for (int i = 0; i < gui.GYO_allCityTypeOptions.Length; i++)
		{
			gui.GYO_allCityTypeOptions[i] = Option<GenYrOwn_CityType>(gyo, "Type " + i, gui.GYO_SetCityType);
			// The loop index is cast straight to the enum, so the options cover its first two
			// values in order.
			gui.GYO_allCityTypeOptions[i].type = (TestGenerationController.Type)i;
		}
		for (int i = 0; i < gui.GYO_allSizeOptions.Length; i++)
		{
			gui.GYO_allSizeOptions[i] = Option<GenYrOwn_Size>(gyo, "Size " + i, gui.GYO_SetSize);
			gui.GYO_allSizeOptions[i].size = (TestGenerationController.Size)i;
		}
		// The first type and size options are the defaults.
		gui.GYO_DefaultTypeButton = gui.GYO_allCityTypeOptions[0];
		gui.GYO_DefaultSizeButton = gui.GYO_allSizeOptions[0];
		gui.GYO_cityHighlight = Panel(gyo, "CityHighlight").AddComponent<Image>();
		gui.GYO_sizeHighlight = Panel(gyo, "SizeHighlight").AddComponent<Image>();
	}
}
