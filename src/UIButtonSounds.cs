/*
 * Plays UI sounds for the Selectable it sits on by answering the event system's pointer,
 * selection, move, submit and cancel events. Each handler skips non-interactable controls and
 * prefers the clip set on this component. Otherwise it falls back to the shared UISounds clips,
 * except that pointer up and down have no fallback and cancel uses only the shared clip. PlaySound
 * keeps one AudioSource per distinct clip on this GameObject and reuses it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class UIButtonSounds : MonoBehaviour, ISubmitHandler, ICancelHandler, IMoveHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerEnterHandler, ISelectHandler, IDeselectHandler
{
    public AudioClip OnEnterSound;
    public AudioClip OnClickSound;
    public AudioClip OnMoveSound;

    public AudioClip OnMouseUpSound;
    public AudioClip OnMouseDownDown;

    /// <summary>
    /// Cache of sources added by PlaySound, matched by clip.
    /// </summary>
    private List<AudioSource> Sources = new List<AudioSource>();

    /// <summary>
    /// Looked up on every access; RequireComponent ensures a Selectable is present.
    /// </summary>
    private Selectable Button
    {
        get
        {
            return GetComponent<Selectable>();
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Creates a source the first time a clip is played and finds it by clip afterwards, so
    /// repeated plays restart the same source rather than overlapping. The bypass and 3D settings
    /// are fixed when the source is made, while volume is read from the game manager's effects
    /// volume on every play. A null clip plays nothing.
    /// </summary>
    public void PlaySound(Transform pos, AudioClip Clip,
        bool BypassEffects = true)
    {
        if (Clip != null)
        {
            AudioSource source = null;
            if (!Sources.Exists(x => (x.clip == Clip)))
            {
                source = gameObject.AddComponent<AudioSource>();
                source.clip = Clip;
                source.playOnAwake = false;
                source.rolloffMode = AudioRolloffMode.Logarithmic;
                source.bypassEffects = BypassEffects;
                source.ignoreListenerVolume = false;
                if (!BypassEffects)
                {
                    source.spatialBlend = 1;
                }
                Sources.Add(source);
            }
            else
            {
                source = Sources.Find(x => x.clip == Clip);
            }
            source.volume = Maximum_GameManager.Instance.EffectsVolume;
            source.Play();
        }
    }

    /// <summary>
    /// Shared by pointer enter and by selection when the mouse is not in use.
    /// </summary>
    void Enter()
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Play a sound from the button
        if (OnEnterSound != null)
        {
            PlaySound(Button.transform, OnEnterSound);
        }
        else
        {
            // Otherwise play from our common UISounds
            if (UISounds.Instance != null && UISounds.Instance.ButtonHover != null)
            {
                PlaySound(Button.transform, UISounds.Instance.ButtonHover);
            }
        }
    }

    void Submit()
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Play a sound from the button
        if (OnClickSound != null)
        {
            PlaySound(Button.transform, OnClickSound);
        }
        else
        {
            // Otherwise play from our common UISounds
            if (UISounds.Instance != null && UISounds.Instance.ButtonHit != null)
            {
                PlaySound(Button.transform, UISounds.Instance.ButtonHit);
            }
        }
    }

    void Cancel()
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Otherwise play from our common UISounds
        if (UISounds.Instance != null && UISounds.Instance.CancelOrBack != null)
        {
            PlaySound(Button.transform, UISounds.Instance.CancelOrBack);
        }
    }

    /// <summary>
    /// When the mouse is in use, selecting the control plays the click sound instead of the hover
    /// sound; otherwise the hover sound plays.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        if (EventSystem.current != null && EventSystem.current.currentInputModule is CustomInputModule &&
            ((CustomInputModule)EventSystem.current.currentInputModule).MouseMoved)
        {
            Submit();
            return;
        }
        Enter();
    }

    public void OnDeselect(BaseEventData eventData)
    {

    }

    public void OnCancel(BaseEventData eventData)
    {
        Cancel();
    }

    public void OnSubmit(BaseEventData eventData)
    {
        Submit();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Enter();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Submit();
    }

    /// <summary>
    /// Only a clip set on this component is played on release; there is no shared fallback.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Play a sound from the button
        if (OnMouseUpSound != null)
        {
            PlaySound(Button.transform, OnMouseUpSound);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Play a sound from the button
        if (OnMouseDownDown != null)
        {
            PlaySound(Button.transform, OnMouseDownDown);
        }
    }

    /// <summary>
    /// Called for navigation input while this control is selected.
    /// </summary>
    public void OnMove(AxisEventData eventData)
    {
        // Don't play if disabled
        if (Button != null && !Button.interactable)
        {
            return;
        }
        // Play a sound from the button
        if (OnMoveSound != null)
        {
            PlaySound(Button.transform, OnMoveSound);
        }
        else
        {
            // Otherwise play from our common UISounds
            if (UISounds.Instance != null && UISounds.Instance.OnMove != null)
            {
                PlaySound(Button.transform, UISounds.Instance.OnMove);
            }
        }

    }
}
