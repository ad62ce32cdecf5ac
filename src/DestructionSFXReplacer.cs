/*
 * Waits two frames after starting, then gathers every DestroyIt.Destructible in the scene into a
 * local array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestructionSFXReplacer : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;
		yield return null;

		DestroyIt.Destructible[] destructibles = FindObjectsOfType<DestroyIt.Destructible>();
	}

	void Update()
	{
	}
}
