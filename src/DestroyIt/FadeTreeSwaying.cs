/*
 * Gradually stops trees swaying by lowering the _Wind and _Sway shader floats on its child
 * renderers' materials until both reach zero, then removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DestroyIt
{
    public class FadeTreeSwaying : MonoBehaviour
    {

        private List<Material> materials;

        private void Start()
        {
            materials = new List<Material>();

            // Get MeshRenderers
            var meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (var meshRenderer in meshRenderers)
            {
                // Unity's renderer.materials returns per-renderer material instances, so these
                // edits do not change the shared material assets.
                foreach (var material in meshRenderer.materials)
                {
                    if (material != null && material.HasProperty("_Sway") && material.HasProperty("_Wind"))
                        materials.Add(material);
                }
            }

            // With no matching materials the repeating fade is never scheduled and the component
            // stays idle.
            if (materials.Count > 0)
                 InvokeRepeating("FadeOut", 0.1f,0.1f);
        }

        private void FadeOut()
        {
            foreach (var material in materials)
            {
                var wind = material.GetFloat("_Wind");
                var sway = material.GetFloat("_Sway");

                if (wind > 0)
                {
                    // Steps of 0.005 every 0.1 seconds: a value of 0.5 reaches zero after 100
                    // ticks, about 10 seconds.
                    wind -= 0.005f;
                    if (wind < 0) wind = 0;
                    material.SetFloat("_Wind", wind);
                }

                if (sway > 0)
                {
                    sway -= 0.005f;
                    if (sway < 0) sway = 0;
                    material.SetFloat("_Sway", sway);
                }

                // Every material done swaying - destroy this script.
                if (materials.TrueForAll(m => m.GetFloat("_Wind") <= 0 && m.GetFloat("_Sway") <= 0))
                {
                    // Runs once every collected material has both values at zero; destroying the
                    // component also ends its repeating invoke.
                    Destroy(this);
                }
            }
        }
    }
}
