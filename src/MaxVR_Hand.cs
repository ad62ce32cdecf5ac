using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A VR hand; Instances holds the enabled ones, so people can flee from them.
/// </summary>
public class MaxVR_Hand : MonoBehaviour
{
	public static List<MaxVR_Hand> Instances;

	void OnEnable()
	{
		if (Instances == null)
			Instances = new List<MaxVR_Hand>();
		Instances.Add(this);
	}

	void OnDisable()
	{
		Instances.Remove(this);
	}
}
