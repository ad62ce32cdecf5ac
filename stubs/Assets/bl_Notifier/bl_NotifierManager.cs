// Replacement for the bl_Notifier package (bl_NotifierManager): a small working stand-in written from the game's calls.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows notifications: each one is in Current, oldest first, for its m_Time seconds.
/// </summary>
public class bl_NotifierManager : MonoBehaviour
{
	public static bl_NotifierManager Instance;

	public readonly List<Notifier> Current = new List<Notifier>();

	private void Awake()
	{
		Instance = this;
	}

	public void NewNotifier(Notifier notifier)
	{
		StartCoroutine(Show(notifier));
	}

	private IEnumerator Show(Notifier notifier)
	{
		Current.Add(notifier);
		yield return new WaitForSeconds(notifier.m_Time);
		Current.Remove(notifier);
	}
}
