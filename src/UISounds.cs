/*
 * Holds the shared UI sound clips that button sounds and other code use as fallbacks. Instance
 * finds an existing object in the scene on first use. Instantiate loads the prefab once and keeps
 * it across scene loads, and CreateAudioSource is a helper for adding 3D sources.
 */
using UnityEngine;

public class UISounds : MonoBehaviour
{
    public AudioClip ButtonHit;
    public AudioClip ButtonHover;
    public AudioClip MainMenuStartLevel;
    public AudioClip CancelOrBack;
    public AudioClip OnMove;
    public AudioClip OnFollowEntity;
    public AudioClip OnGManDeath;
    public AudioClip OnGameOver;
    public AudioClip OnAllGmenKilled;

    internal static UISounds _Instance = null;

    public static UISounds Instance
    {
        get
        {
            // FindObjectOfType runs only while no instance is cached, and it can still return null
            // if none exists.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<UISounds>();
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Returns early if an instance is already cached, which avoids a second copy of the prefab.
    /// </summary>
    public static void Instantiate()
    {
        if (_Instance != null)
        {
            return;
        }
        Debug.Log("Instantiating UI sounds");
        GameObject soundsObject = Instantiate(Resources.Load("GUI/UISounds")) as GameObject;
        // Get the UISounds from the prefab instance instead of the whole prefab
        _Instance = soundsObject.GetComponent<UISounds>();
        DontDestroyOnLoad(_Instance);
    }


    /// <summary>
    /// Adds a fully 3D source at full volume, looping only on request, to the owner without playing
    /// it. It returns null for a null clip.
    /// </summary>
    public static AudioSource CreateAudioSource(Transform owner, AudioClip Clip, bool loop = false)
    {
        AudioSource returnSource = null;
        if (Clip != null)
        {
            returnSource = owner.gameObject.AddComponent<AudioSource>();
            if (returnSource == null)
            {
                return null;
            }
            returnSource.clip = Clip;
            returnSource.playOnAwake = false;
            returnSource.rolloffMode = AudioRolloffMode.Logarithmic;
            returnSource.spatialBlend = 1; //3D
            returnSource.volume = 1;
            returnSource.loop = loop;
        }
        return returnSource;
    }
}
