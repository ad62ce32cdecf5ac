/*
 * Turns off physics contact between this object's colliders, children included, and each listed
 * collider once on wake.
 */
using UnityEngine;
using System.Collections.Generic;
public class IgnoreCollision : MonoBehaviour {
	/// <summary>
	/// Read only in Awake, so later edits have no effect.
	/// </summary>
	public List<Collider> IgnoreAtStart;
	// Use this for initialization
	void Awake () {
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			foreach (Collider ignored in IgnoreAtStart) {
				Physics.IgnoreCollision (c, ignored);
			}
		}
	}

	void Start () {
		
	}

	void Update () {
		
	}
}
