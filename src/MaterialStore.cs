/*
 * Holds up to three pairs of target and replacement materials; RandomMaterial adds one of these to
 * each Destructible under it and fills the pairs it uses.
 */
using UnityEngine;

public class MaterialStore : MonoBehaviour
{
    public Material targetMaterial;
    public Material newMaterial;
    public Material targetMaterial2;
    public Material newMaterial2;
    public Material targetMaterial3;
    public Material newMaterial3;
}
