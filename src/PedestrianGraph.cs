using UnityEngine;

/// <summary>
/// Root object of a level's pedestrian graph: the PedestrianNodes sit under it.
/// </summary>
public class PedestrianGraph : MonoBehaviour
{
}
