using UnityEngine;

/// <summary>
/// Plays crash sounds for the level; HitBody plays one of the body-hit clips where a ragdoll bone
/// struck something.
/// </summary>
public class CrashSoundManager : MonoBehaviour
{
	public static CrashSoundManager Instance;
	public AudioClip[] BodyHitClips;
	public float Volume = 1;

	void Awake()
	{
		Instance = this;
	}

	public void HitBody(RagdollBone bone)
	{
		if (BodyHitClips.Length > 0)
			AudioSource.PlayClipAtPoint(BodyHitClips[Random.Range(0, BodyHitClips.Length)], bone.transform.position, Volume);
	}
}
