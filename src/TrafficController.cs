using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the lights of one junction: the Walkways whose nodes name this controller take turns by
/// direction, every SwitchTime seconds. Crossings running along x are green while those running
/// along z are red, then the other way round; each Walkway gives its lanes the opposite colour.
/// </summary>
public class TrafficController : MonoBehaviour
{
	public float SwitchTime = 10;

	IEnumerator Start()
	{
		// One frame first, so every Walkway has run its own Start (which sets it red).
		yield return null;
		List<Walkway> walkways = new List<Walkway>();
		foreach (Walkway walkway in FindObjectsOfType<Walkway>())
		{
			PedestrianNode node1 = walkway.PedestrianNode1, node2 = walkway.PedestrianNode2;
			if (node1 != null && node2 != null && (node1.TrafficController == this || node2.TrafficController == this))
				walkways.Add(walkway);
		}
		bool alongXGreen = true;
		while (true)
		{
			foreach (Walkway walkway in walkways)
			{
				if (walkway == null)
					continue;
				Vector3 across = walkway.PedestrianNode2.transform.position - walkway.PedestrianNode1.transform.position;
				bool alongX = Mathf.Abs(across.x) >= Mathf.Abs(across.z);
				walkway.TrafficLightColour = alongX == alongXGreen ? TrafficLight.Green : TrafficLight.Red;
			}
			yield return new WaitForSeconds(SwitchTime);
			alongXGreen = !alongXGreen;
		}
	}
}
