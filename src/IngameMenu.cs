/*
 * Runs the in-game pause menu. On enable it aims the custom input module at the resume button and
 * restores the last remembered selection. Its button handlers either hide the menu and unpause,
 * reload a scene through the game manager, or switch to a settings menu that is loaded once from
 * Resources. Resume, restart and quit clear previouslySelected, while settings stores the gamepad
 * selection so that the next enable refocuses it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class IngameMenu : MonoBehaviour, IPointerDownHandler {
    public static IngameMenu Instance;
    public GameObject Window;
    public Selectable ResumeButton;
    GameObject settingsMenuGUI;
    Selectable previouslySelected;

    /// <summary>
    /// Marks pointer presses on the menu itself as used.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        eventData.Use ();
        this.ToString ();
    }

    CustomInputModule customInputModule {
        get {
            // Yields null when there is no event system or its active module is of another type.
            if (EventSystem.current != null && EventSystem.current.currentInputModule is CustomInputModule)
                return (CustomInputModule)EventSystem.current.currentInputModule;
            return null;
        }
    }

    void Awake() {
        Instance = this;
        // Created once in Awake and kept hidden until SettingsButtonInteract shows it.
        settingsMenuGUI = (GameObject)Instantiate(Resources.Load("GUI/SettingsMenuGUI"));
        settingsMenuGUI.SetActive(false);
        previouslySelected = ResumeButton;
    }

    void Update() {
        // Counterpart of OnEnable, which turns navigation off if the menu opens on a Menu press;
        // navigation stays off until that button is released.
        if (Input.GetButtonUp("Menu"))
            EventSystem.current.sendNavigationEvents = true;
    }

    void OnEnable() {
        if (customInputModule != null && ResumeButton != null) {
            customInputModule.FirstSelectedGameObject = ResumeButton.gameObject;

            // Null after resume, restart or quit, so the menu then reopens on the resume button.
            if (previouslySelected == null)
                previouslySelected = ResumeButton;

            customInputModule.SetSelected(previouslySelected);

            if (Input.GetButtonDown("Menu")) {
                if (Music.Instance != null)
                    Music.Instance.MuteEffects();
                EventSystem.current.sendNavigationEvents = false;
            }

            previouslySelected.OnSelect(new BaseEventData(EventSystem.current));
        }
    }

    void OnDisable() {
        this.ToString();
    }

    public void ResumeButtonInteract() {
        settingsMenuGUI.SetActive(false);
        previouslySelected = null;
        if (Music.Instance != null)
            Music.Instance.UnMuteEffects();
        gameObject.SetActive(false);
        Engine.Instance.Unpause();
    }
    public void RestartFloorButtonInteract() {
        previouslySelected = null;
        if (Music.Instance != null) {
            Music.Instance.UnMuteEffects();
            Music.Instance.GoToSilence();
        }
        Engine.Instance.Unpause();
        // Set together with unpausing before the scene-load coroutine starts.
        Engine.Instance.IsQuiting = true;
        Maximum_GameManager.Instance.StartCoroutine("LoadScene", Application.loadedLevelName);
    }
    public void SettingsButtonInteract() {
        // Saved before this menu deactivates, so reopening it puts focus back on this choice.
        previouslySelected = customInputModule.SelectedByGamepad;
        settingsMenuGUI.GetComponent<SettingsMenuGUI>().CallerMenu = gameObject;
        settingsMenuGUI.SetActive(true);
        gameObject.SetActive(false);
    }
    public void QuitButtonInteract() {
        previouslySelected = null;
        if (Music.Instance != null) {
            Music.Instance.UnMuteEffects();
            Music.Instance.GoToSilence();
        }
        Engine.Instance.Unpause();
        Engine.Instance.IsQuiting = true;
        gameObject.SetActive(false);
        Maximum_GameManager.Instance.StartCoroutine("LoadScene", "MainMenu");
    }
    public void Test() {
        Debug.LogError("Test hit");
    }
}
