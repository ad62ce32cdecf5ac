/*
 * Keeps one game manager alive across scene loads and holds the player settings, the build label
 * and coroutines that load scenes behind an optional loading screen. The first instance registers
 * itself in Awake, seeds default volumes in PlayerPrefs and spawns the splash screen; later copies
 * destroy themselves. Start builds the version string from the assembly's linker timestamp and
 * reads the command line for developer mode. Callers run LoadScene or LoadSceneByIndex as
 * coroutines, which fade the loading screen in, update its percentage text while the scene and any
 * random sub-level load, then fade out and hide it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Reflection;

public class Maximum_GameManager : MonoBehaviour
{
    public static float VersionNumber = 1.01f;

    /// <summary>
    /// Reading writes the default 0 when the key is missing, so the first read also stores it; only
    /// a stored 1 counts as true.
    /// </summary>
    public bool InvertControls
    {
        get
        {
            if ( !PlayerPrefs.HasKey("InvertControls") )
            {
                PlayerPrefs.SetInt("InvertControls", 0);
            }

            return PlayerPrefs.GetInt("InvertControls") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("InvertControls", value ? 1 : 0);
        }
    }
    /// <summary>
    /// Same pattern as InvertControls but the default written is 1, so tutorials read as on until
    /// the player turns them off.
    /// </summary>
    public bool ShowTutorials
    {
        get
        {
            if ( !PlayerPrefs.HasKey("ShowTutorials") )
            {
                PlayerPrefs.SetInt("ShowTutorials", 1);
            }

            return PlayerPrefs.GetInt("ShowTutorials") == 1;
        }
        set
        {
            PlayerPrefs.SetInt("ShowTutorials", value ? 1 : 0);
        }
    }

    public static bool DeveloperOptions = false;

    public SelectedMode CurrentMode;
    public bool FromLevelSelect = false;

    public static string[] args;

    public GUISkin Skin;
    public Texture TitleTexture;
    public float Alpha = 0f;
    public Transform UISoundsPrefab;

    public List<Vector2> ResolutionOptions;

    [HideInInspector]
    public string BuildString;
    private static Maximum_GameManager instance;

    /// <summary>
    /// When no instance is registered yet, this instantiates the "_GameManagers" resource prefab
    /// and returns its component; once that object's Awake has assigned the static field, later
    /// reads return the cached instance.
    /// </summary>
    public static Maximum_GameManager Instance
    {
        get
        {
            if ( instance == null )
            {
                return (Instantiate(Resources.Load("_GameManagers")) as GameObject).GetComponent<Maximum_GameManager>();
            }
            else
            {
                return instance;
            }
        }
    }

    private bool staticVersion;
    private Rect MainWindowRect;
    private int ResolutionIndex;
    internal float Windowed;
    internal Vector2 CurrentResolution;
    internal bool IsFullscreen;
    private int RenderQuality;
    private int CurrentScreen;
    public List<string> OptionScreens;
    private int OptionsCurrentScreen;
    private bool Confirm;
    private bool FinishedDelete;
    internal float MusicVolume = 1f;
    internal float EffectsVolume = 1f;

    public LoadingScreen LoadingScreen;

    private int NewScreen = -1;

    /// <summary>
    /// A second copy, such as one placed in a later scene, destroys its own GameObject so only the
    /// first survives DontDestroyOnLoad.
    /// </summary>
    private void Awake()
    {
        if ( instance != null && instance != this )
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            if ( !PlayerPrefs.HasKey("Volume") )
            {
                PlayerPrefs.SetFloat("Volume", 0.75f);
            }

            if ( !PlayerPrefs.HasKey("MusicVolume") )
            {
                PlayerPrefs.SetFloat("MusicVolume", 0.75f);
            }

            EffectsVolume = PlayerPrefs.GetFloat("Volume");
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume");

            // Windowed is only ever raised to 1 here; in fullscreen it keeps its default of 0.
            if ( !Screen.fullScreen )
                Windowed = 1;

            IsFullscreen = Screen.fullScreen;
            ResolutionIndex = 0;
            RenderQuality = QualitySettings.GetQualityLevel();

            if ( LoadingScreen != null )
            {
                LoadingScreen.gameObject.SetActive(false);
            }

            // Only the surviving first instance spawns the splash screen, so it appears once per
            // run.
            Instantiate(Resources.Load("GUI/SplashScreenGUI"));
        }
    }

    private void Start()
    {
        // Produces a label such as "Alpha - v1.01 - " followed by the build's short date and long
        // time in local time.
        DateTime buildTime = RetrieveLinkerTimestamp();
        string ReleaseTime = " - " + buildTime.ToShortDateString() + " - " + buildTime.ToLongTimeString();

        BuildString = "Alpha - v" + VersionNumber.ToString() + ReleaseTime;
        args = System.Environment.GetCommandLineArgs();

        // DeveloperOptions is static, so a "-dev" argument enables it for the whole run.
        foreach ( string arg in args )
        {
            if ( arg == "-dev" )
            {
                DeveloperOptions = true;
            }
        }
    }

    [HideInInspector]
    public bool ShowSplashScreen = true;

    /// <summary>
    /// Must be run with StartCoroutine; control returns to the caller across frames while the
    /// loading screen stays active.
    /// </summary>
    public IEnumerator LoadScene(string sceneName)
    {
        AsyncOperation asyncSubLevel = null;

        int oldLevelIndex = Application.loadedLevel;
        if ( LoadingScreen != null )
        {
            LoadingScreen.gameObject.SetActive(true);
        }

        // Waits out the loading screen's fade-in first, or no time when there is no loading
        // screen.
        yield return new WaitForSeconds(LoadingScreen != null ? LoadingScreen.fadeSpeed : 0f);

        // The percentage text is hidden only when the target scene is "LevelSelect".
        bool HideProgress = (sceneName == "LevelSelect");

        if ( !staticVersion )
        {
            AsyncOperation async = Application.LoadLevelAsync(sceneName);

            do
            {
                // Recomputed from the main load on every pass, so the sub-level bonus below does
                // not carry over between outer iterations.
                int loadProgress = (int)(async.progress * 100);

                if ( LoadingScreen != null )
                {
                    LoadingScreen.SetLoadingText("LOADING " + loadProgress + "%");
                    LoadingScreen.loadingText.gameObject.SetActive(!HideProgress);
                }

                yield return null;

                if ( Engine.Instance != null )
                {
                    if ( !Engine.Instance.IsQuiting )
                    {
                        // asyncSubLevel stays set after the first start, so the random sub-level
                        // is loaded at most once per call.
                        if ( asyncSubLevel == null )
                        {
                            RandomLevel RandomLevel = Engine.Instance.gameObject.GetComponent<RandomLevel>();

                            if ( RandomLevel != null )
                            {
                                asyncSubLevel = RandomLevel.LoadSubLevel();

                                while ( !asyncSubLevel.isDone )
                                {
                                    // Adds a tenth of the sub-level progress each frame on top of
                                    // the main figure, e.g. 90 plus 5 per frame at progress 0.5,
                                    // capped at 100.
                                    loadProgress += (int)(asyncSubLevel.progress * 10);

                                    if ( loadProgress > 100 )
                                        loadProgress = 100;

                                    if ( LoadingScreen != null )
                                    {
                                        LoadingScreen.SetLoadingText("LOADING " + loadProgress + "%");
                                    }

                                    yield return null;
                                }

                                ToString();
                            }
                        }
                    }
                }
            }
            while ( !async.isDone );

            if ( LoadingScreen != null )
            {
                LoadingScreen.EndFade();
                yield return new WaitForSeconds(LoadingScreen.fadeSpeed);
            }
        }
        else
        {
            // Synchronous path: waits frame by frame until the loaded level index differs from the
            // one recorded before the load.
            Application.LoadLevel(sceneName);

            while ( oldLevelIndex == Application.loadedLevel )
            {
                yield return null;
            }
        }

        if ( LoadingScreen != null )
        {
            LoadingScreen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same flow as LoadScene but by build index, always showing the percentage and without
    /// checking whether the engine is quitting.
    /// </summary>
    public IEnumerator LoadSceneByIndex(int index)
    {
        AsyncOperation asyncSubLevel = null;

        int oldLevelIndex = Application.loadedLevel;
        if ( LoadingScreen != null )
        {
            LoadingScreen.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(LoadingScreen != null ? LoadingScreen.fadeSpeed : 0f);

        if ( !staticVersion )
        {
            AsyncOperation async = Application.LoadLevelAsync(index);

            do
            {
                int loadProgress = (int)(async.progress * 100);

                if ( LoadingScreen != null )
                {
                    LoadingScreen.SetLoadingText("Loading " + loadProgress + "%");
                }

                yield return null;

                if ( Engine.Instance != null )
                {
                    if ( asyncSubLevel == null )
                    {
                        RandomLevel RandomLevel = Engine.Instance.gameObject.GetComponent<RandomLevel>();

                        if ( RandomLevel != null )
                        {
                            asyncSubLevel = RandomLevel.LoadSubLevel();

                            while ( !asyncSubLevel.isDone )
                            {
                                loadProgress += (int)(asyncSubLevel.progress * 10);

                                if ( loadProgress > 100 )
                                    loadProgress = 100;

                                if ( LoadingScreen != null )
                                {
                                    LoadingScreen.SetLoadingText("Loading " + loadProgress + "%");
                                }

                                yield return null;
                            }

                            ToString();
                        }
                    }
                }
            }
            while ( !async.isDone );

            // Shows a final "Loading 100%" and holds it for one second before the fade-out starts.
            if ( LoadingScreen != null )
            {
                LoadingScreen.SetLoadingText("Loading 100%");
            }

            yield return new WaitForSeconds(1);

            if ( LoadingScreen != null )
            {
                LoadingScreen.EndFade();
                yield return new WaitForSeconds(LoadingScreen.fadeSpeed);
            }
        }
        else
        {
            Application.LoadLevel(index);

            while ( oldLevelIndex == Application.loadedLevel )
            {
                yield return null;
            }
        }

        if ( LoadingScreen != null )
        {
            LoadingScreen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Loads synchronously without the loading screen.
    /// </summary>
    public void LoadLevelSelect()
    {
        Application.LoadLevel("LevelSelect");
    }

    public void LoadMainMenu()
    {
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Reads the first 2048 bytes of the calling assembly's file and decodes the linker timestamp
    /// from its PE header.
    /// </summary>
    private DateTime RetrieveLinkerTimestamp()
    {
        string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
        const int c_PeHeaderOffset = 60;
        const int c_LinkerTimestampOffset = 8;
        byte[] b = new byte[2048];
        System.IO.Stream s = null;

        try
        {
            s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            s.Read(b, 0, 2048);
        }
        finally
        {
            if ( s != null )
            {
                s.Close();
            }
        }

        // The 32-bit value at offset 60 gives the PE header position; the timestamp sits 8 bytes
        // past it, as seconds counted from the UTC epoch base.
        int i = System.BitConverter.ToInt32(b, c_PeHeaderOffset);
        int secondsSince1970 = System.BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dt = dt.AddSeconds(secondsSince1970);
        // Converted to local time so the build label matches the player's clock.
        dt = dt.ToLocalTime();
        return dt;
    }
    private void Update()
    {

    }

}
