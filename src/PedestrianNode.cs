using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A point of the sidewalk graph walkers follow. Neighbours are the nodes a walker may go on to;
/// a node at a crossing names the TrafficController that runs its lights.
/// </summary>
public class PedestrianNode : MonoBehaviour
{
	public List<GameObject> Neighbours = new List<GameObject>();
	public TrafficController TrafficController;
	internal bool SpawnUsed;	//a walker was placed here at level start
}
