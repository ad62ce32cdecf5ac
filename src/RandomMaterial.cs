/*
 * For up to three target materials, picks a random replacement and swaps every use of the target
 * on child mesh and skinned mesh renderers, inactive ones included. Each Destructible below also
 * gets a MaterialStore holding the pairs in use. Randomize runs on Awake when randomOnStart is
 * set, or it can be called directly. ChangeMaterials applies the current choices again without
 * picking new ones.
 */
using DestroyIt;
using UnityEngine;

public class RandomMaterial : MonoBehaviour
{
    public Material targetMaterial;
    public Material[] materials;

    public Material targetMaterial2;
    public Material[] materials2;

    public Material targetMaterial3;
    public Material[] materials3;

    public bool randomOnStart;

    /// <summary>
    /// The replacement chosen for each slot; hidden in the inspector because Randomize sets it.
    /// </summary>
    [HideInInspector]
    public Material newMaterial;
    [HideInInspector]
    public Material newMaterial2;
    [HideInInspector]
    public Material newMaterial3;

    void Awake()
    {
        if (randomOnStart)
        {
            Randomize();
        }
    }

    public void Randomize()
    {
        // set the clones' random material if targetMaterial was assigned
        if (targetMaterial != null)
        {
            // When targetMaterial is set, materials must not be empty, because the index is drawn
            // from 0 to Length-1.
            newMaterial = materials[Random.Range(0, materials.Length)];
        }
        if (targetMaterial2 != null)
        {
            newMaterial2 = materials2[Random.Range(0, materials2.Length)];
        }
        if (targetMaterial3 != null)
        {
            newMaterial3 = materials3[Random.Range(0, materials3.Length)];
        }

        // Swapped before the stores are created, and the stores carry the same choice.
        this.ChangeMaterials();

        var destructibles = this.gameObject.GetComponentsInChildren<Destructible>();
        foreach (var dest in destructibles)
        {
            // A new MaterialStore is added on every call, so calling Randomize twice leaves two on
            // each Destructible.
            var ms = dest.gameObject.AddComponent<MaterialStore>();
            // Only pairs that have a target are copied; the other fields on the store stay null.
            if (targetMaterial != null)
            {
                ms.targetMaterial = this.targetMaterial;
                ms.newMaterial = this.newMaterial;
            }
            if (targetMaterial2 != null)
            {
                ms.targetMaterial2 = this.targetMaterial2;
                ms.newMaterial2 = this.newMaterial2;
            }
            if (targetMaterial3 != null)
            {
                ms.targetMaterial3 = this.targetMaterial3;
                ms.newMaterial3 = this.newMaterial3;
            }

        }

    }

    public void ChangeMaterials()
    {
        // Change all the child mesh materials
        MeshRenderer[] allMeshes = gameObject.GetComponentsInChildren<MeshRenderer>(true);

        foreach (MeshRenderer mesh in allMeshes)
        {
            // sharedMaterials returns a copy of the array, so the edits take effect only when it
            // is assigned back below.
            Material[] meshMats = mesh.sharedMaterials;
            for (int i = 0; i < meshMats.Length; i++)
            {
                // The null checks stop an empty slot from matching an unset target. Because of the
                // else-if order, a slot that matches more than one target takes the first pair's
                // replacement. Example: target red and choice green turn [red, glass] into [green,
                // glass].
                if (meshMats[i] == targetMaterial && targetMaterial != null)
                {
                    meshMats[i] = newMaterial;
                }
                else if (meshMats[i] == targetMaterial2 && targetMaterial2 != null)
                {
                    meshMats[i] = newMaterial2;
                }
                else if (meshMats[i] == targetMaterial3 && targetMaterial3 != null)
                {
                    meshMats[i] = newMaterial3;
                }
            }
            // Assigning sharedMaterials changes the renderer without creating a material instance
            // for each renderer.
            mesh.sharedMaterials = meshMats;
        }

        // Change all the skinned mesh materials
        SkinnedMeshRenderer[] allSkinnedMeshes = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        // Skinned meshes follow the same matching rules as the mesh renderers above.
        foreach (SkinnedMeshRenderer skinnedMesh in allSkinnedMeshes)
        {
            Material[] meshMats = skinnedMesh.sharedMaterials;
            for (int i = 0; i < meshMats.Length; i++)
            {
                if (meshMats[i] == targetMaterial && targetMaterial != null)
                {
                    meshMats[i] = newMaterial;
                }
                else if (meshMats[i] == targetMaterial2 && targetMaterial2 != null)
                {
                    meshMats[i] = newMaterial2;
                }
                else if (meshMats[i] == targetMaterial3 && targetMaterial3 != null)
                {
                    meshMats[i] = newMaterial3;
                }
            }
            skinnedMesh.sharedMaterials = meshMats;
        }
    }
}
