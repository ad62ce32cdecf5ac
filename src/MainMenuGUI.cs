/*
 * Runs the main menu. On wake it creates a hidden settings menu and mutes all audio for a short
 * startup silence; on enable it restores the last selected control for gamepad use. Buttons load
 * LevelSelect, swap to the settings menu or quit, and the selection handlers bold or unbold button
 * labels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuGUI : MonoBehaviour
{
    public static MainMenuGUI Instance;
    public Button StartButton;

    public float SilenceSecondsOnStartup = 2f;
    private float originalAudioListenerVolume;

    private GameObject settingsMenuGUI;
    private Selectable previouslySelected;
    public Text VersionLabel;

    /// <summary>
    /// Returns the event system's module only when it is a CustomInputModule, otherwise null, so
    /// every caller checks for null.
    /// </summary>
    private CustomInputModule customInputModule
    {
        get
        {
            if (EventSystem.current != null && EventSystem.current.currentInputModule is CustomInputModule)
            {
                return (CustomInputModule)EventSystem.current.currentInputModule;
            }
            return null;
        }
    }

	void Awake ()
	{
		Instance = this;
        settingsMenuGUI = Instantiate(Resources.Load("GUI/SettingsMenuGUI")) as GameObject;
        settingsMenuGUI.SetActive(false);
        if (!PlayerPrefs.HasKey("MouseSens")) PlayerPrefs.SetFloat("MouseSens", 5);

		previouslySelected = StartButton.GetComponent<Selectable>();
        originalAudioListenerVolume = AudioListener.volume;
        // Audio stays muted until StartAudio restores the listener's earlier volume after
        // SilenceSecondsOnStartup, 2 seconds by default. The version label's parent appears just
        // before, at 1.95 seconds.
        AudioListener.volume = 0;
        Invoke("PopinVersionLabel", 1.95f);
        Invoke("StartAudio", SilenceSecondsOnStartup);
	}

    void PopinVersionLabel() { VersionLabel.transform.parent.gameObject.SetActive(true); }

    void StartAudio() { AudioListener.volume = originalAudioListenerVolume; }

    void Start()
    {
        Music.Instance.GoToMenuMusic();
    }
	
	void Update ()
	{
        VersionLabel.text = "v" + Maximum_GameManager.VersionNumber.ToString();
	}

    void OnEnable()
    {
        if (previouslySelected == null) { previouslySelected = StartButton.GetComponent<Selectable>(); }
        if (previouslySelected != null && customInputModule != null) { customInputModule.SetSelected(previouslySelected); }
        // When the mouse has not moved, HackyFix runs now and again 0.01 seconds later, firing
        // OnSelect and bolding the restored button's label.
        if (customInputModule != null && !customInputModule.MouseMoved)
        { HackyFix(); Invoke("HackyFix", 0.01f); }
    }

    void HackyFix()
    {
        previouslySelected.OnSelect(new BaseEventData(EventSystem.current));
        ButtonSelected(previouslySelected.GetComponent<Button>());
    }

	public void StartButtonInteract() 
	{
		Maximum_GameManager.Instance.StartCoroutine("LoadScene", "LevelSelect");
	}

    public void SettingsButtonInteract()
    {
        if (customInputModule != null)
        {
            // Remembers the gamepad selection so OnEnable can restore it when the settings menu
            // reactivates this menu through CallerMenu.
            previouslySelected = customInputModule.SelectedByGamepad;
            customInputModule.SetSelected(null);
        }

        settingsMenuGUI.GetComponent<SettingsMenuGUI>().CallerMenu = gameObject;
        settingsMenuGUI.SetActive(true);
        gameObject.SetActive(false);
	}

	public void QuitButtonInteract() 
	{
		Application.Quit();
	}

    public void ButtonSelected(Button button)
    {
        Text text = button.GetComponentInChildren<Text>();
        if (text != null) { text.fontStyle = FontStyle.Bold; }
    }
    public void ButtonDeSelected(Button button)
    {
        Text text = button.GetComponentInChildren<Text>();
        if (text != null) { text.fontStyle = FontStyle.Normal; }
    }

    public void ButtonPointerEnter(Button button)
    {
        button.Select();
    }

    public void ButtonPointerExit()
    {
        if (customInputModule != null)
        { customInputModule.SetSelected(null); }
    }
}
