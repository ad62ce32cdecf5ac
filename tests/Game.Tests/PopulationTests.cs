/*
 * Builds small test cities from hand-made prefabs and scene callbacks, loads them through the
 * game's own level loading and checks how the Engine fills them: blocks in lots, walkers, people
 * in buildings, vehicles and gmen, generated custom grids, the VR tower, night lighting and
 * vehicle spawners. Setup registers prefabs under Resources paths and the Downtown and Downtown_A
 * scenes; MakeEngine builds the Engine each level scene uses and then applies the static Configure
 * hook, which a test sets before loading to vary counts, seed or game type. Load waits until a new
 * Engine reports its level generated, so the assertions after it see a finished level. Signature
 * reduces blocks, people and vehicles to a sorted string, so two loads can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewtonVR;
using UnityEngine;
using Xunit;
using static TestLevel;
using static BlockSizeType;
using static LimitedBlockType;
using Object = UnityEngine.Object;

public class PopulationTests
{
	/// <summary>
	/// Setup resets it to null; MakeEngine applies it after its defaults, so it overrides them, and
	/// it stays in force for every later load in the same test.
	/// </summary>
	static Action<Engine> Configure;	// changes to the Engine of the city scene

	static T[] All<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}

	/// <summary>
	/// Parented without keeping world position, so `local` is relative to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 local)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = local;
		return go;
	}

	static MeshRenderer Painted(GameObject go, params Material[] materials)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterials = materials;
		return r;
	}

	/// <summary>
	/// Only the name "Gman" makes a gman. InBuilding and InCar start disabled, so which one is
	/// enabled after generation shows where the Engine placed the person; the Model's Animator
	/// carries the InCar_b and OnBike_b flags checked later.
	/// </summary>
	static GameObject Guy(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<Person>().IsGMan = name == "Gman";
		go.AddComponent<Walker>();
		go.AddComponent<InBuilding>().enabled = false;
		go.AddComponent<InCar>().enabled = false;
		go.AddComponent<CharacterController>();
		Child(go, "Model", Vector3.zero).AddComponent<Animator>();
		Painted(Child(go, "FaceDecal", Vector3.up), Mat("Face"));
		Child(go, "Hips_jnt", Vector3.up).AddComponent<Rigidbody>();
		Child(go, "Body", Vector3.up).AddComponent<PersonCollider>();
		return go;
	}

	/// <summary>
	/// Drivers are parented under the Seat, which is GuyPosition; CarTraffic stays off until the
	/// Engine turns it on.
	/// </summary>
	static GameObject Vehicle(string name, bool bike)
	{
		var go = new GameObject(name);
		go.AddComponent<Rigidbody>();
		Entity e = go.AddComponent<Entity>();
		e.IsBike = bike;
		e.GuyPosition = Child(go, "Seat", Vector3.up).transform;
		go.AddComponent<CarTraffic>().enabled = false;
		return go;
	}

	/// <summary>A block: a ground and an upper floor with a spot for a person each, and a loose crate.</summary>
	static GameObject Block(string name, BlockSizeType size, LimitedBlockType type, bool skipInVR = false)
	{
		var go = new GameObject(name);
		CityBlock block = go.AddComponent<CityBlock>();
		block.BlockSize = size;
		block.LimitedBlockType = type;
		block.SkipInVR = skipInVR;
		for (int floor = 0; floor < 2; floor++)
		{
			// Floors are 4 apart and only Floor0 is the first floor.
			GameObject f = Child(go, "Floor" + floor, Vector3.up * 4 * floor);
			f.AddComponent<NewFloor>().FirstFloor = floor == 0;
			Child(f, "Spot", Vector3.zero).AddComponent<GuyPlacement>();
		}
		// A loose rigidbody: the first population test expects it asleep, the VR test expects it
		// grabbable.
		Child(go, "Crate", new Vector3(3, 0, 3)).AddComponent<Rigidbody>();
		return go;
	}

	/// <summary>A block whose GeneratedTwoer stacks 2-4 floors 4 high (a Destructible wall painted "Paint") under a roof.</summary>
	static GameObject TowerBlock()
	{
		GameObject go = Block("Tower", Large, None);
		// The floor template is not part of the block; it becomes a prefab the tower stacks.
		GameObject floor = new GameObject("TowerFloor");
		GameObject wall = Child(floor, "Wall", Vector3.up * 2);
		wall.transform.localScale = new Vector3(10, 4, 10);
		Painted(wall, Mat("Paint"));
		wall.AddComponent<BoxCollider>();
		wall.AddComponent<DestroyIt.Destructible>();
		Child(floor, "Spot", Vector3.up).AddComponent<GuyPlacement>();
		GameObject tower = Child(go, "Tower", Vector3.zero);
		GeneratedTwoer twoer = tower.AddComponent<GeneratedTwoer>();
		twoer.Floors = new List<GameObject> { EngineHost.Prefab(floor) };
		twoer.Roofs = new List<GameObject> { EngineHost.Prefab(new GameObject("Roof")) };
		twoer.FloorNumberMin = 2;
		// With these bounds the VR test expects between 2 and 4 floors.
		twoer.FloorNumberMax = 5;
		RandomMaterial paint = tower.AddComponent<RandomMaterial>();
		// RandomMaterial targets the wall's "Paint" material, which it replaces with Red or Blue.
		paint.targetMaterial = wall.GetComponent<MeshRenderer>().sharedMaterial;
		paint.materials = new[] { Mat("Red"), Mat("Blue") };
		return go;
	}

	/// <summary>The start's prefabs and scenes, the people, vehicles and blocks a level loads, and the Downtown city.</summary>
	static void Setup()
	{
		NewPrefs();
		GameSettings settings = Resources.Load<GameObject>("GameSettings").GetComponent<GameSettings>();
		// Bob and Ann may walk but only Bob drives; the settings asset is changed in place for the
		// whole run.
		settings.walkerNames = new[] { "Bob", "Ann" };
		settings.incarNames = new[] { "Bob" };
		Configure = null;
		EngineHost.Build(() =>
		{
			Bare("Vehicle_GlobalControl", "Destruct_FPS_GameManager", "Destruct_GameManager");
			EngineHost.Prefab(Add<IngameMenu>("IngameMenu").gameObject, "GUI/IngameMenu");
			EngineHost.Prefab(Add<GUIText>("NameTag").gameObject, "NameTag");
			foreach (string name in new[] { "Bob", "Ann", "Gman" })
				EngineHost.Prefab(Guy(name), "People/" + name);
			foreach (string name in new[] { "Sedan", "Sedan_Gman", "Bike" })
				EngineHost.Prefab(Vehicle(name, name == "Bike"), "Vehicles/" + name);
			foreach (GameObject block in new[] { Block("House", Normal, None), Block("Church", Normal, Church), Block("GasStation", Normal, GasStation),
				Block("Mech", Normal, Mech, true), Block("Park", BlockSizeType.Park, LimitedBlockType.Park), Block("Row", LongBlock, None), TowerBlock() })
				EngineHost.Prefab(block, "Blocks/" + block.name);
		});
		// Downtown holds only the Engine; its RandomLevel brings in Downtown_A, which holds the
		// streets.
		EngineHost.Scene("Downtown", () => MakeEngine().gameObject.AddComponent<RandomLevel>().SubLevels = new List<string> { "Downtown_A" });
		EngineHost.Scene("Downtown_A", () => { Streets(6, 12); });
	}

	/// <summary>An Engine as a level scene sets it: FPS, Seed 7, 5 walkers, 2 in buildings, 3 vehicles, a required church.</summary>
	static Engine MakeEngine()
	{
		new GameObject("UISounds").AddComponent<UISounds>().OnFollowEntity = Scenes.Clip("Follow", 1);
		Engine e = new GameObject("Engine").AddComponent<Engine>();
		e.GameType = GameType.FPS;
		e.Seed = 7;
		e.Walkers = 5;
		e.InBuilding = 2;
		e.StreetVehicleNumber = 3;
		e.StreetVehicles = new List<string> { "Sedan", "Bike" };
		// 2 walking, 1 in a car and 1 in a building give the 4 gmen and the start population of 4
		// the first test checks.
		e.GmenWalkers = 2;
		e.GmenCars = 1;
		e.GmenBuilding = 1;
		e.BlockTypeLimits = new List<BlockTypeLimit>
		{
			new BlockTypeLimit { LimitedType = Church, Limit = 1 },
			new BlockTypeLimit { LimitedType = GasStation, Limit = 1 },
		};
		// The church is required and limited to one, so exactly one church appears.
		e.RequiredBlocks = new List<GameObject> { Resources.Load<GameObject>("Blocks/Church") };
		if (Configure != null)
			Configure(e);
		return e;
	}

	/// <summary>A sub-level on the ground: lots in a row (every third a park), a sidewalk of linked nodes, a lane loop.</summary>
	static List<CustomVehicleWaypoint> Streets(int lots, int nodes)
	{
		// A 1000 by 1000 slab whose top face is at y 0.
		Transform ground = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		ground.localScale = new Vector3(1000, 1, 1000);
		ground.position = Vector3.down / 2;
		for (int i = 0; i < lots; i++)
		{
			RandomBlock lot = new GameObject("Lot" + i).AddComponent<RandomBlock>();
			lot.transform.position = new Vector3(i * 60, 0, 0);
			// Lots 60 apart; every third (i % 3 == 2) is a park, so lots 2 and 5 of six.
			lot.BlockSize = i % 3 == 2 ? BlockSizeType.Park : Normal;
		}
		GameObject graph = new GameObject("Graph");
		graph.AddComponent<PedestrianGraph>();
		for (int i = 0; i < nodes; i++)
		{
			// Sidewalk nodes 10 apart at z -20, each linked only to the node before it; walkers
			// are later found by this z.
			PedestrianNode node = Child(graph, "Node" + i, new Vector3(i * 10, 0, -20)).AddComponent<PedestrianNode>();
			if (i > 0)
				node.Neighbours.Add(graph.transform.GetChild(i - 1).gameObject);
		}
		GameObject road = new GameObject("Lane");
		var lane = Enumerable.Range(0, 8).Select(i => Child(road, "Waypoint" + i, new Vector3(i * 10, 0, -30)).AddComponent<CustomVehicleWaypoint>()).ToList();
		for (int i = 0; i < 8; i++)
			lane[i].nextPoints.Add(lane[(i + 1) % 8]);
		return lane;
	}

	/// <summary>Loads the level as level select does, or reloads it with the pause menu's Restart, until its new Engine has generated it.</summary>
	static Engine Load(string scene)
	{
		Engine old = Engine.Instance;
		// The first load starts the game manager's LoadScene coroutine by name; later loads go
		// through the pause menu's Restart.
		if (old == null)
			Maximum_GameManager.Instance.StartCoroutine("LoadScene", scene);
		else
			IngameMenu.Instance.RestartFloorButtonInteract();
		// Waits up to ten seconds for an Engine other than the old one whose LevelGenerated is
		// true.
		Assert.True(EngineHost.RunUntil(() => Engine.Instance != null && Engine.Instance != old && Field<bool>(Engine.Instance, "LevelGenerated"), 10));
		return Engine.Instance;
	}

	static string Signature()
	{
		IEnumerable<Component> all = All<CityBlock>().Concat<Component>(All<Person>()).Concat(All<Entity>());
		// Name plus position, sorted so that the order FindObjectsOfType returns does not matter.
		return string.Join(";", all.Select(c => c.name + c.transform.position).OrderBy(s => s));
	}

	[Fact]
	public void PopulationRandomLevelFillsItsSubLevelOnceAsAskedAndRestartRepeatsTheSeed()
	{
		Setup();
		Engine engine = Load("Downtown");
		string level = Signature();

		RandomBlock[] lots = All<RandomBlock>();
		Assert.Equal(6, lots.Length);
		// Six lots, each holding exactly one block, and park lots get park blocks.
		Assert.All(lots, lot => Assert.Single(lot.GetComponentsInChildren<CityBlock>()));
		Assert.All(lots.Where(l => l.BlockSize == BlockSizeType.Park), lot => Assert.Equal(BlockSizeType.Park, lot.GetComponentInChildren<CityBlock>().BlockSize));
		CityBlock[] blocks = All<CityBlock>();
		Assert.Single(blocks, b => b.LimitedBlockType == Church);
		Assert.True(blocks.Count(b => b.LimitedBlockType == GasStation) <= 1);

		Person[] people = All<Person>();
		Person[] street = people.Where(p => p.transform.position.z == -20).ToArray();
		Assert.Equal(5, street.Length);
		// Five walkers at five different x positions stand on five different sidewalk nodes.
		Assert.Equal(5, street.Select(p => p.transform.position.x).Distinct().Count());
		Assert.All(street, p => Assert.True(p.GetComponent<Walker>().enabled && !p.GetComponent<InBuilding>().enabled));
		Assert.All(people.Where(p => p.GetComponent<InBuilding>().enabled), p => Assert.NotNull(p.transform.parent.GetComponent<GuyPlacement>()));
		Entity[] vehicles = All<Entity>();
		Assert.Equal(3, vehicles.Length);
		// 5 walkers, 2 in buildings and 3 drivers give 10 people.
		Assert.Equal(5 + 2 + 3, people.Length);
		foreach (Entity v in vehicles)
		{
			Assert.True(v.GetComponent<CarTraffic>().enabled);
			// Each vehicle's traffic target starts at the vehicle's own position.
			Assert.Equal(v.transform.position, v.GetComponent<CarTraffic>().target.position);
			Person driver = v.GuyPosition.GetComponentInChildren<Person>();
			Assert.True(driver.GetComponent<InCar>().enabled);
			Assert.True(driver.GetComponentInChildren<Animator>().GetBool(v.IsBike ? "OnBike_b" : "InCar_b"));
		}
		Assert.True(vehicles.Single(v => v.name.StartsWith("Sedan_Gman")).HasGman);
		Assert.Equal(4, people.Count(p => p.IsGMan));
		Assert.Equal(4, Field<int>(engine, "TotalPopulation"));
		Assert.Equal(4, Field<int>(engine, "StartPopulation"));
		// After generation every rigidbody, crates included, is asleep.
		Assert.All(All<Rigidbody>(), rb => Assert.True(rb.IsSleeping()));
		Assert.Empty(EngineHost.Exceptions);

		// Restart reloads the level: its own Engine loads the sub-level and the same Seed gives the same level.
		Load("Downtown");
		Assert.Equal(level, Signature());
		// Seed 8 changes the layout but not the counts: still 10 people.
		Configure = e => e.Seed = 8;
		Load("Downtown");
		Assert.NotEqual(level, Signature());
		Assert.Equal(10, All<Person>().Length);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>The custom city scene: TestGenerationController turns the Engine and the City generator on.</summary>
	static void CustomCity()
	{
		// The Engine and the City generator start inactive; only the controller's Create or its
		// level-select path turns them on.
		Engine engine = MakeEngine();
		engine.gameObject.SetActive(false);
		TestGenerationController menu = new GameObject("Menu").AddComponent<TestGenerationController>();
		menu.canvas = new GameObject("Canvas");
		menu.canvas.SetActive(false);
		menu.engine = engine.gameObject;
		menu.genCity = new GameObject("City");
		menu.genCity.AddComponent<LevelGenerator>();
		menu.genCity.SetActive(false);
	}

	[Fact]
	public void PopulationCustomCityLaysOutTheChosenSizeAndTheEngineFillsIt()
	{
		// Indexed by the Size enum value: 0 gives 5x5 and 2 gives 6x14.
		int[,] grids = { { 5, 5 }, { 10, 10 }, { 6, 14 }, { 15, 15 }, { 20, 20 } };
		for (int size = 0; size < grids.GetLength(0); size++)
		{
			Setup();
			EngineHost.Scene("GenerateYourOwn", CustomCity);
			TestGenerationController.type = TestGenerationController.Type.City;
			TestGenerationController.size = (TestGenerationController.Size)size;
			// Size 0 does not come from level select, so the canvas shows and Create has to be
			// called by hand; the others generate at once.
			TestGenerationController.cameFromLevelSelect = size > 0;
			EngineHost.LoadScene("GenerateYourOwn");
			EngineHost.Frame();
			if (size == 0)
			{
				Assert.True(GameObject.Find("Canvas").activeSelf);
				Object.FindObjectOfType<TestGenerationController>().Create();
			}
			EngineHost.Frames(2);
			LevelGenerator generator = Object.FindObjectOfType<LevelGenerator>();
			Assert.Equal(grids[size, 0], generator.cityWidth);
			Assert.Equal(grids[size, 1], generator.cityHeight);

			// Roads: a ring plus inner ones, running the whole grid; lots cover every unit between them.
			Transform[] roads = generator.GetComponentsInChildren<Transform>().Where(t => t.name == "Road").ToArray();
			int alongZ = roads.Count(r => r.localScale.z > r.localScale.x), alongX = roads.Length - alongZ;
			// A road runs the whole grid: cells are 24 units and each crossing road adds 24, so
			// with height 5 and 3 roads along x a road along z is 24 * (5 + 3) = 192 long.
			Assert.All(roads, r => Assert.Equal(Mathf.Max(r.localScale.x, r.localScale.z), r.localScale.z > r.localScale.x ? 24 * (generator.cityHeight + alongX) : 24 * (generator.cityWidth + alongZ), 3));
			RandomBlock[] lots = All<RandomBlock>();
			// 576 is 24 * 24, one cell, so the lot areas add up to exactly width * height cells.
			Assert.Equal(generator.cityWidth * generator.cityHeight * 576f, lots.Sum(l => RandomBlock.GetBlockSize(l.BlockSize).x * RandomBlock.GetBlockSize(l.BlockSize).z));
			Assert.All(lots, l => Assert.Single(l.GetComponentsInChildren<CityBlock>()));
			// Footprints are shrunk by 1 on x and z so that touching edges do not count; each lot
			// then meets only itself, overlapping no other lot or road.
			List<Bounds> ground = lots.Select(l => new Bounds(l.transform.position, RandomBlock.GetBlockSize(l.BlockSize)))
				.Concat(roads.Select(r => new Bounds(r.position, r.localScale))).Select(b => new Bounds(b.center, new Vector3(b.size.x - 1, 1, b.size.z - 1))).ToList();
			Assert.All(ground.Take(lots.Length), a => Assert.Single(ground, b => a.Intersects(b)));

			// Junctions: a light each, four linked sidewalk corners, a crossing over each arm with the lanes beside it.
			Assert.Equal(alongX * alongZ, All<TrafficController>().Length);
			Assert.All(All<PedestrianNode>(), n => Assert.True(n.Neighbours.Count >= 2 && n.TrafficController != null));
			Walkway[] crossings = All<Walkway>();
			// Two crossings per inner arm: with 3 roads each way, 2 * (2 * 3 + 3 * 2) = 24.
			Assert.Equal(2 * ((alongZ - 1) * alongX + alongZ * (alongX - 1)), crossings.Length);
			Assert.All(crossings, c => Assert.Same(c, c.LeftLane.GetComponent<CustomVehicleWaypoint>().ParentWalkway));
			Assert.All(All<CustomVehicleWaypoint>(), w => Assert.NotEmpty(w.nextPoints));

			// The Engine filled it: 5 walkers on sidewalk corners, 3 vehicles in lanes.
			PedestrianNode[] corners = All<PedestrianNode>();
			// A walker counts when it stands within 1 unit of a sidewalk corner.
			Assert.Equal(5, All<Walker>().Count(w => w.enabled && corners.Any(c => Vector3.Distance(c.transform.position, w.transform.position) < 1)));
			Assert.Equal(3, All<CarTraffic>().Count(c => c.enabled && c.target.GetComponent<CustomVehicleWaypoint>() != null));
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void PopulationVrTowerStacksFloorsRepaintsAndLooseBodiesBecomeGrabbable()
	{
		Setup();
		Configure = e =>
		{
			e.GameType = GameType.VR;
			e.RequiredBlocks.Add(Resources.Load<GameObject>("Blocks/Tower"));
			// More building slots than the tower has, so every placement it offers is filled.
			e.InBuilding = 40;
		};
		EngineHost.Scene("Downtown_A", () =>
		{
			Streets(6, 12);
			// The only Large lot, so the required Tower can stand only here, at z 100.
			RandomBlock lot = new GameObject("BigLot").AddComponent<RandomBlock>();
			lot.BlockSize = Large;
			lot.transform.position = new Vector3(0, 0, 100);
		});
		Load("Downtown");

		GeneratedTwoer tower = Object.FindObjectOfType<GeneratedTwoer>();
		// The tower is detached from its block; floor i stands 4 * i high at the lot and the roof
		// sits on top at 4 * floors.
		Assert.Null(tower.transform.parent);
		NewFloor[] floors = tower.GetComponentsInChildren<NewFloor>();
		Assert.InRange(floors.Length, 2, 4);
		for (int i = 0; i < floors.Length; i++)
		{
			Assert.Equal(new Vector3(0, 4 * i, 100), floors[i].transform.position);
			Assert.Equal(i == 0, floors[i].FirstFloor);
		}
		Assert.Equal(4f * floors.Length, tower.transform.Find("Roof(Clone)").position.y);
		DestructionGroup group = tower.GetComponent<DestructionGroup>();
		// The tower stays kinematic until something breaks.
		Assert.True(group.Kinematic && group.DisableKinematicOnBreak);
		Assert.Equal(floors.Length - 1, tower.GetComponentsInChildren<InBuilding>().Count(p => p.enabled));

		RandomMaterial paint = tower.GetComponent<RandomMaterial>();
		// The chosen colour is one of Red and Blue and replaces the paint on every Wall and in
		// each Destructible's MaterialStore.
		Assert.Contains(paint.newMaterial, paint.materials);
		Assert.All(tower.GetComponentsInChildren<MeshRenderer>().Where(r => r.name == "Wall"), r => Assert.Same(paint.newMaterial, r.sharedMaterial));
		Assert.All(tower.GetComponentsInChildren<DestroyIt.Destructible>(), d => Assert.Same(paint.newMaterial, d.GetComponent<MaterialStore>().newMaterial));

		// The Mech block, marked SkipInVR, is never placed in VR.
		Assert.DoesNotContain(All<CityBlock>(), b => b.SkipInVR);
		Assert.All(All<Rigidbody>(), rb =>
		{
			NVRInteractableItem grab = rb.GetComponent<NVRInteractableItem>();
			// Exactly the crates and vehicles get a grabbable item.
			Assert.Equal(rb.name == "Crate" || rb.GetComponent<Entity>() != null, grab != null && grab.CanAttach);
		});
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PopulationNightLightingSwapsMaterialsAndSpawnersPlaceTheirVehicles()
	{
		Setup();
		Material day = Mat("Day"), night = Mat("Night"), brick = Mat("Brick");
		Func<string, Vector3, SpawnVehicle> spawner = (name, at) =>
		{
			GameObject go = new GameObject(name);
			go.transform.position = at;
			SpawnVehicle s = name == "Random" ? go.AddComponent<SpawnVehicleRandom>() : go.AddComponent<SpawnVehicle>();
			s.VehiclePrefab = Resources.Load<GameObject>("Vehicles/Sedan");
			return s;
		};
		bool randomize = false;
		EngineHost.Scene("Night", () =>
		{
			MakeEngine();
			TimeOfDay time = new GameObject("TimeOfDay").AddComponent<TimeOfDay>();
			// With slot 3 and no randomising, the asserts below show the sky offset 0.35, only
			// Moon and Stars2 shown and a blue ambient light.
			time.timeSlot = 3;
			time.randomize = randomize;
			time.skyDome = Painted(new GameObject("Sky"), Mat("Sky"));
			time.sunlight = new GameObject("Sunlight").AddComponent<Light>();
			GameObject[] sky = { time.sun = new GameObject("Sun"), time.moon = new GameObject("Moon"), time.stars1 = new GameObject("Stars1"), time.stars2 = new GameObject("Stars2") };
			foreach (GameObject g in sky)
				g.SetActive(false);
			time.nightColour = Color.blue;
			TimeOfDayMatSwap swap = new GameObject("Windows").AddComponent<TimeOfDayMatSwap>();
			swap.randomise = false;
			swap.dayMaterials = new[] { day };
			swap.nightMaterials = new[] { night };
			// The pane has the day material first and brick second; only the day slot is swapped.
			Painted(Child(swap.gameObject, "Pane", Vector3.zero), day, brick);
			time.forceSwaps = new[] { swap };
			SpawnVehicle parked = spawner("Parked", new Vector3(5, 0, 5));
			// NoAI and MakeChild put the sedan under its spawner at the spawner's position,
			// without CarTraffic.
			parked.NoAI = parked.MakeChild = true;
			((SpawnVehicleRandom)spawner("Random", new Vector3(20, 0, 0))).VehiclePrefabs = new List<GameObject> { Resources.Load<GameObject>("Vehicles/Bike") };
		});
		// A scene with a spawner and no Engine.
		EngineHost.Scene("NoEngine", () => spawner("Lost", Vector3.zero));
		EngineHost.LoadScene("Night");
		EngineHost.Frame();

		Assert.Equal(new Vector2(0.35f, 0), GameObject.Find("Sky").GetComponent<MeshRenderer>().material.GetTextureOffset("_MainTex"));
		Assert.Equal(new[] { "Moon", "Stars2" }, new[] { "Sun", "Moon", "Stars1", "Stars2" }.Where(n => GameObject.Find(n) != null));
		Assert.Equal(Color.blue, RenderSettings.ambientLight);
		Assert.Equal(new[] { night, brick }, GameObject.Find("Windows/Pane").GetComponent<MeshRenderer>().sharedMaterials);

		Entity sedan = GameObject.Find("Parked").GetComponentInChildren<Entity>();
		Assert.Equal(new Vector3(5, 0, 5), sedan.transform.position);
		Assert.Null(sedan.GetComponent<CarTraffic>());
		Assert.Equal(new Vector3(20, 0, 0), GameObject.Find("Bike(Clone)").transform.position);
		// Only the two spawners' vehicles exist.
		Assert.Equal(2, All<Entity>().Length);

		// Set to night but randomised to day, the windows keep their day material.
		randomize = true;
		// The scene callback reads the captured flag when the scene is built, so this reload
		// randomises.
		EngineHost.LoadScene("Night");
		EngineHost.Frame();
		Assert.NotEqual(3, Object.FindObjectOfType<TimeOfDay>().timeSlot);
		Assert.Equal(new[] { day, brick }, GameObject.Find("Windows/Pane").GetComponent<MeshRenderer>().sharedMaterials);
		Assert.Empty(EngineHost.Exceptions);

		// Without an Engine a spawner turns itself off and spawns nothing.
		EngineHost.LoadScene("NoEngine");
		EngineHost.Frame();
		Assert.False(GameObject.Find("Lost").GetComponent<SpawnVehicle>().enabled);
		Assert.Empty(All<Entity>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PopulationClassicModeZeroCountsDeadEndLanesAndAnUnfitRequiredBlock()
	{
		Setup();
		Configure = e =>
		{
			e.Walkers = 0;
			e.InBuilding = 0;
			// Nothing on foot or in buildings, and two street vehicles.
			e.StreetVehicleNumber = 2;
			e.RequiredBlocks.Add(Resources.Load<GameObject>("Blocks/Tower"));
		};
		EngineHost.Scene("Downtown_A", () =>
		{
			foreach (CustomVehicleWaypoint w in Streets(3, 4))
				w.NoSpawning = w.transform.position.x < 60;
			// A lone waypoint with no next points, away from the lane.
			new GameObject("DeadEnd").AddComponent<CustomVehicleWaypoint>().transform.position = new Vector3(0, 0, -50);
		});
		// Classic mode places no gmen, so the start population is 0.
		Maximum_GameManager.Instance.CurrentMode = SelectedMode.Classic;
		Engine engine = Load("Downtown");

		Assert.DoesNotContain(All<Walker>(), w => w.enabled);
		Assert.DoesNotContain(All<InBuilding>(), p => p.enabled);
		// The required Tower has no Large lot to stand on and is left out; the three lots get
		// three blocks.
		Assert.Null(Object.FindObjectOfType<GeneratedTwoer>());
		Assert.Equal(3, All<CityBlock>().Length);
		Entity[] vehicles = All<Entity>();
		Assert.Equal(new[] { 60f, 70f }, vehicles.Select(v => v.transform.position.x).OrderBy(x => x));
		Assert.DoesNotContain(vehicles, v => v.HasGman || v.name.StartsWith("Sedan_Gman"));
		Assert.Equal(0, Field<int>(engine, "StartPopulation"));

		// Fleeing walkers may be sent to any sidewalk node, the last one too.
		Assert.Equal(4, Enumerable.Range(0, 100).Select(i => engine.GetRandomNode()).Distinct().Count());
		Assert.Equal(4, Enumerable.Range(0, 100).Select(i => engine.GetScaredNodeDirection(Vector3.zero, Vector3.right, 0, 181)).Distinct().Count());
		Assert.Empty(EngineHost.Exceptions);
	}
}
