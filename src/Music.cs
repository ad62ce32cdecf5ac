/*
 * Keeps one music player alive across scenes and cross-fades between menu, end-game, silence and
 * random game tracks. The GoTo methods only set NewTrack, and Update fades out, swaps the clip,
 * then fades back in. Mute and MuteEffects save volumes into fields that their partner calls
 * restore.
 */
using UnityEngine;
using System.Collections.Generic;

public class Music : MonoBehaviour {

	public AudioSource Audio;
	public List<AudioClip> GameTracks;
	public AudioClip MenuMusic;
	public AudioClip EndGameMusic;
	public AudioClip Silence;
	public AudioClip CurrentTrack;
	public AudioClip NewTrack;

	private static Music instance = null;
	public static Music Instance
	{
		get { return instance; }
	}

	internal int GameTracksIndex = 0;

	internal float Fade = 1;
	internal float FadeEffects = 1;

	private float originalSFXVolume;
	private float originalMusicVolume;
	private float originalAudioListenerVolume;

	private bool fadeOutEffects;

	public void Awake()
	{
		// A second copy destroys itself so the first keeps playing across scene loads.
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		if (Maximum_GameManager.Instance == null)
			Instantiate(Resources.Load("_GameManagers"));
		Audio = this.GetComponent<AudioSource>();
		Audio.loop = true;
		// Ignoring listener volume keeps music unaffected when Mute or MuteEffects change
		// AudioListener.volume.
		Audio.ignoreListenerVolume = true;
		Audio.clip = MenuMusic;
	}

	public void MuteEffects()
	{
		fadeOutEffects = true;
		originalAudioListenerVolume = AudioListener.volume;
		Audio.Pause();
	}

	public void UnMuteEffects()
	{
		fadeOutEffects = false;
		AudioListener.volume = originalAudioListenerVolume;
		Audio.Play();
	}

	public void Mute()
	{
		originalSFXVolume = Maximum_GameManager.Instance.EffectsVolume;
		originalMusicVolume = Maximum_GameManager.Instance.MusicVolume;
		originalAudioListenerVolume = AudioListener.volume;
		Maximum_GameManager.Instance.EffectsVolume = 0;
		Maximum_GameManager.Instance.MusicVolume = 0;
		AudioListener.volume = 0;
	}

	/// <summary>
	/// Restores what Mute saved; without a prior Mute the fields are 0 and everything goes silent.
	/// </summary>
	public void UnMute()
	{
		Maximum_GameManager.Instance.EffectsVolume = originalSFXVolume;
		Maximum_GameManager.Instance.MusicVolume = originalMusicVolume;
		AudioListener.volume = originalAudioListenerVolume;
	}

	public void GoToMenuMusic()
	{
		NewTrack = MenuMusic;
	}

	public void GoToEndGameMusic()
	{
		NewTrack = EndGameMusic;
	}

	public void GoToNextTrack()
	{
		// Needs at least one track; picking the current one again triggers no fade.
		NewTrack = GameTracks[Random.Range(0, GameTracks.Count)];
	}

	public void GoToSilence()
	{
		NewTrack = Silence;
	}

	public void Update()
	{
		if (NewTrack != CurrentTrack)
		{
			Fade -= 0.08f;
			// Steps are per frame: from 1, Fade reaches 0.04 on the twelfth frame, where the clip
			// swaps and then climbs back.
			if (Fade <= 0.08f)
			{
				CurrentTrack = NewTrack;
				Audio.clip = NewTrack;
				Audio.Play();
			}
		}
		else
		{
			if (Fade < 1)
			{
				Fade += 0.08f;
			}
		}
		if (fadeOutEffects) {
			FadeEffects -= 0.08f;
			// The fade ends at 0.04 of the saved listener volume, not zero, and stays there until
			// UnMuteEffects.
			AudioListener.volume = originalAudioListenerVolume * FadeEffects;
			if (FadeEffects <= 0.08f) {
				FadeEffects = 1;
				fadeOutEffects = false;
			}
		}
		Audio.volume = Fade * Maximum_GameManager.Instance.MusicVolume;
	}
}
