/*
 * Flips an on/off state and plays the matching clip when a fire button is pressed or the gamepad
 * fire axis rises above zero, ignoring presses while a clip is still playing.
 */
using UnityEngine;

public class ToggleAnimationEntity : MonoBehaviour
{
	bool isOn;
	bool throttleTriggered;

	public Animation animationComp;
	public string onAnimationName;
	public string offAnimationName;

	void Update ()
	{
		// The axis has to return to exactly zero before it can trigger again, so holding it down
		// toggles only once.
		if (Input.GetAxisRaw ("Firegun Gamepad") == 0f && throttleTriggered)
		{
			throttleTriggered = false;
		}
		if (Input.GetButtonDown ("Firegun") ||
			(Input.GetAxisRaw ("Firegun Gamepad") > 0f && !throttleTriggered) ||
			Input.GetButtonDown ("Fire1"))
		{
			if (animationComp != null && !animationComp.isPlaying)
				isOn = !isOn;
			throttleTriggered = true;
			if (animationComp != null && onAnimationName != string.Empty && offAnimationName != string.Empty)
			{
				if (isOn && !animationComp.isPlaying)
				{
					animationComp.Play (onAnimationName);
				}
				else if (!animationComp.isPlaying)
				{
					animationComp.Play (offAnimationName);
				}
			}
		}
	}
}
