/*
 * Plays a hose-carrying entity from fire input: while the entity is alive, holding the fire button
 * or pushing the gamepad fire axis turns the hose on, marks the entity scary and plays the water
 * sound. The hose also aims along the main camera, and death hides the controlled object.
 */
using UnityEngine;

public class Hydrant : MonoBehaviour {
    Entity Ent;

    public GameObject HoseControlled;
    double NextCube = 0;

    Hose Hose;

    public AudioClip WaterClip;
    AudioSource WaterAudioSource;

    void Awake() {
        Ent = GetComponent<Entity>();
        Ent.IsScary = false;
    }

    void Start() {
        HoseControlled.SetActive(true);

        Hose = GetComponentInChildren<Hose>();
        WaterAudioSource = UISounds.CreateAudioSource(transform, WaterClip, true);
    }

    void OnDisable() {
        // Ending the follow switches this off, even before a death reaches Update, so the water
        // and its sound stop here.
        if (Hose != null)
            Hose.Off = true;
        if (WaterAudioSource != null)
            WaterAudioSource.Stop();
    }

    void Update() {
        // After death, each frame only switches the controlled object off and skips everything
        // below.
        if (Ent.Dead) {
            HoseControlled.SetActive(false);
            return;
        }

        // A gamepad axis value at or below 0.1 counts as released.
        Hose.Off = !Input.GetButton("Firegun") && !(Input.GetAxis("Firegun Gamepad") > 0.1f);

        Ent.IsScary = !Hose.Off;
        HoseControlled.transform.rotation = Camera.main.transform.rotation;

        if (WaterAudioSource != null) {
            if (Hose.Off && WaterAudioSource.isPlaying) {
                WaterAudioSource.Stop();
            }
            else if (!Hose.Off && !WaterAudioSource.isPlaying) {
                WaterAudioSource.Play();
            }
        }
    }
}
