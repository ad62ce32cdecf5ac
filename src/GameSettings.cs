/*
 * Holds the shared game-wide state: inspector-set resources, layer masks and cities, plus the
 * running score, countdown, score multiplier and end-of-round stats. Gameplay code adds points
 * through UpdateScore and starts a fresh per-entity tally with NewEntityScore. It raises the combo
 * with AddToMultiplier and advances time with UpdateTimer once StartTimer is set. The multiplier
 * that UpdateScore applies is the one those last two calls maintain.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : Singleton<GameSettings>
{
    
    public string[] walkerNames;
    public string[] incarNames;
    public string statBestEntityName = string.Empty;
    [Header("Technical Options")]
    public bool IncludeOptimizer;
    public bool IncludeCarFlipHelper;
    [Header("Layer Masks")]
    public LayerMask EntitySelectIgnoreLayers;
    public LayerMask PlayerParticleIgnoreLayers;
    public LayerMask GroundBloodLayers;
    public List<City> Cities;
    [Header("Default Resources")]
    public Sprite DefaultEntityIcon;
    public Material DeadPersonMaterial;
    public Material UFOBeamMaterial;
    public Material[] GhostHandMaterials;
    [Header("Game Settings")]
    public int Score;
    public float ElapsedTime;
    private bool startTimer = false;
    public float TimeLeftInSeconds = 120;
    // Score multiplier
    public float multiplierCooldown = 10;
    /// <summary>
    /// Counts down in UpdateTimer. Once it is at or below zero, every call resets the multiplier to
    /// 1 until AddToMultiplier refills it from multiplierCooldown.
    /// </summary>
    private float cooldown = 10;
    public int scoreMultiplier = 1;
    // Stats
    public int statOverrides;
    public int statKills;
    public int statVehiclesDestroyed;
    public int statBuildingsDestroyed;
    public int statSpecialsDestroyed;
    public int statBestCombo = 0;
    private string currentEntityName = string.Empty;
    public int statBestEntityScore = 0;
    private int currentEntityScore;

    private static GameSettings instance = null;

    /// <summary>
    /// Created on first use by instantiating the GameSettings prefab from Resources and taking its
    /// component. Later calls return that same component.
    /// </summary>
    public static GameSettings Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject settingsObject = Instantiate(Resources.Load("GameSettings")) as GameObject;
                instance = settingsObject.GetComponent<GameSettings>();
                return instance;
            }
            else
            {
                return instance;
            }
        }
    }
    public bool StartTimer
    {
        get
        {
            return startTimer;
        }
        set
        {
            startTimer = value;
        }
    }

    /// <summary>
    /// Adds the points times the multiplier to both the total and the current entity's tally, e.g.
    /// 50 points at multiplier 3 adds 150 to each. The best-entity record is replaced only when the
    /// tally strictly exceeds it.
    /// </summary>
    public void UpdateScore(int addToScore)
    {
        Score += addToScore * scoreMultiplier;
        // Also do the overall score counter
        currentEntityScore += (addToScore * scoreMultiplier);
        if (currentEntityScore > statBestEntityScore)
        {
            statBestEntityScore = currentEntityScore;
            statBestEntityName = currentEntityName;
        }
    }

    /// <summary>
    /// Starts a fresh tally for the named entity; the best-entity record is kept.
    /// </summary>
    public void NewEntityScore(string name)
    {
        currentEntityName = name;
        currentEntityScore = 0;
    }

    /// <summary>
    /// Does nothing until StartTimer is set. ElapsedTime always grows, but the countdown is skipped
    /// in Zen mode. The best combo is recorded only when the cooldown runs out, just before the
    /// multiplier falls back to 1.
    /// </summary>
    public void UpdateTimer(float decreaseBy)
    {
        if (!startTimer)
        {
            return;
        }
        ElapsedTime += decreaseBy;
        // Only handle this countdown in game modes other than zen mode
        if(Maximum_GameManager.Instance.CurrentMode != SelectedMode.Zen)
        {
            TimeLeftInSeconds -= decreaseBy;
        }
        // Update the streak
        cooldown -= decreaseBy;
        // Update the multiplier
        if (cooldown <= 0)
        {
            if(scoreMultiplier > statBestCombo)
            {
                statBestCombo = scoreMultiplier;
            }
            scoreMultiplier = 1;
        }
    }


    public void AddToMultiplier()
    {
        scoreMultiplier++;
        // Reset the cooldown as the user has added to the multiplier again
        cooldown = multiplierCooldown;
    }
    
}
