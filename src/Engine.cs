/*
 * Sets up a scene, builds a level, and drives the per-frame input, camera and tutorial logic
 * through one singleton component. Awake spawns manager prefabs from Resources according to
 * GameType, mutes the music and schedules StartAudio to unmute it. GenerateLevel seeds Random,
 * fills the RandomBlocks with required and then random content, and spawns walkers, vehicles with
 * drivers and people in buildings, counting every Gman in TotalPopulation. The node lookups read
 * AllPedNodes, which only GenerateLevel fills, so they depend on it having run. Update detects
 * gamepad use each frame, switches the camera controllers, toggles pause through Pause and
 * Unpause, advances the tutorial and calls CheckEntityClick.
 */
using UnityEngine;
using System.Collections.Generic;
using ShatterToolkit;

public class Engine : MonoBehaviour 
{
	/// <summary>
	/// Assigned first in Awake; Update and the GameType checks read the component through it.
	/// </summary>
	public static Engine Instance;
	/// <summary>
	/// Caps on Gman spawns for buildings, streets and cars; they apply only in GmanElimination mode
	/// and are checked against the matching Placed counters.
	/// </summary>
	public int GmenBuilding = 5;
	public int GmenWalkers= 10;
	public int GmenCars = 5;
	public bool NoBuildingGeneration; //enable to skip building generation
	public bool NoVehiclesAdded; //enable to not add vehicles
	public bool NoPeopleAdded; //enable to not add people
	public int Walkers; //number of people walking in streets (players excluded)
	public int InBuilding; //number of people walking inside buildings (players excluded)
	public int Seed;    //seed for building generation. Same seed results in same level
	public GameType GameType; 
	public List<string> StreetVehicles; //vehicles to add on the streets
	public int StreetVehicleNumber; // number of vehicles on the streets
	public List<TypeLimit> TypeLimits;  //how many buildings of a specific type can be generated in a level?
	public List<BlockTypeLimit> BlockTypeLimits;    //how many blocks of a specific size (1x1 - 4x4) can be generated in a level?
	public List<GameObject> RequiredBlocks;         //required blocks to spawn - overwrites every spawn limit - 1x1 - 4x4
	public bool GenerateRandomBlockBesideEachOther;	//used for our 3v3 multiplayer maps - ignore otherwise 
	/// <summary>
	/// Raised by one for each Gman placed as a walker, driver or building occupant; StartPopulation
	/// copies it at the end of GenerateLevel.
	/// </summary>
	internal int TotalPopulation;
	internal int StartPopulation;

	internal int GmenWalkersPlaced;
	internal int GmenBuildingsPlaced;
	internal int GmenCarsPlaced;
	public GameObject FPSGuy;
	public bool Paused;
	public bool GameOver;
	public bool TimesUp;
	public GameObject VRMusic;
	public Transform LevelOrbit;
	public float OrbitDistance = 90;		//we are orbiting levels behind the start menu in VR;
	internal List<CustomVehicleWaypoint> AllVehicleWaypoints;
	internal List<RandomBlock> RandomBlocks;	//holds all RandomBlock tags of a level
	internal List<PedestrianNode> AllPedNodes;  //holds all ped nodes of a level
	/// <summary>
	/// Centred on the world origin: Awake sets the RTS camera bounds to plus and minus half of it,
	/// so 200 gives -100 to 100 on each axis, and OnDrawGizmos draws the same box.
	/// </summary>
	public Vector3 CameraBounds = new Vector3(200,200,200);	//how far is the RTS camera allowed to pan from it's starting position?

	/// <summary>
	/// Tutorial tracking; a stored value of 0 means it has not been sampled yet.
	/// </summary>
	private float LastX;
	private float LastPosX;
	private float LastDistance;
	private bool moved;
	private bool possessedVehicle;
	private bool rotatedScreen;
	private bool zoomedOut;
	/// <summary>
	/// Camera distance saved when following starts, so EndFollow can restore it in gamepad mode.
	/// </summary>
	internal float OldDistance;
	internal bool IsQuiting;		//editor fix for exit application bug
	internal bool LevelGenerated;	//building/ped/car placement happened
	public Transform GmenSuckInSpot;
	bool AudioStarted = false;
	public float SilenceSecondsOnStartup = 3;	//seconds of silence before the music starts
	/// <summary>
	/// Reference point for SortRandomBlocksByDistance, set in GenerateLevel before sorting.
	/// </summary>
	GameObject FirstBlock;
	public bool GamepadMode;
	internal bool TutorialStarted;
	public bool ShowTutorial { get { return Maximum_GameManager.Instance.ShowTutorials; } }
	public bool UseRigidbodyGizmos;
	/// <summary>
	/// Starts at 1, so Unpause before any Pause restores normal speed.
	/// </summary>
	private float oldTimeScale = 1;
	public bool InGameMenuUp
	{ get { return IngameMenu.Instance.gameObject.activeInHierarchy; } }


	// Use this for initialization
	void  Awake ()
	{
        
		// Outside VR the music is muted now and StartAudio unmutes it after
		// SilenceSecondsOnStartup seconds.
		Instance = this;
		if (Instance.GameType != GameType.VR)
		{
			if (Music.Instance!=null)
			Music.Instance.Mute();
		    Invoke("StartAudio", SilenceSecondsOnStartup);
				
		}
		if (GameType == GameType.RTS && GameSettings.Instance.IncludeOptimizer)
		{
			GameObject opti = Instantiate(Resources.Load("Optimizer"), Vector3.zero, Quaternion.identity) as GameObject;
			opti.transform.parent = transform;
		}
		// The menu is created inactive; Update activates it when Menu is pressed.
		GameObject menu = Instantiate(Resources.Load("GUI/IngameMenu"), Vector3.zero, Quaternion.identity) as GameObject;
		menu.SetActive(false);
		Instantiate(Resources.Load("Vehicle_GlobalControl"));
		// The game managers are created only when none exists yet, so a second one is not added on
		// top of an existing instance.
		if (Maximum_GameManager.Instance==null)
		{
			Instantiate(Resources.Load("_GameManagers"));
		}
		
		if (GameType == GameType.RTS)
		{
			Instantiate(Resources.Load("Destruct_GameManager"));
			Instantiate(Resources.Load("RTSCamera"));
			Instantiate(Resources.Load("Tutorial"));
			Instantiate(Resources.Load("MainGameUI"));
			Instantiate(Resources.Load("FirstPersonCamera"));
			// Bounds are computed after RTSCamera is instantiated, since RtsCamera.Instance is
			// read here.
			RtsCamera.Instance.MinBounds = Vector3.zero-CameraBounds/2;
			RtsCamera.Instance.MaxBounds = Vector3.zero+CameraBounds/2;
		}
		else  if (GameType == GameType.FPS)
			Instantiate(Resources.Load("Destruct_FPS_GameManager"));	
		else if (GameType == GameType.VR)
		{
			// VR always runs GmanElimination, so the Gman spawn caps in GenerateLevel apply there.
			Maximum_GameManager.Instance.CurrentMode = SelectedMode.GmanElimination;
			Instantiate(Resources.Load("Destruct_GameManager"));
			// Raises gravity above Unity's default of -9.81 for the VR mode.
			Physics.gravity = new Vector3(0,-22,0); 	//to battle with Unity inaccuracy - we adjust gravity slightly
		}	
		
		
	}

	/// <summary>
	/// AudioStarted becomes true only if a Music instance exists when the delayed call runs.
	/// </summary>
	void StartAudio()
	{ 
		if (Music.Instance!=null)
		{
			AudioStarted = true;
			Music.Instance.UnMute();
		}
	}
	/// <summary>
	/// Sort comparison: the distance difference is truncated to int, so distances 10.7 and 10.2
	/// give (int)0.5 = 0 and count as equal. FirstBlock, at distance 0, sorts first and nearer
	/// blocks follow.
	/// </summary>
	public int SortRandomBlocksByDistance(RandomBlock Block1, RandomBlock Block2)
	{
		return (int)(Vector3.Distance(FirstBlock.transform.position , Block1.transform.position) - Vector3.Distance(FirstBlock.transform.position , Block2.transform.position));
	}
	
	/// <summary>
	/// Runs the whole level build; it sets LevelGenerated first and StartPopulation last.
	/// </summary>
	public void GenerateLevel()
	{
		LevelGenerated = true;
		RandomBlocks  = new List<RandomBlock>((RandomBlock[]) FindObjectsOfType(typeof(RandomBlock)));

		// A Seed of 0 draws a seed from 0 to 999, as the int Range excludes 1000; any other Seed
		// repeats the same shuffle and block choices.
		if (Seed!=0)
			Random.seed = Seed;
		else
			Random.seed = Random.Range(0,1000);
	
		// Shuffling after seeding makes the block order depend on the seed.
		MiscFunc.Shuffle<RandomBlock>(RandomBlocks);
        if (!NoBuildingGeneration)
        {
			// Needs at least one RandomBlock in the scene while building generation is on.
			FirstBlock = RandomBlocks[0].gameObject;
			
			// Sorting by distance from the first shuffled block makes the required blocks below
			// fill the blocks nearest to it, keeping them together.
			if (GenerateRandomBlockBesideEachOther)  //for our 3 v 3 multiplayer maps.
				RandomBlocks.Sort( SortRandomBlocksByDistance );
			
	        // Each required block goes to the first ungenerated RandomBlock of the same BlockSize;
	        // with no match it is not placed.
	        foreach (GameObject Block in RequiredBlocks)
	        {
		        CityBlock CB = Block.GetComponent<CityBlock>();
		        foreach (RandomBlock B in RandomBlocks)
		        {
			        if (B.BlockSize == CB.BlockSize && !B.Generated)
			        {
				        B.Generate(Block);
				        break;
			        }
		        }
	        }
			// Cleared so a later call to GenerateLevel does not place the required blocks again.
			RequiredBlocks.Clear();
			// Reshuffles so the remaining random fill is not in distance order.
			if (GenerateRandomBlockBesideEachOther)  //for our 3 v 3 multiplayer maps.
				MiscFunc.Shuffle<RandomBlock>(RandomBlocks);
			
	        foreach (RandomBlock Block in RandomBlocks)
	        {
		        Block.Generate(null);
	        }
        }
		 
		
		//PedestrianNode handling
		PedestrianNode[] AllNodes = FindObjectsOfType<PedestrianNode>();
		// Street walkers spawn at random pedestrian nodes.
		if (!NoPeopleAdded && AllNodes.Length > 0)
		{
			int Placed = 0;
			// Up to 500 tries; Placed counts only actual spawns, so fewer than Walkers can appear.
			for (int i = 0; i < 500 && Placed < Walkers; i++)
			{
                Random.seed = Random.seed + i;
				PedestrianNode Node = AllNodes[Random.Range(0, AllNodes.Length)];
				
				// A skipped pick still counts toward the 500 tries, not toward the Walkers placed.
				if (Node.SpawnUsed && i < 100)
					continue;
				// After the first 100 tries a used node is accepted again, so walkers can share a
				// node when Walkers exceeds the free nodes.
				Node.SpawnUsed = true;

				string WalkerName = GameSettings.Instance.walkerNames[Random.Range(0, GameSettings.Instance.walkerNames.Length)];
				// The random name is replaced by Gman until GmenWalkers have been placed in
				// GmanElimination mode.
				if (GmenWalkersPlaced < GmenWalkers && Maximum_GameManager.Instance.CurrentMode == SelectedMode.GmanElimination)
				{
					WalkerName = "Gman";
					TotalPopulation++;
					GmenWalkersPlaced++;
				}
				GameObject GuyO = Instantiate(Resources.Load("People/" + WalkerName)) as GameObject;
				GuyO.GetComponent<Walker>().enabled = true;
				GuyO.GetComponent<InBuilding>().enabled = false; 
				GuyO.transform.position = Node.transform.position;
				Placed++;
			}
		}	
		// Filled after the walkers spawn; GetClosestNode, GetRandomNode and GetScaredNodeDirection
		// read this list.
		AllPedNodes = new List<PedestrianNode>((PedestrianNode[]) FindObjectsOfType(typeof(PedestrianNode)));
		//CustomVehicle Waypoint handling
		AllVehicleWaypoints =  new List<CustomVehicleWaypoint>((CustomVehicleWaypoint[]) FindObjectsOfType(typeof(CustomVehicleWaypoint)));
		int Count = 0;
		// Vehicles spawn only with a positive count, at least one waypoint and a non-empty
		// incarNames list.
		if (!NoVehiclesAdded && StreetVehicleNumber > 0 && AllVehicleWaypoints.Count > 0 && GameSettings.Instance.incarNames.Length > 0)
		{
			// Up to 200 tries; Count rises once per spawned vehicle and stops the loop at
			// StreetVehicleNumber.
			for (int i = 0; i < 200; i++)
			{	
                Random.seed = Random.seed + i;
                CustomVehicleWaypoint Node = AllVehicleWaypoints[Random.Range(0, AllVehicleWaypoints.Count)];
                // NoSpawning and used waypoints are skipped only in the first 100 tries, but a
                // waypoint with no nextPoints is always skipped.
                if ((Node.NoSpawning || Node.SpawnUsed) && i < 100)
                {
                    continue;
                }
                if (Node.nextPoints.Count == 0)
                {
                    continue;
                }
                Node.SpawnUsed = true;
				
				string VehicleName = StreetVehicles[Random.Range(0, StreetVehicles.Count)];
				// GmenCarsPlaced only advances in the driver block below, so the cap counts Gman
				// drivers placed, not Gman sedans spawned.
				if (GmenCarsPlaced < GmenCars && Maximum_GameManager.Instance.CurrentMode == SelectedMode.GmanElimination)
				{
					VehicleName = "Sedan_Gman";
				}
				GameObject VehicleO = Instantiate(Resources.Load("Vehicles/" + VehicleName)) as GameObject;
				Entity e = VehicleO.GetComponent<Entity>();
                // CarTraffic is optional; when present it starts with its spawn waypoint as
                // target.
                if (VehicleO.GetComponent<CarTraffic>() != null)
                {
				VehicleO.GetComponent<CarTraffic>().enabled = true;
				VehicleO.GetComponent<CarTraffic>().target = Node.transform;
                }
				VehicleO.transform.position = Node.transform.position;
				VehicleO.transform.rotation = Node.transform.rotation;
				
				// A driver is spawned only when the vehicle has an Entity without its own
				// GuyPrefab.
				if (e!=null && e.GuyPrefab == null)
				{
					string GuyName = GameSettings.Instance.incarNames[Random.Range(0, GameSettings.Instance.incarNames.Length)];
					if (VehicleName == "Sedan_Gman" && Maximum_GameManager.Instance.CurrentMode == SelectedMode.GmanElimination)
					{
						GuyName = "Gman";
						TotalPopulation++;
						GmenCarsPlaced++;
						VehicleO.GetComponent<Entity>().HasGman = true;
					}
					
					GameObject GuyO = Instantiate(Resources.Load("People/" + GuyName)) as GameObject;
					GuyO.GetComponent<Walker>().enabled = false;
					GuyO.GetComponent<InBuilding>().enabled = false;
					GuyO.GetComponent<InCar>().enabled = true;
					// The driver's CharacterController is off and the driver is parented to
					// GuyPosition so it moves with the vehicle.
					GuyO.GetComponent<CharacterController>().enabled = false;				
					GuyO.transform.position = VehicleO.GetComponent<Entity>().GuyPosition.transform.position;
					GuyO.transform.rotation = VehicleO.GetComponent<Entity>().GuyPosition.transform.rotation;	
					GuyO.transform.parent = VehicleO.GetComponent<Entity>().GuyPosition;
					// The animator flag picks the bike or car sitting pose.
					if (e.IsBike)
						GuyO.GetComponentInChildren<Animator>().SetBool("OnBike_b",true);
					else
						GuyO.GetComponentInChildren<Animator>().SetBool("InCar_b",true);
					
				}
				Count++;
				if(Count>= StreetVehicleNumber)
					break;
			}
		}

		// Hides the tutorial when tutorials are turned off in the game manager.
		if (!ShowTutorial)
		{
			Tutorial.Instance.gameObject.SetActive(false);
		}
		
		
		//GuyPlacement handling
		GuyPlacement[] AllGuyPlacements = FindObjectsOfType(typeof(GuyPlacement)) as GuyPlacement[];
		if (!NoPeopleAdded && AllGuyPlacements.Length > 0)
		{
			int Placed = 0;
			// Up to 200 tries; unlike the street loops, a used placement is always skipped, so
			// fewer than InBuilding may spawn.
			for (int i = 0; i < 200 && Placed < InBuilding; i++)
			{
				GuyPlacement Node = AllGuyPlacements[Random.Range(0, AllGuyPlacements.Length)];
				if (Node.Used)
					continue;
				Node.Used = true;
				Vector3 spawnPos = Node.transform.position;
				
				
				
				string GuyName = GameSettings.Instance.walkerNames[Random.Range(0, GameSettings.Instance.walkerNames.Length)];
				if (GmenBuildingsPlaced < GmenBuilding && Maximum_GameManager.Instance.CurrentMode == SelectedMode.GmanElimination)
				{
					GuyName = "Gman";
					GmenBuildingsPlaced++;
					TotalPopulation++;
				}
				GameObject GuyO = Instantiate(Resources.Load("People/" + GuyName), spawnPos, Quaternion.identity) as GameObject;
				
				// Placements without a NewFloor parent or on the first floor get a walking person;
				// upper floors get an InBuilding person parented to the placement. Each placement
				// needs a parent transform.
				if (Node.transform.parent.GetComponent<NewFloor>() == null || Node.transform.parent.GetComponent<NewFloor>().FirstFloor)
				{
					GuyO.GetComponent<Walker>().enabled = true;
					GuyO.GetComponent<InBuilding>().enabled = false;
					GuyO.GetComponent<CharacterController>().enabled = true;
				}
				else
				{
					GuyO.GetComponent<Walker>().enabled = false;
					GuyO.GetComponent<InBuilding>().enabled = true;
					GuyO.GetComponent<CharacterController>().enabled = false;
					GuyO.transform.parent = Node.transform;
				}
				
				Placed++;
			}
		}
		
		// Every rigidbody is put to sleep with a very low depenetration speed, which limits how
		// fast overlapping bodies are pushed apart.
		Rigidbody[] allRBs = FindObjectsOfType<Rigidbody>();
		foreach(Rigidbody rb in allRBs)
		{
			
			rb.maxDepenetrationVelocity = 0.01f;
			rb.Sleep();
			// In VR, non-kinematic bodies that are not part of a Person or DestructionGroup root
			// and have no interactable yet become grabbable.
			if (GameType == GameType.VR)
			{
				if (rb.transform.root.GetComponent<Person>()!=null)
					continue;
				if (!rb.isKinematic && rb.transform.root.GetComponent<DestructionGroup>()==null  && rb.transform.root.GetComponentInChildren<NewtonVR.NVRInteractableItem>() == null)
				{
					NewtonVR.NVRInteractableItem interactable = rb.gameObject.AddComponent<NewtonVR.NVRInteractableItem>();
					interactable.CanAttach=true;
				}
			}

		}
		StartPopulation = TotalPopulation;
	}

	/// <summary>
	/// Tries up to 50 random nodes and returns the first one farther than MinDist and within
	/// MaxAngle of Direction, not the nearest. With no hit it falls back to GetRandomNode;
	/// AllPedNodes must be non-empty.
	/// </summary>
	public PedestrianNode GetScaredNodeDirection(Vector3 Position, Vector3 Direction, float MinDist, float MaxAngle)
	{
		float ClosestDistance = float.MaxValue;
		PedestrianNode Closest = null;
		for (int i =0; i < 50; i++)
		{
			PedestrianNode Node = AllPedNodes[Random.Range(0, AllPedNodes.Count)];
			if (Vector3.Distance(Node.transform.position, Position) > MinDist && Vector3.Angle(Direction, (Node.transform.position-Position))<MaxAngle)
			{
				Closest = Node;
				break;
			}
		}
		if (Closest == null)
			Closest = GetRandomNode();
		return Closest;
	}
	
	/// <summary>
	/// Linear scan over AllPedNodes; returns null before GenerateLevel has filled the list, or when
	/// the list is empty.
	/// </summary>
	public PedestrianNode GetClosestNode(Vector3 Position)
	{
		float ClosestDistance = float.MaxValue;
		PedestrianNode Closest = null;
		if (AllPedNodes == null)
		return null;
		foreach (PedestrianNode Node in AllPedNodes)
		{
			if (Vector3.Distance(Node.transform.position, Position) < ClosestDistance)
			{
				ClosestDistance = Vector3.Distance(Node.transform.position, Position);
				Closest = Node;
			}
		}
		return Closest;
	}
	
	/// <summary>
	/// Needs a non-empty AllPedNodes.
	/// </summary>
	public PedestrianNode GetRandomNode()
	{
		return AllPedNodes[Random.Range(0, AllPedNodes.Count)];
	}

	public void Pause()
	{
		Paused = true;
		// Stores the current scale so Unpause can restore a scale other than 1.
		oldTimeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	public void Unpause()
	{
		Paused = false;
		Time.timeScale = oldTimeScale;		
	}
	
	// Use this for initialization
	void Start () 
	{
		// Music moves to its next track when the scene starts.
		if (Music.Instance!=null)
		Music.Instance.GoToNextTrack();
		
		// Shatterable objects left on the default layer 0 move to Destructible; objects on any
		// other layer keep it.
		ShatterTool[] targets = FindObjectsOfType(typeof(ShatterTool)) as ShatterTool[];
		foreach (ShatterTool T in targets)
		{
			if (T.gameObject.layer == 0)
				T.gameObject.layer = LayerMask.NameToLayer("Destructible");
		}	
	}
	
	/// <summary>
	/// Picks an entity with a raycast from the mouse, or in gamepad mode from the camera toward
	/// CameraTarget. Without a hit it takes the nearest live, non-Gman entity within 10 units of
	/// PlayerParticle; OnlyHighlightOnHover entities count there only within 1 unit.
	/// </summary>
	void CheckEntityClick()
	{
		if (RtsCamera.Instance == null || RtsCamera.Instance.IsFollowing)
			return;
		Entity Selected=null;
		RaycastHit hit;
		Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);		
		if (GamepadMode)
		{
			ray = new Ray(Camera.main.transform.position, RtsCamera.Instance.CameraTarget.position - Camera.main.transform.position);
		}
		
		if (Physics.Raycast(ray, out hit, 1000, GameSettings.Instance.EntitySelectIgnoreLayers, QueryTriggerInteraction.Ignore))
		{
			Entity e = hit.collider.gameObject.GetComponentInParent<Entity>();
			if (e!=null && !e.Dead && !e.HasGman && e.enabled == true)
				Selected = e;
		}
		if (Selected == null)
		{
			Collider[] OverlappingColls = Physics.OverlapSphere(PlayerParticle.Instance.transform.position, 10, GameSettings.Instance.EntitySelectIgnoreLayers, QueryTriggerInteraction.Ignore);
			float MinDist = float.MaxValue;
			for (int i = 0; i < OverlappingColls.Length; i++)
			{
				Entity e = OverlappingColls[i].GetComponentInParent<Entity>();
				if (e != null && !e.Dead && !e.HasGman && e.enabled == true)
				{
					float dist = (PlayerParticle.Instance.transform.position - e.transform.position).magnitude;
					if (!e.OnlyHighlightOnHover || dist < 1f)
					{
						if (dist < MinDist)
						{
							Selected = e;
							MinDist = dist;
						}
					}
				}
			}
			
		}
		if (Selected!= null)
		{
			
			// Clicking follows the entity and switches to its follow distance, saving the previous
			// distance in OldDistance; without a click the entity only hovers.
			if (Input.GetButtonDown ("Fire1") || Input.GetKeyDown(KeyCode.Space))
			{
				RtsCamera.Instance.Follow(Selected.transform);
				OldDistance = RtsCamera.Instance.Distance;
				RtsCamera.Instance.Distance = Selected.GetComponent<Entity>().CameraFollowDist;
			}
			else
				Selected.Hover();
		}
	}

	/// <summary>
	/// Restores the saved distance only in gamepad mode and only when it is larger, so leaving a
	/// vehicle zooms back out but never in.
	/// </summary>
	public void EndFollow()
	{
		if (GamepadMode && OldDistance > RtsCamera.Instance.Distance)
			RtsCamera.Instance.Distance = OldDistance;
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(Vector3.zero,CameraBounds);
	}
	
	public void OnApplicationQuit()
	{
		IsQuiting = true;
	}
	
	/// <summary>
	/// Counts as following when the camera targets the entity itself or its root.
	/// </summary>
	public bool IsFollowingEnt(Entity Ent) 
	{
		if (RtsCamera.Instance ==null)
			return false;
		return (RtsCamera.Instance._followTarget == Ent.transform || RtsCamera.Instance._followTarget == Ent.transform.root.transform);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		// GamepadMode is recomputed every frame and becomes true when any joystick name is
		// non-empty.
		string[] names = Input.GetJoystickNames();
		GamepadMode = false;
		if (names.Length > 0)
		{
			foreach (string Name in names)
			{
				if (!string.IsNullOrEmpty(Name))
				{
					GamepadMode = true;
				}
			}
		}
		
		//if we are using the mouse, we show the mouse - if a menu is up in mouse mode, we also show the mouse
		Cursor.visible = Engine.Instance.InGameMenuUp || !GamepadMode;
		
		//Camera controller switch
		if (RtsCamera.Instance!=null)
		{
			// Exactly one camera controller is enabled, matching the current input mode.
			RtsCamera.Instance.GetComponent<RtsCameraMouse>().enabled =! GamepadMode;
			RtsCamera.Instance.GetComponent<RTSCameraGamepad>().enabled =  GamepadMode;
			RtsCamera.Instance.FollowBehind = true;
			// While following with a gamepad, the distance is reset to the entity's
			// CameraFollowDist every frame.
			if (GamepadMode && RtsCamera.Instance.IsFollowing)
				
			{
				RtsCamera.Instance.Distance = RtsCamera.Instance._followTarget.GetComponent<Entity>().CameraFollowDist;
				RtsCamera.Instance.FollowBehindSpeed = 0.2f;
			}
			else
			{
				RtsCamera.Instance.FollowBehindSpeed = 0.2f;
			}
			
			//individually disable / enable camera behind if job says so
			if (RtsCamera.Instance._followTarget!=null && RtsCamera.Instance._followTarget.GetComponent<Entity>().NoFollowBehind)
				RtsCamera.Instance.FollowBehindSpeed =0;
			
			if (RtsCamera.Instance._followTarget!=null )
				RtsCamera.Instance.FollowBehindRotation = RtsCamera.Instance._followTarget.GetComponent<Entity>().FollowBehindRotation;
		}
		// VR skips pausing: R reloads the scene and Menu loads the VR intro.
		if (Instance.GameType == GameType.VR)
		{
			if (Input.GetKeyDown(KeyCode.R))
					Application.LoadLevel(Application.loadedLevel);
			if (Input.GetButtonDown("Menu"))
						Application.LoadLevel("VRintro");
		}
		else
		{	
			// Once the game is over, time runs at normal speed and the rest of Update, including
			// entity selection, is skipped.
			if (GameOver)
			{
				Time.timeScale = 1;
				return;
			}
			if (Input.GetButtonDown("Menu"))
			{
				// Menu toggles pause; resuming also notifies the menu.
				if (Paused)
				{
					IngameMenu.Instance.ResumeButtonInteract();
					Unpause();
				}
				else
				{
					IngameMenu.Instance.gameObject.SetActive(true);
					Pause();	
				}
			}
		}
		if (RtsCamera.Instance!=null)
		{
			// The follow target must have an Entity, since its HasCrosshair flag decides the
			// crosshair.
			if (RtsCamera.Instance._followTarget!=null && RtsCamera.Instance._followTarget.GetComponent<Entity>().HasCrosshair)
				SimpleCrosshair.Instance.enabled =true;
			else 
				SimpleCrosshair.Instance.enabled =false;
		
			if (Input.GetButtonDown("Exit Vehicle")  && RtsCamera.Instance.IsFollowing)
				RtsCamera.Instance.EndFollow();
			
			//TUTORIAL STUFF
			if (ShowTutorial)
			{
				// Steps advance at most one per frame: start message, then move, pan and zoom.
				// While following, only the exit hint can fire, so the later steps wait until
				// following ends.
				if (!TutorialStarted)
				{
					if (!GamepadMode)
						MiscFunc.MakeTutorialMessage("Use W,A,S,D to move",0);
					else
						MiscFunc.MakeTutorialMessage("Use Left Joystick to move",0);
					TutorialStarted = true;
				}
				else if (RtsCamera.Instance.IsFollowing)
				{
					if (!possessedVehicle )
					{
						possessedVehicle = true;
						if (!GamepadMode)
							MiscFunc.MakeTutorialMessage("Use Q to exit a machine",0);
					}
				}
				else if (!moved)
				{
					// Moving the camera more than 0.2 units along x from the first sampled x
					// completes this step.
					if (LastPosX==0)	
						LastPosX = Camera.main.transform.position.x;
					if (Mathf.Abs(LastPosX - Camera.main.transform.position.x)>0.2)
					{	
						moved = true;
						if (GamepadMode)
							MiscFunc.MakeTutorialMessage("Use Right Joystick to pan / tilt",0);
						else
							MiscFunc.MakeTutorialMessage("Use Right Mouse Button to pan / tilt",0);
					}
				}
				else if (!rotatedScreen)
				{
					if (LastX==0)	
						LastX = Camera.main.transform.rotation.x;
					// Compares the x component of the rotation quaternion, not an angle, against
					// 0.2.
					if (Mathf.Abs(LastX - Camera.main.transform.rotation.x)>0.2)
					{
						LastX =0;
						rotatedScreen = true;	
						if (GamepadMode)
							MiscFunc.MakeTutorialMessage("Use Triggers to zoom in / out",0);
						else
							MiscFunc.MakeTutorialMessage("Use Mouse Wheel to zoom in / out",0);
					}
				}
				else if (!zoomedOut  )
				{
					if (LastDistance==0)	
						LastDistance =  RtsCamera.Instance.Distance;
					// A change of more than 1 in camera distance counts as zooming.
					if (Mathf.Abs(LastDistance - RtsCamera.Instance.Distance)>1)
					{
						zoomedOut = true;
						if (GamepadMode)
							MiscFunc.MakeTutorialMessage("Highlight and hit A to override a machine",0);
						else
							MiscFunc.MakeTutorialMessage("Use Left Mouse Button to override a machine",0);
					}
				}
			}
			// Runs every frame, but only when an RTS camera exists and the game is not over.
			CheckEntityClick();
		}
	}
	
	
}
