/*
 * Exercises pedestrians, vehicles and their hazards in small hand-built streets. Level registers
 * the prefabs the engine and people load and builds an engine with building, people and vehicle
 * generation off, plus sounds, ground and a pedestrian graph. Each test then places nodes,
 * waypoints, people and cars through Build and calls GenerateLevel. It runs simulated time and
 * asserts on positions, flags, score and sounds. Guy is the person prefab Spawn instantiates, Car
 * builds a wheeled body with CarController, Entity and extra parts, and Crossing ties two nodes
 * and two lane waypoints to one walkway.
 */
using System.Linq;
using System.Collections.Generic;
using DestroyIt;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static TestLevel;
using static UnityEngine.EngineHost;

public class StreetTests
{
	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }

	/// <summary>A city level: the prefabs Engine.Awake and Person load, the Engine (RTS or VR), sounds, ground and pedestrian graph.</summary>
	static void Level(SelectedMode mode, GameType type = GameType.RTS)
	{
		// New prefs for each level, so score and stats start from a new set.
		NewPrefs();
		Build(() =>
		{
			Bare("Blood/BloodyHit", "Blood/Puddle");
			RtsPrefabs(true, true, typeof(SimpleCrosshair));
			Prefab(Add<Tutorial>("Tutorial").gameObject, "Tutorial");
			MainGameUI ui = Add<MainGameUI>("MainGameUI");
			// All five UI texts share one label and all three map objects share one child; of
			// these the tests read only ConsoleText.
			ui.ScoreText = ui.MultiplierText = ui.TimeText = ui.InstructionsText = ui.ConsoleText = Add<Text>("Text", ui.transform);
			ui.InstructionTexts = new string[0];
			ui.Fullmap = ui.FullmapPlayerIcon = ui.MinimapPlayerIcon = Child("Map", ui.transform);
			HealthBar bar = Add<HealthBar>("HealthBar", ui.transform);
			bar.bar = Add<Image>("Bar", bar.transform);
			bar.sparks = bar.fire = Add<ParticleSystem>("Fx", bar.transform);
			Prefab(ui.gameObject, "MainGameUI");
			Prefab(Guy(), "People/Guy");
		});
		Build(() =>
		{
			Engine engine = Add<Engine>("Engine");
			engine.GameType = type;
			// Generation is off, so the only people, cars and buildings are the ones each test
			// builds.
			engine.NoBuildingGeneration = engine.NoPeopleAdded = engine.NoVehiclesAdded = true;
			UISounds sounds = Add<UISounds>("UISounds");
			// One clip serves both follow and gman death; the gman test compares against
			// OnGManDeath.
			sounds.OnFollowEntity = sounds.OnGManDeath = Scenes.Clip("UI", 1);
			Add<CrashSoundManager>("CrashSoundManager").BodyHitClips = new[] { Scenes.Clip("BodyHit", 5) };
			Add<BoxCollider>("Ground", null, V(0, -0.5f, 0)).size = V(400, 1, 400);
			Add<PedestrianGraph>("PedestrianGraph");
		});
		// The mode is set after building; the gman test relies on it to decide whether a death
		// scores.
		Maximum_GameManager.Instance.CurrentMode = mode;
		// -1 sets every bit, so blood may land on any layer.
		GameSettings.Instance.GroundBloodLayers = -1;
	}

	/// <summary>A person as the People prefabs hold one: Walker, InBuilding, InCar, a model with its face, a trigger collider and ragdoll bones.</summary>
	static GameObject Guy()
	{
		// The root's CharacterController and Walker move it on the street, while InBuilding and
		// InCar start disabled for Spawn or a test to switch on. Model holds an Animator and the
		// MainBones hierarchy; the ragdoll test expects MainBones to be replaced by active
		// RagdollBones on death.
		GameObject root = Child("Guy");
		root.AddComponent<CharacterController>().center = Vector3.up;
		root.AddComponent<AudioSource>();
		Person person = root.AddComponent<Person>();
		person.ScreamClips = new[] { Scenes.Clip("Scream", 5) };
		person.DeathClips = person.GunshotClips = new[] { Scenes.Clip("Death", 1) };
		root.AddComponent<Walker>();
		root.AddComponent<InBuilding>().enabled = false;
		root.AddComponent<InCar>().enabled = false;
		Transform model = Add<Animator>("Model", root.transform).transform;
		Add<MeshRenderer>("FaceDecal", model).sharedMaterial = new Material(Shader.Find("Face"));
		CapsuleCollider trigger = Add<CapsuleCollider>("Collider", root.transform);
		trigger.isTrigger = true;
		trigger.center = Vector3.up;
		trigger.gameObject.AddComponent<PersonCollider>();
		Add<MinimapIconUp>("Minimap", root.transform).gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Icon"));
		person.MainBones = Child("Bones", model);
		// Hips one unit up with a 0.4 box; the head sits 0.6 above and is jointed to the hips.
		Rigidbody hips = Add<Rigidbody>("Hips_jnt", person.MainBones.transform, Vector3.up);
		hips.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
		Add<SphereCollider>("Head", hips.transform, Vector3.up * 0.6f).gameObject.AddComponent<CharacterJoint>().connectedBody = hips;
		// A bullet prefab, and a gun end 1.5 up and 0.5 ahead, for the shooting tests.
		person.BulletPrefab = Prefab(new GameObject("Bullet"));
		person.GunEnd = Child("GunEnd", root.transform, V(0, 1.5f, 0.5f));
		return root;
	}

	static Person Spawn(Vector3 position, bool inBuilding = false)
	{
		GameObject guy = Object.Instantiate(Resources.Load("People/Guy"), position, Quaternion.identity) as GameObject;
		// An in-building spawn turns off Walker and CharacterController and turns on only
		// InBuilding; a street spawn does the reverse.
		guy.GetComponent<Walker>().enabled = guy.GetComponent<CharacterController>().enabled = !inBuilding;
		guy.GetComponent<InBuilding>().enabled = inBuilding;
		return guy.GetComponent<Person>();
	}

	static PedestrianNode Node(Vector3 position, TrafficController controller = null)
	{
		// Nodes are parented to the level's single PedestrianGraph; the optional controller links
		// the node to the lights.
		PedestrianNode node = Add<PedestrianNode>("PedestrianNode", Object.FindObjectOfType<PedestrianGraph>().transform, position);
		node.TrafficController = controller;
		return node;
	}

	static CustomVehicleWaypoint Waypoint(Vector3 position, params CustomVehicleWaypoint[] next)
	{
		// Each waypoint lists the ones after it, so chains are built from the far end back.
		CustomVehicleWaypoint wp = Add<CustomVehicleWaypoint>("CustomVehicleWaypoint", null, position);
		wp.nextPoints.AddRange(next);
		return wp;
	}

	/// <summary>A crossing between two nodes, giving its light to two lane waypoints.</summary>
	static Walkway Crossing(PedestrianNode a, PedestrianNode b, CustomVehicleWaypoint left, CustomVehicleWaypoint right)
	{
		// Placed halfway between its nodes; both lane waypoints get it as their ParentWalkway.
		Walkway walkway = Add<Walkway>("Walkway", null, (a.transform.position + b.transform.position) / 2);
		walkway.PedestrianNode1 = a;
		walkway.PedestrianNode2 = b;
		walkway.LeftLane = left.gameObject;
		walkway.RightLane = right.gameObject;
		left.ParentWalkway = right.ParentWalkway = walkway;
		return walkway;
	}

	/// <summary>A car as the vehicle prefabs hold one: body, four wheels, CarController, Entity and the given parts.</summary>
	static T Car<T>(Vector3 position, params System.Type[] parts) where T : Component
	{
		// A 1000 kg body with a 2 × 1.2 × 4 box raised 1.2, and four 0.4-radius wheels at ±0.9
		// across and ±1.4 along.
		GameObject car = Child("Car", null, position);
		car.AddComponent<Rigidbody>().mass = 1000;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.center = V(0, 1.2f, 0);
		box.size = V(2, 1.2f, 4);
		foreach (Vector3 at in new[] { V(-0.9f, 0.4f, 1.4f), V(0.9f, 0.4f, 1.4f), V(-0.9f, 0.4f, -1.4f), V(0.9f, 0.4f, -1.4f) })
			Add<WheelCollider>("Wheel", car.transform, at).radius = 0.4f;
		car.AddComponent<CarController>();
		car.AddComponent<Entity>();
		foreach (System.Type part in parts)
			car.AddComponent(part);
		// Returns the requested component from the car, so T may be CarController, Entity or any
		// added part.
		return car.GetComponent<T>();
	}

	[Fact]
	public void StreetWalkerWaitsAtTheRedWalkwayAndCrossesWhenTheControllerTurnsItGreen()
	{
		Level(SelectedMode.Classic);
		Person guy = null;
		Walkway walkway = null;
		Build(() =>
		{
			// With SwitchTime 6, the walker reaches node a within 4 s while the walkway is red and
			// waits within a unit of z 0. Once the light turns green within 3 more seconds, the
			// walker crosses to b at z 12.
			TrafficController controller = Add<TrafficController>("TrafficController");
			controller.SwitchTime = 6;
			PedestrianNode a = Node(Vector3.zero, controller), b = Node(V(0, 0, 12), controller);
			// The spawn point's node at z -4 has a as its only neighbour, so the walker's route
			// leads to the crossing.
			Node(V(0, 0, -4)).Neighbours.Add(a.gameObject);
			a.Neighbours.Add(b.gameObject);
			b.Neighbours.Add(a.gameObject);
			walkway = Crossing(a, b, Waypoint(V(-4, 0, 6)), Waypoint(V(4, 0, 6)));
			guy = Spawn(V(0.5f, 0, -4));
		});
		Engine.Instance.GenerateLevel();
		Run(4f);
		Assert.Equal(TrafficLight.Red, walkway.TrafficLightColour);
		Assert.InRange(guy.transform.position.z, -1f, 1f);
		Assert.True(RunUntil(() => walkway.TrafficLightColour == TrafficLight.Green, 3f));
		Assert.True(RunUntil(() => guy.transform.position.z > 11, 8f));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetWalkersFleeOrShootWhenAScaryFollowedEntityComesNear()
	{
		Level(SelectedMode.Classic);
		Person runner = null, shooter = null;
		Entity car = null;
		Build(() =>
		{
			// Five nodes give the frightened runner somewhere to flee.
			foreach (Vector3 at in new[] { V(0, 0, -30), V(30, 0, 0), V(-30, 0, 0), V(0, 0, 30), V(0, 0, 60) })
				Node(at);
			runner = Spawn(Vector3.zero);
			shooter = Spawn(V(6, 0, 12));
			shooter.ShootWhenScared = true;
			shooter.GunType = WalkerGunType.Pistol;
			shooter.FireRate = 0.2f;
			// The car starts out of range and not scary, so following it and parking it by the
			// runner at z 6 scares nobody for a second.
			car = Car<Entity>(V(0, 0, 100));
			car.IsScary = false;
		});
		Engine.Instance.GenerateLevel();
		Frame();
		RtsCamera.Instance.Follow(car.transform);
		car.transform.position = V(0, 0, 6);
		Run(1f);
		Assert.False(runner.scared);

		// Once scary, the runner screams and flees south past z -2. The armed shooter, with
		// FireRate 0.2, aims its pistol and fires a bullet pointed within 1 degree of the car.
		car.IsScary = true;
		Run(1.5f);
		AudioSource voice = runner.GetComponent<AudioSource>();
		Assert.True(runner.scared && voice.isPlaying && voice.clip.name == "Scream");
		Animator aim = shooter.GetComponentInChildren<Animator>();
		Assert.True(runner.transform.position.z < -2 && aim.GetBool("CombatPistol_b"));
		Transform bullet = GameObject.Find("Bullet(Clone)").transform;
		Assert.True(Vector3.Angle(bullet.forward, car.transform.position - bullet.position) < 1);

		// NoShootingAt makes the shooter lower its aim on the next frame; 8 s later the runner has
		// calmed down.
		car.NoShootingAt = true;
		Frame();
		Assert.False(aim.GetBool("CombatPistol_b"));
		Run(8f);
		Assert.False(runner.scared);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetVrHandsScareWalkersAndPeopleInBuildings()
	{
		Level(SelectedMode.GmanElimination, GameType.VR);
		Person walker = null, inside = null;
		MaxVR_Hand hand = null;
		Build(() =>
		{
			Node(V(0, 0, -30));
			walker = Spawn(Vector3.zero);
			inside = Spawn(V(6, 8, 0), true);
			// The hand starts far off at x 60. Moved to (3,4,0) between the walker and the person
			// in the building, it scares both; once deactivated, both calm within 6 s.
			hand = Add<MaxVR_Hand>("Hand", null, V(60, 0, 0));
		});
		Engine.Instance.GenerateLevel();
		Run(1f);
		Assert.False(walker.scared || inside.scared);
		hand.transform.position = V(3, 4, 0);
		Run(1f);
		Assert.True(walker.scared && inside.scared);
		hand.gameObject.SetActive(false);
		Run(6f);
		Assert.False(walker.scared || inside.scared);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetInBuildingOccupantsDieWhenTheirFloorIsDestroyed()
	{
		Level(SelectedMode.Classic);
		var people = new List<Person>();
		var floors = new List<Destructible>();
		Build(() =>
		{
			Transform building = Child("Building", null, V(20, 0, 0)).transform;
			// Two floors 4 apart, each with one occupant 0.1 above it, all under one building;
			// 1000 damage to the lower floor kills only its occupant.
			for (int i = 0; i < 2; i++)
			{
				floors.Add(Add<Destructible>("Floor", building, V(0, 4 * i, 0)));
				floors[i].gameObject.AddComponent<BoxCollider>().size = V(10, 0.4f, 10);
				people.Add(Spawn(V(20, 4 * i + 0.1f, 0), true));
				people[i].transform.parent = building;
			}
		});
		Engine.Instance.GenerateLevel();
		Run(1f);
		floors[0].ApplyDamage(1000);
		Run(0.5f);
		Assert.True(people[0].dead && !people[1].dead);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetPersonDiesIntoARagdollThatScoresSoundsAndIsRemovedLater()
	{
		Level(SelectedMode.Classic);
		Person guy = null, spared = null;
		Build(() =>
		{
			guy = Spawn(Vector3.zero);
			spared = Spawn(V(10, 0, 0));
			// A very large NoDieTime keeps Die from killing this person, as checked below.
			spared.NoDieTime = 1000;
		});
		Engine.Instance.GenerateLevel();
		Frame();
		// A ball is sent at the guy at 2, then 20 units per second; only the faster hit kills.
		// That one death gives score 100, multiplier 2 and one kill.
		foreach (float speed in new[] { 2f, 20f })
		{
			Rigidbody ball = Add<Rigidbody>("Ball", null, V(0, 1, -1));
			ball.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
			ball.useGravity = false;
			ball.velocity = V(0, 0, speed);
			Run(0.5f);
			Assert.Equal(speed > 3, guy.dead);
		}
		spared.Die();
		Assert.False(spared.dead);
		GameSettings settings = GameSettings.Instance;
		Assert.True(settings.Score == 100 && settings.scoreMultiplier == 2 && settings.statKills == 1);
		// The +100 tag follows the dead guy, blood spawns, the death clip plays and the animated
		// bones give way to a non-kinematic ragdoll.
		GameObject tag = GameObject.Find("ScoreTag(Clone)");
		Assert.Equal("+100", tag.GetComponent<GUIText>().text);
		Assert.True(tag.GetComponent<ObjectLabel>().Target == guy.transform && GameObject.Find("BloodyHit(Clone)") != null);
		Assert.Equal("Death", guy.GetComponent<AudioSource>().clip.name);
		Assert.True(guy.RagdollBones.activeSelf && !guy.MainBones.activeSelf);
		Rigidbody hips = guy.RagdollBones.GetComponentInChildren<Rigidbody>();
		Assert.True(!hips.isKinematic && hips.GetComponent<RagdollBone>() != null);

		// Exactly one body-hit sound plays as the ragdoll lands. An upward kick of 30 is cut below
		// 10.5 within 0.05 s, and 20 s later the body is gone.
		Run(1f);
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "BodyHit"));
		hips.velocity = Vector3.up * 30;
		Run(0.05f);
		Assert.InRange(hips.velocity.magnitude, 0f, 10.5f);
		Run(20f);
		Assert.True(guy == null);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetGmanDeathCountsThePopulationDownAndZenScoresNothing()
	{
		// Runs once per mode, rebuilding the level each time.
		foreach (SelectedMode mode in new[] { SelectedMode.GmanElimination, SelectedMode.Zen })
		{
			Level(mode);
			Person guy = Build(() => Spawn(Vector3.zero));
			guy.IsGMan = mode == SelectedMode.GmanElimination;
			Engine.Instance.GenerateLevel();
			// A TotalPopulation of 2 makes one gman death leave one remaining.
			Set(Engine.Instance, "TotalPopulation", 2);
			Frame();
			guy.Die();
			Frame();
			// A gman death scores nothing in either mode, but it counts a kill, shows the large
			// tag, updates the console and plays the death sound. The Zen person does none of
			// these.
			Assert.True(guy.dead && GameSettings.Instance.Score == 0 && GameObject.Find("ScoreTag(Clone)") == null);
			Assert.Equal(guy.IsGMan ? 1 : 0, GameSettings.Instance.statKills);
			Assert.Equal(guy.IsGMan, GameObject.Find("ScoreTagLarge(Clone)") != null);
			Assert.Equal(guy.IsGMan ? "1 Gman Remaining" : "", MainGameUI.Instance.ConsoleText.text);
			Assert.Equal(guy.IsGMan, guy.GetComponents<AudioSource>().Any(a => a.clip == UISounds.Instance.OnGManDeath && a.isPlaying));
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void StreetDieZoneKillsPeopleAndSinksEntitiesThatDoNotIgnoreIt()
	{
		Level(SelectedMode.Classic);
		Person guy = null, driver = null;
		Entity car = null, boat = null;
		Build(() =>
		{
			// A 200 × 10 × 200 trigger centred 40 below ground; moving people and entities down 40
			// puts them inside it.
			BoxCollider zone = Add<DieZone>("DieZone", null, V(0, -40, 0)).gameObject.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = V(200, 10, 200);
			guy = Spawn(Vector3.zero);
			car = Car<Entity>(V(10, 0, 0));
			// The driver is switched to InCar and parented to the car, so the zone kills it along
			// with the car and detaches it.
			driver = Spawn(V(10, 1, 0), true);
			driver.GetComponent<InBuilding>().enabled = false;
			driver.GetComponent<InCar>().enabled = true;
			driver.transform.parent = car.transform;
			boat = Car<Entity>(V(-10, 0, 0));
			// IgnoreDieZone keeps the boat alive and in the scene.
			boat.IgnoreDieZone = true;
		});
		Engine.Instance.GenerateLevel();
		Frame();
		foreach (Component c in new Component[] { guy, car, boat })
			c.transform.position += Vector3.down * 40;
		Run(0.5f);
		Assert.True(guy.dead && car.Dead && !boat.Dead && driver.dead && driver.transform.parent == null);
		// A sunk car stops detecting collisions and is removed within 10 s.
		Assert.False(car.GetComponent<Rigidbody>().detectCollisions);
		Run(10f);
		Assert.True(car == null && boat != null);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetHumanControllerRunsJumpsSmacksAndShootsWhileFollowed()
	{
		Level(SelectedMode.Classic);
		Person guy = null;
		Rigidbody crate = null;
		Build(() =>
		{
			Node(V(0, 0, -30));
			guy = Spawn(Vector3.zero);
			guy.gameObject.AddComponent<HumanController>();
			crate = Add<Rigidbody>("Crate", null, V(0, 0, 50));
			crate.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
		});
		Engine.Instance.GenerateLevel();
		HumanController human = guy.GetComponent<HumanController>();
		Frame();
		// Following a person with a HumanController hands it to the player: the controller is
		// enabled, Walker is off and beingControlled is set.
		RtsCamera.Instance.Follow(guy.transform);
		Assert.True(human.enabled && !guy.GetComponent<Walker>().enabled && guy.beingControlled);

		// Vertical forward runs the guy past z 20 within 15 s; holding Jump for 0.3 s lifts him
		// above 0.5.
		Axis("Vertical", 1);
		Assert.True(RunUntil(() => guy.transform.position.z > 20, 15f));
		Axis("Vertical", 0);
		Run(1f);
		Button("Jump", true);
		Run(0.3f);
		Button("Jump", false);
		Assert.True(guy.transform.position.y > 0.5f);
		Run(2f);

		// The crate is placed 0.7 ahead of the model and 0.3 up. Unarmed, Gamepad Accelerate
		// smacks it into motion; once he has a pistol, the same input fires.
		crate.transform.position = guy.transform.position + guy.GetComponentInChildren<Animator>().transform.forward * 0.7f + Vector3.up * 0.3f;
		Axis("Gamepad Accelerate", 1);
		Run(0.1f);
		Assert.True(crate.velocity.magnitude > 0.5f);
		guy.GunType = WalkerGunType.Pistol;
		Run(0.3f);
		Axis("Gamepad Accelerate", 0);
		Run(0.6f);
		Assert.NotNull(GameObject.Find("Bullet(Clone)"));

		// A shot taken just before leaving still goes off, and the animator gets its speed back.
		System.Func<int> shots = () => Object.FindObjectsOfType<Transform>().Count(t => t.name == "Bullet(Clone)");
		int before = shots();
		Axis("Gamepad Accelerate", 1);
		Frame();
		Axis("Gamepad Accelerate", 0);
		Tap("Exit Vehicle");
		// Leaving stops the controller, re-enables Walker and removes the Rigidbody.
		Assert.True(!human.enabled && guy.GetComponent<Walker>().enabled && guy.GetComponent<Rigidbody>() == null);
		Run(0.6f);
		Assert.Equal(before + 1, shots());
		Assert.Equal(1f, guy.GetComponentInChildren<Animator>().speed);
		// Followed again and lifted 30, he dies from the fall within 4 s and the follow ends.
		RtsCamera.Instance.Follow(guy.transform);
		guy.transform.position += Vector3.up * 30;
		Run(4f);
		Assert.True(guy.dead && !RtsCamera.Instance.IsFollowing);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetCarAIAndTrafficDriveTheirLanesHoldAtTheRedLightAndGoOnGreen()
	{
		Level(SelectedMode.Classic);
		CarController car = null;
		CarTraffic traffic = null;
		Walkway walkway = null;
		Build(() =>
		{
			TrafficController controller = Add<TrafficController>("TrafficController");
			// SwitchTime 10. The car's lane runs through z 8, 28, 40 and 90, and the waypoints at
			// 28 and 40 both belong to the walkway at z 35. Traffic faces back from z 70 and is
			// aimed at 42, then 30 and -40.
			controller.SwitchTime = 10;
			CustomVehicleWaypoint w2 = Waypoint(V(0, 0, 40), Waypoint(V(0, 0, 90)));
			CustomVehicleWaypoint w1 = Waypoint(V(0, 0, 28), w2);
			Waypoint(V(0, 0, 8), w1);
			CustomVehicleWaypoint back = Waypoint(V(4, 0, 30), Waypoint(V(4, 0, -40)));
			walkway = w1.ParentWalkway = Crossing(Node(V(-8, 0, 35), controller), Node(V(8, 0, 35), controller), w2, back);
			car = Car<CarController>(Vector3.zero, typeof(Max_CarAIControl));
			traffic = Car<CarTraffic>(V(4, 0, 70), typeof(CarTraffic));
			traffic.transform.rotation = Quaternion.Euler(0, 180, 0);
			traffic.GetComponent<Entity>().AutoSleep = false;
			traffic.target = Waypoint(V(4, 0, 42), back).transform;
		});
		// The private m_StopWhenTargetReached is set through Set before generation.
		Set(car.GetComponent<Max_CarAIControl>(), "m_StopWhenTargetReached", true);
		Engine.Instance.GenerateLevel();
		// At 8 s the walkway reads Green while both cars are held short of the crossing, at z
		// 22–30 and 38–46 and below speed 0.5. Within 12 more seconds both have passed it.
		Run(8f);
		Assert.Equal(TrafficLight.Green, walkway.TrafficLightColour);
		Assert.InRange(car.transform.position.z, 22f, 30f);
		Assert.InRange(traffic.transform.position.z, 38f, 46f);
		Assert.True(car.CurrentSpeed < 0.5f && traffic.GetComponent<CarController>().CurrentSpeed < 0.5f);
		Assert.True(RunUntil(() => car.transform.position.z > 45 && traffic.transform.position.z < 20, 12f));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetRammedCarsFleeOrAttackAndStuckCarsReverse()
	{
		Level(SelectedMode.Classic);
		Max_CarAIControl calm = null, attacker = null, stuck = null;
		Entity player = null;
		GameObject siren = null;
		Build(() =>
		{
			// Three lanes along z, one for each AI car at x 0, 40 and 80.
			foreach (float x in new[] { 0f, 40f, 80f })
				Waypoint(V(x, 0, 10), Waypoint(V(x, 0, 200)));
			calm = Car<Max_CarAIControl>(Vector3.zero, typeof(Max_CarAIControl));
			attacker = Car<Max_CarAIControl>(V(40, 0, 0), typeof(Max_CarAIControl));
			attacker.Attacker = true;
			siren = Child("Siren", attacker.transform);
			siren.SetActive(false);
			attacker.ActivateOnAttack = new List<GameObject> { siren };
			// The stuck car sits 0.45 up inside the Block collider, so it cannot advance and is
			// reversing a few seconds later.
			stuck = Car<Max_CarAIControl>(V(80, 0.45f, 0), typeof(Max_CarAIControl));
			Add<BoxCollider>("Block", null, V(80, 0.5f, 0));
			player = Car<Entity>(V(-40, 0, 0));
		});
		Engine.Instance.GenerateLevel();
		Frame();
		RtsCamera.Instance.Follow(player.transform);
		Run(3f);
		// Each ram puts the player 3 behind the car for 0.1 s, then moves it 30 back so it hits
		// only once.
		foreach (Max_CarAIControl car in new[] { calm, attacker })
		{
			player.transform.position = car.transform.position - car.transform.forward * 3;
			Run(0.1f);
			player.transform.position = car.transform.position - car.transform.forward * 30;
		}
		Run(0.5f);
		// The calm car flees at ScaredMaxSpeed. The attacker turns on its siren, reverses toward
		// the player and drives at AttackingMaxSpeed.
		Assert.True(calm.isScared && !calm.isAttacking && calm.GetComponent<CarController>().MaxSpeed == calm.ScaredMaxSpeed);
		Assert.True(attacker.isAttacking && siren.activeSelf && attacker.isReversing && attacker.GetComponent<CarController>().MaxSpeed == attacker.AttackingMaxSpeed);
		Assert.False(stuck.isReversing);
		Run(3f);
		Assert.True(stuck.isReversing);
		// When the player dies, both give up, the siren goes off and MaxSpeed returns to 200.
		player.Die();
		Run(4f);
		Assert.False(calm.isScared || attacker.isAttacking || siren.activeSelf);
		Assert.Equal(200f, calm.GetComponent<CarController>().MaxSpeed);

		// Followed with no target (its rammer gone and no waypoint), it is given no input and does not fail.
		Field<List<CustomVehicleWaypoint>>(Engine.Instance, "AllVehicleWaypoints").Clear();
		attacker.SetTarget(null);
		RtsCamera.Instance.Follow(attacker.transform);
		Run(0.5f);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void StreetBigRigDropsItsTrailerMotorcycleHoldsItsEbrakeAndHelicopterFlipRightsACrash()
	{
		Level(SelectedMode.Classic);
		VehicleParent rig = null, bike = null;
		Build(() =>
		{
			// A trailer prefab jointed at its front (0,1,4) to the rig's rear (0,1,-3); the rig's
			// currentTow is connected to the rig's body and inherits its input.
			GameObject trailer = Child("Trailer");
			trailer.AddComponent<VehicleParent>();
			FixedJoint hitch = trailer.AddComponent<FixedJoint>();
			hitch.anchor = V(0, 1, 4);
			hitch.connectedAnchor = V(0, 1, -3);
			rig = Car<VehicleParent>(Vector3.zero, typeof(VehicleParent), typeof(BigRig));
			rig.towVehicle = Prefab(trailer);
			bike = Car<VehicleParent>(V(20, 0, 0), typeof(VehicleParent), typeof(Motorcycle));
		});
		Engine.Instance.GenerateLevel();
		// Built after GenerateLevel, the helicopter-flip car is turned upside down 3 up and
		// followed, so it reads as crashing.
		HelicopterFlip flip = Build(() => Car<HelicopterFlip>(V(40, 3, 0), typeof(VehicleParent), typeof(HelicopterFlip)));
		flip.transform.rotation = Quaternion.Euler(0, 90, 180);
		flip.YAdd = 2;
		RtsCamera.Instance.Follow(flip.transform);
		Run(1f);
		Joint joint = rig.currentTow.GetComponent<Joint>();
		Assert.Equal(rig.GetComponent<Rigidbody>(), joint.connectedBody);
		Assert.Equal(rig, rig.currentTow.GetComponent<VehicleParent>().inputInherit);
		// Disconnect Trailer destroys the joint and clears the trailer's inputInherit.
		Tap("Disconnect Trailer");
		Frame();
		Assert.True(joint == null && rig.currentTow.GetComponent<VehicleParent>().inputInherit == null);

		// The motorcycle holds its e-brake input at 1, and every wheel gets ebrakeTorque.
		Assert.Equal(1f, bike.ebrakeInput);
		Assert.All(bike.GetComponentsInChildren<WheelCollider>(), w => Assert.Equal(bike.ebrakeTorque, w.brakeTorque));

		Assert.True(flip.GetComponent<VehicleParent>().crashing);
		Tap("Exit Vehicle");
		// Once unfollowed, Flip Car leaves it upside down. Followed again, it is righted facing +x
		// and raised by YAdd, 2.
		Tap("Flip Car");
		Assert.Equal(180f, flip.transform.eulerAngles.z, 1);
		RtsCamera.Instance.Follow(flip.transform);
		float y = flip.transform.position.y;
		Tap("Flip Car");
		Assert.True(Vector3.Angle(flip.transform.up, Vector3.up) < 1 && Vector3.Angle(flip.transform.forward, Vector3.right) < 1);
		Assert.Equal(y + 2, flip.transform.position.y, 1);
		Assert.Empty(Exceptions);
	}
}
