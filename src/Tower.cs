/*
 * Keeps a tower's rigidbody mass tied to its beams and splits the tower when a floor loses all its
 * support beams. Each fixed step, the first listed floor with an empty SupportBeams list becomes
 * the break point. That floor and every floor after it are moved under a new GameObject with its
 * own Tower and Rigidbody. Collisions are handed to the beam whose collider took the first
 * contact.
 */
using UnityEngine;
using System.Collections.Generic;
using ShatterToolkit.Helpers;

public class Tower : MonoBehaviour
{
	public List< Floor > Floors;

	public int ShatterScore = 10;

	void Start ()
	{
	}
	

	void Update ()
	{
		float totalMass = 0;
		ShatterOnCollision[] beams = this.GetComponentsInChildren<ShatterOnCollision> ();
		foreach (ShatterOnCollision beam in beams)
		{
			totalMass += beam.Mass;
		}

		// Mass is recomputed every frame as five times the summed beam mass, so it drops as beams
		// are lost.
		GetComponent<Rigidbody> ().mass = totalMass * 5;
	}

	public void FixedUpdate ()
	{
		Floor brokenFloor = null;
		foreach (Floor floor in Floors)
		{
			if (floor.SupportBeams.Count == 0) 
			{
				brokenFloor = floor;
				break;
			}
		}
		if (brokenFloor != null) 
		{
			var newTower = new GameObject (this.gameObject.name + "_");
			newTower .transform.position = this.transform .position ;
			var newTowerScript = newTower.AddComponent<Tower> ();
			var rbody = newTower.AddComponent<Rigidbody> ();
			// The new body's speed when pushed out of overlaps is capped very low.
			rbody.maxDepenetrationVelocity = 0.01f;
			var tempFloors = new List<Floor> ();
			tempFloors.AddRange (Floors);
			var newFloors = new List<Floor> ();
			foreach (Floor floor in tempFloors)
			{
				// Looping over a copy allows Floors to be changed inside the loop; floors at or
				// after the broken one in list order move to the new tower.
				if (tempFloors.IndexOf (floor) >= tempFloors.IndexOf (brokenFloor))
				{
					newFloors.Add (floor);
					Floors.Remove (floor);
					floor.transform .parent = newTower .transform ;
				}
			}

			// The broken floor is moved under the new object but left out of its list, so the new
			// tower does not split on it again.
			newFloors .Remove (brokenFloor);
			newTowerScript.Floors = newFloors;
		}
	}

	public void OnCollisionEnter (Collision collision)
	{
		ShatterOnCollision[] beams = this.gameObject.GetComponentsInChildren<ShatterOnCollision> ();
		foreach (ShatterOnCollision beam in beams)
		{
			if (beam.GetComponent<Collider> () == collision.contacts [0].thisCollider)
			{
				beam.OnCollisionEnter (collision, ShatterScore);
			}
		}

	}
}
