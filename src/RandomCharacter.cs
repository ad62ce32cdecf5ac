/*
 * Gives a character a random look on Awake: one hair mesh is enabled and tinted, the body material
 * gets random skin, top, bottom and shoe colours, and a random face material is applied. Each
 * choice is skipped when its array is empty.
 */
using UnityEngine;

public class RandomCharacter : MonoBehaviour 			
{
	public SkinnedMeshRenderer CharacterMesh;
	public GameObject[] HairMeshes;
	public MeshRenderer FaceDecal;

	public Color[] SkinColours;
	public Color[] HairColours;
	public Color[] TopColours;
	public Color[] BottomColours;
	public Color[] ShoeColours;

	public Material[] Faces;

	void Awake()
	{
		if (HairMeshes.Length > 0)
		{
			// Integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
			// come up.
			var hair = HairMeshes[Random.Range(0, HairMeshes.Length)];
			hair.SetActive(true);
			if (HairColours.Length > 0)
			{
				hair.GetComponent<MeshRenderer>().material.color = HairColours[Random.Range(0, HairColours.Length)];
			}
		}

		// Renderer.material returns an instance for this renderer only, so these colours do not
		// change other characters that share the material.
		var characterMat = CharacterMesh.material;
		if (SkinColours.Length > 0)
		{
			// Each colour goes to its own named property on the body shader, so the slots are
			// tinted independently.
			characterMat.SetColor("_Skin", SkinColours[Random.Range(0, SkinColours.Length)]);
		}
		if (TopColours.Length > 0)
		{
			characterMat.SetColor("_Top", TopColours[Random.Range(0, TopColours.Length)]);
		}
		if (BottomColours.Length > 0)
		{
			characterMat.SetColor("_Bottom", BottomColours[Random.Range(0, BottomColours.Length)]);
		}
		if (ShoeColours.Length > 0)
		{
			characterMat.SetColor("_Shoes", ShoeColours[Random.Range(0, ShoeColours.Length)]);
		}

		if (Faces.Length > 0)
		{
			FaceDecal.material = Faces[Random.Range(0, Faces.Length)];
		}
	}
}
