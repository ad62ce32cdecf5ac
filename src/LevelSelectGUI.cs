/*
 * Drives the level-select screen, a three-step menu: the player cycles cities on a rotating globe,
 * picks a game mode, and for one city index sets custom generation options before a scene load
 * starts. Update reads the Horizontal and Vertical axes each frame and routes them by
 * CurrentScreen. StartButtonInteract and BackButtonInteract move CurrentScreen forward and back
 * through LevelSelect, GameModeSelect, CustomCitySettings and None. SetCity and SetMode update the
 * shared CurrentLevel and mode that SetHighscoreForCity uses to rebuild the score list. Custom
 * choices are written straight into static fields on TestGenerationController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelSelectGUI : MonoBehaviour
{
	public Text LevelName;
	public Button Prev;
	public Button Next;
	public Button Accept;
	
	public GameObject ScorePanel;
	public GameObject ScoreItem;
	
	public GameObject GameModePanel;
	public GameObject ClassicButton;
	private GameObject SelectedModeButton;
	private GameObject SelectedDescription;
	public GameObject ZenModeOption;

	public GameObject UFOEffect;
	
	public GameObject Earth;
	/// <summary>
	/// Euler angles for the globe, indexed by the same CurrentIndex as
	/// GameSettings.Instance.Cities, so it needs at least as many entries as there are cities.
	/// </summary>
	public List<Vector3> cityRot;

    private SelectedMode mode;
	private string CurrentLevel;
	private int CurrentIndex;
	private float lerp;
	private Quaternion oldRot;
	private Quaternion newRot;
	private LevelSelectScreen CurrentScreen;
    /// <summary>
    /// Stick latches: each is cleared when its axis passes ±0.2 and set again only when the axis
    /// returns inside that band. One push therefore gives one step, not one step per frame.
    /// </summary>
    private bool axisLetGoH = true, axisLetGoV = true;
    private bool BeamOn;
    public AudioClip BeamClip;
    private AudioSource BeamAudioSource;
    private Color HighlightedColor = new Color(1.0f, 0.772549f, 0.439216f);
    private Color NormalColor = new Color(1.0f, 1.0f, 1.0f);

    [Header("Generate Yr Own")]
    public GameObject GenerateYourOwnPanel;
    public GenYrOwn_CityType GYO_DefaultTypeButton;
    public GenYrOwn_Size GYO_DefaultSizeButton;
    [Space(10)]
    public GYO_SettingTypes GYO_currentSetting;
    public GenYrOwn_CityType[] GYO_allCityTypeOptions;
    public GenYrOwn_Size[] GYO_allSizeOptions;
    public Image GYO_cityHighlight;
    public Image GYO_sizeHighlight;
    private GameObject GYO_SelectedCityType, GYO_SelectedSize;
    [Header("(*UPDATE WITH cityRot*)")]
    public int rotIndexOfGenerateYourOwn = 3;

	void Start ()
	{
		Maximum_GameManager.Instance.FromLevelSelect = true;
        
		CurrentIndex = 0;
		
		SetMode( ClassicButton );
        // Size is selected before CityType, so GYO_currentSetting ends on CityType and that row is
        // highlighted first.
        GYO_SetSize( GYO_DefaultSizeButton );
        GYO_SetCityType( GYO_DefaultTypeButton );
		
		newRot = Quaternion.Euler(cityRot[CurrentIndex]);
		SetCity();

		GameModePanel.SetActive(false);
        GenerateYourOwnPanel.SetActive(false);
		
		CurrentScreen = LevelSelectScreen.LevelSelect;

        //Play Sound
        BeamAudioSource = UISounds.CreateAudioSource(UFOEffect.transform, BeamClip, true);
        // A spatialBlend of 0 plays the beam as 2D sound, so its loudness does not depend on the
        // UFO's distance from the listener.
        BeamAudioSource.spatialBlend = 0;
        BeamAudioSource.volume = 0.09f;
	}
	
	void Update ()
	{
        Vector2 axis = Vector2.zero;
        axis.x = Input.GetAxis("Horizontal");
        axis.y = Input.GetAxis("Vertical");
        
        // Moves a fraction of the remaining turn each frame, so the globe eases out. At 60 fps
        // deltaTime is about 0.0167, giving a t of about 0.05. A long frame can push t past 1,
        // which Quaternion.Lerp clamps, snapping straight to newRot.
        Earth.transform.rotation = Quaternion.Lerp(Earth.transform.rotation, newRot, Mathf.Clamp01(Time.deltaTime) * 3.0f);
        
        var angleToTarget = Quaternion.Angle(Earth.transform.rotation, newRot);

        // The UFO and its beam show once the globe is within 8.5 degrees of the target and hide
        // when a new city turns it away. The activeSelf checks make each toggle happen once per
        // crossing.
        if(angleToTarget <= 8.5f && UFOEffect.activeSelf == false) 
        {
            UFOEffect.SetActive(true);
            BeamOn = true;
        }
        else if(angleToTarget > 8.5f && UFOEffect.activeSelf == true) 
        {
            UFOEffect.SetActive(false);
            BeamOn = false;
        }

        if (CurrentScreen == LevelSelectScreen.LevelSelect)
        {
            if (axisLetGoH && (axis.x > 0.2f || axis.x < -0.2f))
            {
                axisLetGoH = false;

                if (axis.x > 0) NextButtonInteract();
                else if (axis.x < 0) PrevButtonInteract();
            }
            else if (!axisLetGoH && axis.x > -0.2f && axis.x < 0.2f)
                axisLetGoH = true;
        }

        else //If is GameModeSelect or city selection
        {
            if (CurrentScreen == LevelSelectScreen.GameModeSelect)
            {
                if (axisLetGoV && (axis.y > 0.2f || axis.y < -0.2f))
                {
                    axisLetGoV = false;

                    var btns = GetComponentsInChildren<GameModeButton>();
                    // Relies on the integer value of mode matching that button's position among
                    // the child GameModeButtons. Down steps forward and up steps back, wrapping at
                    // both ends; with three buttons, down from 2 gives 0.
                    int nextIndex = (int)mode;
                    if (axis.y < 0.0f && nextIndex < btns.Length)
                    {
                        nextIndex++;
                        if (nextIndex >= btns.Length) { nextIndex = 0; }
                    }
                    if (axis.y > 0.0f) {
                        nextIndex--;
                        if (nextIndex < 0) { nextIndex = btns.Length - 1; }
                    }

                    if (nextIndex >= 0 && nextIndex < btns.Length) { SetMode(btns[nextIndex].gameObject); }
                }
                else if (!axisLetGoV && axis.y > -0.2f && axis.y < 0.2f)
                    axisLetGoV = true;
            }

            else if (CurrentScreen == LevelSelectScreen.CustomCitySettings)
            {
                if (axisLetGoH && (axis.x > 0.2f || axis.x < -0.2f))
                {
                    axisLetGoH = false;

                    if (GYO_currentSetting == GYO_SettingTypes.CityType) //Scrolling thru CityTypes on CustomCitySettings
                    {
                        // Recovers the current position from the static
                        // TestGenerationController.type; if no option matches, index stays 0.
                        // Right steps forward and left steps back, wrapping, so with four options
                        // right from 3 gives 0.
                        var index = 0;
                        for (var i = 0; i < GYO_allCityTypeOptions.Length; i++)
                            if (GYO_allCityTypeOptions[i].type == TestGenerationController.type)
                                index = i;
                        int previousIndex = index;

                        if (axis.x > 0.0f && index < GYO_allCityTypeOptions.Length)
                        {
                            index++;
                            if (index >= GYO_allCityTypeOptions.Length) { index = 0; }
                        }
                        if (axis.x < 0.0f)
                        {
                            index--;
                            if (index < 0) { index = GYO_allCityTypeOptions.Length - 1; }
                        }

                        // With a single option the wrap lands back where it started, so nothing is reselected.
                        if (index != previousIndex) { GYO_SetCityType(GYO_allCityTypeOptions[index]); }
                    }

                    else if (GYO_currentSetting == GYO_SettingTypes.Size)
                    {
                        // Same wrap-around step as the city type row, keyed on
                        // TestGenerationController.size instead.
                        var index = 0;
                        for (var i = 0; i < GYO_allSizeOptions.Length; i++)
                            if (GYO_allSizeOptions[i].size == TestGenerationController.size)
                                index = i;
                        int previousIndex = index;

                        if (axis.x > 0.0f && index < GYO_allSizeOptions.Length)
                        {
                            index++;
                            if (index >= GYO_allSizeOptions.Length) { index = 0; }
                        }
                        if (axis.x < 0.0f)
                        {
                            index--;
                            if (index < 0) { index = GYO_allSizeOptions.Length - 1; }
                        }
                        
                        if (index != previousIndex) { GYO_SetSize(GYO_allSizeOptions[index]); }
                    }
                }
                else if (!axisLetGoH && axis.x > -0.2f && axis.x < 0.2f)
                    axisLetGoH = true;
                
                
                //**** Up/Down scroll on CustomCitySettings ****//
                if (axisLetGoV && (axis.y > 0.2f || axis.y < -0.2f))
                {
                    axisLetGoV = false;

                    // There are only two rows: down moves from CityType to Size, up moves back,
                    // and pushes past either end do nothing.
                    if (GYO_currentSetting == GYO_SettingTypes.CityType)
                    {
                        if (axis.y < 0.0f) GYO_currentSetting = GYO_SettingTypes.Size;
                    }
                    else if (GYO_currentSetting == GYO_SettingTypes.Size)
                    {
                        if (axis.y > 0.0f) GYO_currentSetting = GYO_SettingTypes.CityType;
                    }
                }
                else if (!axisLetGoV && axis.y > -0.2f && axis.y < 0.2f)
                    axisLetGoV = true;



                //Toggle Highlights on CustomCitySettings
                if (GYO_cityHighlight.enabled == false && GYO_currentSetting == GYO_SettingTypes.CityType) { GYO_cityHighlight.enabled = true; }
                else if (GYO_cityHighlight.enabled == true && GYO_currentSetting != GYO_SettingTypes.CityType) { GYO_cityHighlight.enabled = false; }
                // The highlight images follow GYO_currentSetting, so a click that calls
                // GYO_SetCityType or GYO_SetSize also moves the highlight on the next frame.
                if (GYO_sizeHighlight.enabled == false && GYO_currentSetting == GYO_SettingTypes.Size) { GYO_sizeHighlight.enabled = true; }
                else if (GYO_sizeHighlight.enabled == true && GYO_currentSetting != GYO_SettingTypes.Size) { GYO_sizeHighlight.enabled = false; }
            }
        }

        // After a level load starts, CurrentScreen is None, so these presses match no branch in
        // either handler.
        if (Input.GetButtonDown("Submit")) StartButtonInteract();
        if (Input.GetButtonDown("Cancel")) BackButtonInteract();

        if(BeamAudioSource != null)
        {
            // Keeps the looping beam audio in step with BeamOn, starting or stopping it only when
            // its playing state differs.
            if (BeamOn && !BeamAudioSource.isPlaying) BeamAudioSource.Play();
            else if (!BeamOn && BeamAudioSource.isPlaying) BeamAudioSource.Stop();
        }
	}
	
	public void SetModeDebugFromClick()
	{
		Debug.Log("CLICKEDDD");
	}
	
	public void SetMode(GameObject pressed)
	{
		// pressed must carry a GameModeButton, a CanvasGroup and a child Text, and its Description
		// needs a child Text. The previous button is dimmed to alpha 0.2 and its description
		// hidden before the new one is lit, so one stays highlighted. The null checks let the
		// first call run with nothing selected yet.
		var modeBtn = pressed.GetComponent<GameModeButton>();

        mode = modeBtn.SelectedMode;
        Debug.Log("SetMode to " + mode.ToString());

		if(SelectedModeButton != null && SelectedModeButton.GetComponentInChildren<Text>() != null)
		{
			SelectedModeButton.GetComponent<CanvasGroup>().alpha = .2f;
			SelectedModeButton.GetComponentInChildren<Text>().color = NormalColor;
		}
		
		if(SelectedDescription != null && SelectedDescription.GetComponentInChildren<Text>() != null)
		{
			SelectedDescription.GetComponentInChildren<Text>().color = NormalColor;
			SelectedDescription.SetActive(false);
		}

		SelectedModeButton = pressed;
		SelectedDescription = modeBtn.Description;

		SelectedModeButton.GetComponent<CanvasGroup>().alpha = 1f;
		SelectedDescription.SetActive(true);

		SelectedModeButton.GetComponentInChildren<Text>().color = HighlightedColor;
		SelectedDescription.GetComponentInChildren<Text>().color = HighlightedColor; 
		 
		// Refreshes the score list for the current city under the newly chosen mode.
		SetHighscoreForCity(CurrentLevel, mode);

        EventSystem.current.SetSelectedGameObject(pressed);
	}
	
	private void SetCity()
	{
        // Reads the city at CurrentIndex and stores its scene name in CurrentLevel for later
        // loads. It then points newRot at that city's cityRot entry; Update does the actual
        // turning.
        EventSystem.current.SetSelectedGameObject(ClassicButton);

		City city = GameSettings.Instance.Cities[CurrentIndex];
		CurrentLevel = city.SceneName;
		LevelName.text = city.DisplayName;
		
		lerp = 0;
		oldRot = newRot;
		newRot = Quaternion.Euler(cityRot[CurrentIndex]);

		ScorePanel.SetActive(true);

        SetHighscoreForCity(CurrentLevel, SelectedMode.GmanElimination);
	}
	
	private void SetHighscoreForCity(string city, SelectedMode mode)
	{
		// Rebuilds the list from scratch and shows at most ten entries. Each row blanks its first
		// Text and writes "..." into the second, followed by GManPercent with a percent sign for
		// GmanElimination or the raw ScoreValue for other modes.
		ScorePanel.DeleteAllChildren();
		var highScores = HighScores.LoadFromPlayerPrefs(city, mode.ToString());
		
		var i = 0;
		foreach(var score in highScores.Scores)
		{
			i++;
			var go = Instantiate(ScoreItem, Vector3.zero, Quaternion.identity);
			go.SetActive(true);
			go.transform.parent = ScorePanel.transform;
			go.GetComponentsInChildren<Text>()[0].text = string.Empty;
			go.GetComponentsInChildren<Text>()[1].text = "..." + (mode == SelectedMode.GmanElimination ? score.GManPercent() + "%" : score.ScoreValue.ToString());
			if(i >= 10) { break; }
		}
	}

	/// <summary>
	/// Both wrap around the city list: with four cities, Prev from 0 gives 3 and Next from 3 gives
	/// 0. SetCity then retargets the globe and scores.
	/// </summary>
	public void PrevButtonInteract() { CurrentIndex--; if (CurrentIndex < 0) { CurrentIndex = GameSettings.Instance.Cities.Count - 1; } EventSystem.current.SetSelectedGameObject(Prev.gameObject); SetCity(); }
	public void NextButtonInteract() { CurrentIndex++; if (CurrentIndex >= GameSettings.Instance.Cities.Count) { CurrentIndex = 0; } EventSystem.current.SetSelectedGameObject(Next.gameObject); SetCity(); }

	
	/// <summary>
	/// Advances one step per press. LevelSelect opens the mode panel and hides the arrows.
	/// GameModeSelect either opens the custom panel (at rotIndexOfGenerateYourOwn) or loads
	/// CurrentLevel, and CustomCitySettings loads. Each load sets CurrentScreen to None, silences
	/// any music, hands mode to Maximum_GameManager and starts its LoadScene coroutine by name.
	/// </summary>
	public void StartButtonInteract() 
	{
        if (CurrentScreen == LevelSelectScreen.CustomCitySettings) //generate yr own city
        {
            CurrentScreen = LevelSelectScreen.None;
            // The type and size used by the generated city are already on
            // TestGenerationController, written by GYO_SetCityType and GYO_SetSize.
            TestGenerationController.cameFromLevelSelect = true;
            if (Music.Instance != null) { Music.Instance.GoToSilence(); }
            Maximum_GameManager.Instance.CurrentMode = mode;
            Maximum_GameManager.Instance.StartCoroutine("LoadScene", CurrentLevel);
        }

        else if (CurrentScreen == LevelSelectScreen.GameModeSelect) //user is scrolling thru levels while choosing game mode and presses start
        {
            if (CurrentIndex == rotIndexOfGenerateYourOwn) //first chose generate yr own city
            {
                CurrentScreen = LevelSelectScreen.CustomCitySettings;

                GenerateYourOwnPanel.SetActive(true);
                GameModePanel.SetActive(false);
            }
            else //just play normally
            {
                Debug.Log("Set current screen to NONE");
                CurrentScreen = LevelSelectScreen.None;
                if (Music.Instance != null) { Music.Instance.GoToSilence(); }
                Maximum_GameManager.Instance.CurrentMode = mode;
                Maximum_GameManager.Instance.StartCoroutine("LoadScene", CurrentLevel);
            }
        }
        else if(CurrentScreen == LevelSelectScreen.LevelSelect) //user is on base screen and just wants to start game
        {
            CurrentScreen = LevelSelectScreen.GameModeSelect;
            Next.gameObject.SetActive(false);
            Prev.gameObject.SetActive(false);
            GameModePanel.gameObject.SetActive(true);
            ScorePanel.SetActive(true);
            SetHighscoreForCity(CurrentLevel, mode);
        }
	}
	
	/// <summary>
	/// Undoes one StartButtonInteract step. From the base LevelSelect screen it leaves for the main
	/// menu, and in None it does nothing.
	/// </summary>
	public void BackButtonInteract()
	{
        if (CurrentScreen == LevelSelectScreen.CustomCitySettings)
        {
            CurrentScreen = LevelSelectScreen.GameModeSelect;
            GameModePanel.SetActive(true);
            GenerateYourOwnPanel.SetActive(false);
        }
        else if (CurrentScreen == LevelSelectScreen.GameModeSelect)
        {
		    CurrentScreen = LevelSelectScreen.LevelSelect;
		    Next.gameObject.SetActive(true);
		    Prev.gameObject.SetActive(true);
		    GameModePanel.SetActive(false);
            ScorePanel.SetActive(false);
        }  
        else if (CurrentScreen == LevelSelectScreen.LevelSelect)
	      Maximum_GameManager.Instance.LoadMainMenu();
	}

    /// <summary>
    /// Stores the choice in the static TestGenerationController.type, dims the previous button to
    /// alpha 0.2 and lights the new one. CityType becomes the active row, so the highlight and
    /// horizontal scrolling follow it.
    /// </summary>
    public void GYO_SetCityType(GenYrOwn_CityType btn)
    {
        var go = btn.gameObject;

        TestGenerationController.type = btn.type;
        if (GYO_SelectedCityType != null && GYO_SelectedCityType.GetComponentInChildren<Text>() != null)
        {
            GYO_SelectedCityType.GetComponent<CanvasGroup>().alpha = .2f;
            GYO_SelectedCityType.GetComponentInChildren<Text>().color = NormalColor;
        }

        GYO_SelectedCityType = go;
        GYO_SelectedCityType.GetComponent<CanvasGroup>().alpha = 1f;
        GYO_SelectedCityType.GetComponentInChildren<Text>().color = HighlightedColor;

        GYO_currentSetting = GYO_SettingTypes.CityType;

        EventSystem.current.SetSelectedGameObject(go);
    }

    /// <summary>
    /// Mirror of GYO_SetCityType for the size row, writing TestGenerationController.size and making
    /// Size the active row.
    /// </summary>
    public void GYO_SetSize(GenYrOwn_Size btn)
    {
        var go = btn.gameObject;

        TestGenerationController.size = btn.size;
        if (GYO_SelectedSize != null && GYO_SelectedSize.GetComponentInChildren<Text>() != null)
        {
            GYO_SelectedSize.GetComponent<CanvasGroup>().alpha = .2f;
            GYO_SelectedSize.GetComponentInChildren<Text>().color = NormalColor;
        }

        GYO_SelectedSize = go;
        GYO_SelectedSize.GetComponent<CanvasGroup>().alpha = 1f;
        GYO_SelectedSize.GetComponentInChildren<Text>().color = HighlightedColor;

        GYO_currentSetting = GYO_SettingTypes.Size;

        EventSystem.current.SetSelectedGameObject(go);
    }
}
