/*
 * Spawns a vehicle prefab at this point on Start and adjusts it according to flags: parenting it,
 * stripping its AI and traffic components, making its walker stationary, or disabling its Entity.
 * Awake disables the component when no Engine instance exists, so Start never runs and nothing
 * spawns.
 */
using UnityEngine;

public class SpawnVehicle : MonoBehaviour {
	public GameObject VehiclePrefab;
	
	public bool NoAI;
	public bool MakeChild;
	public bool UnparentChildOnMove;
	public bool StationaryWalker;
	public bool DisableEntity;
	
	internal GameObject NewVehicle;
	// Use this for initialization
	public void Awake()
	{
		if (Engine.Instance == null)
		{
			enabled = false;
		}
	}

	void Start () 
	{
		NewVehicle = Instantiate(VehiclePrefab, transform.position, transform.rotation);
		
		HandleNewVehicle();
	}
	
	/// <summary>
	/// SpawnVehicleRandom calls this too, so NewVehicle must already be assigned.
	/// </summary>
	protected void HandleNewVehicle()
	{
		if(MakeChild)
		{
			NewVehicle.transform.parent = transform;
		}
		
		if(NoAI && NewVehicle.GetComponent<Entity>() != null)
		{
			Entity _Entity = NewVehicle.GetComponent<Entity>();
			_Entity.GuyPrefab = null;
			
			Destroy(_Entity.GetComponent<Max_CarAIControl>());
			Destroy(_Entity.GetComponent<CarTraffic>());
		}
		
		if(StationaryWalker && NewVehicle.GetComponent<Walker>() != null)
		{
			Walker _Walker = NewVehicle.GetComponent<Walker>();
			_Walker.Stationary = true;
		}
		
		if(DisableEntity)
		{
			// This step requires the spawned vehicle to carry an Entity component.
			NewVehicle.GetComponent<Entity>().enabled = false;
		}
	}
	
	void Update () 
	{
		if(UnparentChildOnMove && NewVehicle != null)
		{
			// The vehicle is detached once it has moved more than 5 units from this spawner.
			if(NewVehicle.transform.localPosition.magnitude > 5)NewVehicle.transform.parent = null;
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(transform.position, new Vector3(1.0f, 1.0f, 1.0f));
	}
}
