/*
 * Keeps a wind sound at its tornado's position, fading it in over 6 seconds on Start; Die fades it
 * out over 6 seconds and then destroys the sound object.
 */
using UnityEngine;
using System.Collections;

public class TornadoSoundMan : MonoBehaviour
{
	public Tornado myTornado;
	public AudioSource audioSource;

	void Start ()
	{
		StartCoroutine (FadeTornadoWindSound (true));
	}

	void Update ()
	{
		if (myTornado != null)
			transform.position = myTornado.transform.position;
	}

	IEnumerator FadeTornadoWindSound (bool toOne)
	{
		float targetLength = 6f;
		float timer = 0f;

		while (timer < targetLength)
		{
			audioSource.volume = ValbeMex.SineIn (toOne ? 0f : 1f, toOne ? 1f : 0f, timer, targetLength);
			yield return null;
			timer += Time.deltaTime;
		}

		// Only the fade-out removes the object; after the fade-in the sound keeps playing.
		if (!toOne)
			Destroy (gameObject);
	}

	public void Die ()
	{
		StartCoroutine (FadeTornadoWindSound (false));
	}
}
