using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Settings screen. Volumes take effect live; other values are written to PlayerPrefs and Unity
/// only in Done.
/// </summary>
public class SettingsMenuGUI : MonoBehaviour
{
    public Slider SFXVolumeSlider;
    public Slider MusicVolumeSlider;
    public Toggle FullscreenToggle;
    public HorizontalButtonScrollMenu ResolutionScrollMenu;
    public HorizontalButtonScrollMenu AAScrollMenu;
    public HorizontalButtonScrollMenu VSyncScrollMenu;
    internal GameObject CallerMenu;
    public GameObject ControlsPanel;
    public GameObject AudioPanel;
    public GameObject GraphicsPanel;
    public GameObject CreditsPanel;
    public GameObject ConfirmationPanel;
    public GameObject DeveloperOptionsPanel;
    public Toggle AccessAllLevelsToggle;
    public Toggle ShowTutorialsToggle;
    public Toggle InvertMouseToggle;
    public Slider MouseSensSlider;
    public Text MouseSensLabel;
    public GameObject CancelButton;
    // Store colours for selecting buttons 
    private Color HighlightedColor = new Color(1.0f, 0.77254903f, 0.43921569f);
    private Color NormalColor = new Color(0.9176471f, 0.9176471f, 0.9176471f);
    private bool settingsApplied = false;
    private int initialResolutionIndex;

    private void OnEnable()
    {
        // Hide the credit menus
        CreditsPanel.SetActive(false);
        ConfirmationPanel.SetActive(false);
        // Assume the user hasn't applied
        settingsApplied = false;
        // Set volumes from gamemanager
        float EffectVolume = Maximum_GameManager.Instance.EffectsVolume;
        float MusicVolume = Maximum_GameManager.Instance.MusicVolume;
        SFXVolumeSlider.value = EffectVolume;
        MusicVolumeSlider.value = MusicVolume;
        // Set mouse input settings
        MouseSensSlider.value= PlayerPrefs.GetFloat("MouseSens");
        FullscreenToggle.isOn = Screen.fullScreen;
        // The VSync menu index is used directly as vSyncCount, so option order must match 0, 1, 2.
        VSyncScrollMenu.CurrentIndex = QualitySettings.vSyncCount;
        ShowTutorialsToggle.isOn = Maximum_GameManager.Instance.ShowTutorials;
        InvertMouseToggle.isOn = Maximum_GameManager.Instance.InvertControls;
        // Check AA
        switch (QualitySettings.antiAliasing)
        {
            case 0:
                AAScrollMenu.CurrentIndex = 0;
                break;
            case 2:
                AAScrollMenu.CurrentIndex = 1;
                break;
            case 4:
                AAScrollMenu.CurrentIndex = 2;
                break;
            case 8:
                AAScrollMenu.CurrentIndex = 3;
                break;
            default:
                // Do nothing
                break;
        }
        // Remember the selected resolution so a change can be detected when applying
        initialResolutionIndex = ResolutionScrollMenu.CurrentIndex;
        // Try and select the mouse sens if the input mode is mouse
        if(MouseSensSlider.GetComponent<Selectable>() != null && customInputModule != null)
        {
            // Invoke OnSelect programmatically to make sure the animation is on
            if (!customInputModule.MouseMoved)
            {
                BaseEventData eData = new BaseEventData(EventSystem.current);
                MouseSensSlider.GetComponent<Selectable>().OnSelect(eData);
            }
            customInputModule.SetSelected(MouseSensSlider.GetComponent<Selectable>());
        }
    }

    private CustomInputModule customInputModule
    {
        get
        {
            if (EventSystem.current != null && EventSystem.current.currentInputModule is CustomInputModule)
            {
                return (CustomInputModule)EventSystem.current.currentInputModule;
            }
            else
                return null;
        }
    }
    private void OnDisable()
    {
        // Disable credits menu if it's opened
        HideCredits();
        HideConfirmationPanel();
    }
    // Use this for initialization
    void Start()
    {
        // Populate the resolution options based on the possible/supported resolutions
        List<string> resolutionOptions = new List<string>();
        // "Current" takes index 0, so menu index n refers to the n-th option listed here (the
        // 0x0 options left out) in ApplySettings.
        resolutionOptions.Add("Current");
        // Format each option as WIDTHxHEIGHT then add it to the list
        foreach (Vector2 resOption in Maximum_GameManager.Instance.ResolutionOptions)
        {
            // Don't convert or add any zeroes or "automatic resolution" (or 0*0) from the options
            if (resOption.x != 0 && resOption.y != 0)
            {
                resolutionOptions.Add(resOption.x.ToString() + "x" + resOption.y.ToString());
            }
            
        }
        ResolutionScrollMenu.SetContent(resolutionOptions);
        // Remember the selected resolution so a change can be detected when applying
        initialResolutionIndex = ResolutionScrollMenu.CurrentIndex;
    }

    // Update is called once per frame
    void Update()
    {
        // Update the game manager settings that don't need to be applied
        Maximum_GameManager.Instance.EffectsVolume = SFXVolumeSlider.value;
        Maximum_GameManager.Instance.MusicVolume = MusicVolumeSlider.value;
        // The value is truncated for display, so 3.7 shows as 3.
        MouseSensLabel.text = "MOUSE SENSITIVITY: " + ((int)MouseSensSlider.value).ToString();
        // Check for cancel
        if (Input.GetButtonDown("Cancel"))
        {
            Cancel();
        }
     }

    public void Cancel()
    {
        if (CreditsPanel.activeSelf)
        {
            // Then they're hitting back from a submenu
            HideCredits();
        }
        else if (ConfirmationPanel.activeSelf)
        {
            // Cancel is ignored while the confirmation panel is open, so clearing data needs an
            // explicit choice.
            return;
        }
        else
        {
            // Then the submenu are never showing so just close the settings page
            Done();
        }
    }

    /// <summary>
    /// Saves, applies, returns to the caller, then deactivates this screen. OnDisable closes any
    /// open sub-panels.
    /// </summary>
    public void Done()
    {
        // Update the access all levels setting
        float finalUnlockAllLevels = AccessAllLevelsToggle.isOn ? 1 : 0;
        PlayerPrefs.SetFloat("CheatMode", finalUnlockAllLevels);
        // Set volumes
        PlayerPrefs.SetFloat("MusicVolume", MusicVolumeSlider.value);
        PlayerPrefs.SetFloat("Volume", SFXVolumeSlider.value);
        PlayerPrefs.SetFloat("MouseSens", MouseSensSlider.value);
        // Mouse inversion
        Maximum_GameManager.Instance.InvertControls = InvertMouseToggle.isOn;
        Maximum_GameManager.Instance.ShowTutorials = ShowTutorialsToggle.isOn;
        // Apply the settings to Unity
        ApplySettings();
        if (CallerMenu != null)
        {
            // Go back to the list of settings
            CallerMenu.SetActive(true);
        }
        // Disable our callstack
        gameObject.SetActive(false);
    }

    public void ApplySettings()
    {
        settingsApplied = true;
        // Set AA
        switch (AAScrollMenu.CurrentIndex)
        {
            //None (0)|2x|4x|8x
            case 0:
                QualitySettings.antiAliasing = 0;
                break;
            case 1:
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                QualitySettings.antiAliasing = 4;
                break;
            case 3:
                QualitySettings.antiAliasing = 8;
                break;
        }
        // Set VSync
        QualitySettings.vSyncCount = VSyncScrollMenu.CurrentIndex;
        // Set res
        // Make sure the resolution has been changed
        if (initialResolutionIndex != ResolutionScrollMenu.CurrentIndex && ResolutionScrollMenu.CurrentIndex != 0)
        {
            // This is from resolution list (offset by 1 which we added)
            Vector2 shownOption = Maximum_GameManager.Instance.ResolutionOptions.FindAll(r => r.x != 0 && r.y != 0)[ResolutionScrollMenu.CurrentIndex - 1];
            int amendedResolutionIndex = Maximum_GameManager.Instance.ResolutionOptions.IndexOf(shownOption);
            Debug.Log("Applying resolution: " + (int)Maximum_GameManager.Instance.ResolutionOptions[amendedResolutionIndex].x + "x" + (int)Maximum_GameManager.Instance.ResolutionOptions[amendedResolutionIndex].y);
            // SetResolution carries the fullscreen flag itself, so the else branch is only needed
            // when no resolution is set.
            Screen.SetResolution((int)Maximum_GameManager.Instance.ResolutionOptions[amendedResolutionIndex].x, (int)Maximum_GameManager.Instance.ResolutionOptions[amendedResolutionIndex].y, FullscreenToggle.isOn);
        }
        // Fullscreen
        else
        {
            Screen.fullScreen = FullscreenToggle.isOn;
        }
    }

    public void ShowCredits()
    {
        CreditsPanel.SetActive(true);
        // Last sibling draws on top of the other panels under the same parent.
        CreditsPanel.transform.SetAsLastSibling();
    }

    public void HideCredits()
    {
        CreditsPanel.SetActive(false);
    }
    public void ShowConfirmationPanel()
    {
        ConfirmationPanel.SetActive(true);
        ConfirmationPanel.transform.SetAsLastSibling();
    }

    public void HideConfirmationPanel()
    {
        ConfirmationPanel.SetActive(false);
    }

    public void ClearPlayerData()
    {
        // Removes every PlayerPrefs key, including the volume, mouse and cheat keys saved in Done.
        PlayerPrefs.DeleteAll();
        HideConfirmationPanel();
    }

    public void ItemSelected(GameObject bold)
    {
        // The passed object must carry a Text component.
        bold.GetComponent<Text>().color = HighlightedColor;
        bold.GetComponent<Text>().fontStyle = FontStyle.Bold;
    }

    public void ItemDeSelected(GameObject unBold)
    {
        unBold.GetComponent<Text>().color = NormalColor;
        unBold.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }
}
