using UnityEngine;
using System.Collections.Generic;
using ShatterToolkit.Helpers;

/// <summary>
/// A storey of a Tower. SupportBeams are its beams still standing (its ShatterOnCollision children
/// when none are set); a beam leaves the list when it shatters, and the Tower breaks at a floor
/// with none left.
/// </summary>
public class Floor : MonoBehaviour
{
	public List<ShatterOnCollision> SupportBeams = new List<ShatterOnCollision>();

	void Awake()
	{
		if (SupportBeams.Count == 0)
			SupportBeams.AddRange(GetComponentsInChildren<ShatterOnCollision>());
	}

	void FixedUpdate()
	{
		// A shattered beam is replaced by its pieces, so the beam itself is gone.
		SupportBeams.RemoveAll(beam => beam == null);
	}
}
