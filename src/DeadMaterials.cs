using UnityEngine;

/// <summary>
/// Burnt look of a destroyed entity: once Dead is set, every renderer under it shows Materials.
/// </summary>
public class DeadMaterials : MonoBehaviour
{
	public Material[] Materials;
	bool dead;

	public bool Dead
	{
		get { return dead; }
		set
		{
			dead = value;
			if (!dead)
				return;
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
				renderer.sharedMaterials = Materials;
		}
	}
}
