/*
 * Pairs a ParticleSystem with its starting tint color; it holds data only.
 */
namespace DestroyIt
{
    #region

    using UnityEngine;

    #endregion

    public class ParticleEffectPropertyBag
    {
        public ParticleSystem ParticleSystem { get; set; }

        public Color TintColorStart { get; set; }
    }
}
