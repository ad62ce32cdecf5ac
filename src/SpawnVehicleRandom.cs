/*
 * Works like SpawnVehicle but picks a random prefab from VehiclePrefabs, where integer
 * Random.Range excludes the count. It falls back to VehiclePrefab when the list is null or empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpawnVehicleRandom : SpawnVehicle {
	public List<GameObject> VehiclePrefabs;
	
	void Start () 
	{
		GameObject _Prefab = VehiclePrefab;
		
		if(VehiclePrefabs != null && VehiclePrefabs.Count > 0)_Prefab = VehiclePrefabs[UnityEngine.Random.Range(0, VehiclePrefabs.Count)];
		
		NewVehicle = Instantiate(_Prefab, transform.position, transform.rotation);
		
		HandleNewVehicle();
	}
	
	void Update ()
	{
	}
}
