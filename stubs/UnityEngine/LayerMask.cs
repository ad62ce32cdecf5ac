// Stand-in for Unity's UnityEngine API (LayerMask and the project's layer names): a plain engine stand-in, not Unity.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the layers the game's project settings name.
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "PlayerControlled", "Vehicles", "CarAI", "Destructible", "RoadsDestructible", "Walker",
            "WalkerController", "WheelCollider", "Rope", "Minimap"
        };

        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
    }
}
