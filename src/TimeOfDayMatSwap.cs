/*
 * When the scene's TimeOfDay is on slot 3, replaces materials on child mesh renderers, inactive
 * ones included, with the nightMaterials entry at the same index as the matching dayMaterials
 * entry. With randomise on, each renderer is swapped or left alone on its own 50% roll, so only
 * some objects change.
 */
using UnityEngine;

public class TimeOfDayMatSwap : MonoBehaviour 
{

	/// <summary>
	/// These are parallel arrays: nightMaterials[j] replaces dayMaterials[j], so nightMaterials
	/// needs at least as many entries.
	/// </summary>
	public Material[] dayMaterials;

	public Material[] nightMaterials;

	public bool randomise = true;

	public void Swap() 
	{

		// Swap acts on whichever TimeOfDay this returns; if there is none, nothing is swapped.
		TimeOfDay time = FindObjectOfType<TimeOfDay>();

		// When called from Awake, timeSlot holds whatever TimeOfDay had before its Start ran.
		if (time != null && time.timeSlot == 3) 
		{
			MeshRenderer[] allMeshes = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			
			foreach (MeshRenderer mesh in allMeshes) 
			{
                if (randomise)
                {
                    // The roll is made once per renderer, so a renderer has either all of its
                    // matching materials swapped or none.
                    if (Random.Range(0.0f, 1.0f) < 0.5f)
				    {
					    Material[] meshMats = mesh.sharedMaterials;
					    for (int i = 0; i < meshMats.Length; i++) 
					    {
						    for (int j = 0; j < dayMaterials.Length; j++)
						    {
							    // The inner loop does not stop at a match, so if a night material
							    // also appears later in dayMaterials, it is swapped again.
							    if (meshMats[i] == dayMaterials[j])
							    {
								    meshMats[i] = nightMaterials[j];
							    }
						    }
					    }
					    // Writing the copy back is what applies the change.
					    mesh.sharedMaterials = meshMats;
				    }
                }
                else
                {
                    Material[] meshMats = mesh.sharedMaterials;
				    for (int i = 0; i < meshMats.Length; i++) 
				    {
					    for (int j = 0; j < dayMaterials.Length; j++)
					    {
						    if (meshMats[i] == dayMaterials[j])
						    {
							    meshMats[i] = nightMaterials[j];
						    }
					    }
				    }
				    mesh.sharedMaterials = meshMats;
                }
			
			}
		}
	}

	/// <summary>
	/// A TimeOfDay swaps the ones it lists itself once its slot is final, so only the others swap
	/// here and no mesh gets a second random pass.
	/// </summary>
	void Awake()
	{
		TimeOfDay time = FindObjectOfType<TimeOfDay>();
		if (time == null || System.Array.IndexOf(time.forceSwaps, this) < 0)
			Swap ();
	}
}
