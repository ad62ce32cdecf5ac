/*
 * Runs destruction scenes in the EngineHost world and checks what the components did. Each test
 * builds its objects inside a Build lambda and keeps references to the pieces it will check. It
 * then advances the world with Frame, Run or RunUntil before asserting. Damage numbers in the
 * comments follow two rules: a hit does speed × mass × 0.01, and a blast does 250 × (1 −
 * distance/10). Every test ends by requiring EngineHost.Exceptions to be empty, so an exception
 * thrown inside any component fails the test even when the state checks pass.
 */
using System.Linq;
using DestroyIt;
using UnityEngine;
using ShatterToolkit.Helpers;
using Xunit;

/// <summary>
/// Every test begins with EngineHost.Reset or TestLevel.NewPrefs, directly or through a helper.
/// Part and GameObject.Find look objects up by name, so those lookups rely on each test building a
/// fresh world.
/// </summary>
public class DestructionTests
{
	// A building: a Rigidbody root with a DestructionGroup and one 1-unit Destructible cube per x position.
	static DestructionGroup Building(float[] xs, int grounded = -1, float scaleLast = 1f, bool breakLoose = false)
	{
		// The reset comes before Build so that Part's name lookups see only this building's cubes;
		// one test calls Building twice, and the reset drops the first building.
		EngineHost.Reset();
		return EngineHost.Build(() =>
		{
			var root = new GameObject("Building");
			root.AddComponent<Rigidbody>();
			for (int i = 0; i < xs.Length; i++)
			{
				var part = GameObject.CreatePrimitive(PrimitiveType.Cube);
				part.name = "Part" + i;
				// Centres at y 0.5 put each cube's base on y = 0, which is the height the anchored
				// part is later checked to keep.
				part.transform.position = new Vector3(xs[i], 0.5f, 0);
				if (i == xs.Length - 1)
					part.transform.localScale = Vector3.one * scaleLast;
				part.transform.parent = root.transform;
				// Only the part at index grounded is marked as connected to the ground; the
				// default of −1 marks none, so such a building has nothing holding it once it
				// stops being kinematic.
				part.AddComponent<Destructible>().connectedToGround = i == grounded;
			}
			// The group is added last, after every part is parented, so anything it gathers from
			// its children when it wakes already includes all of them.
			var group = root.AddComponent<DestructionGroup>();
			// Kinematic and DisableKinematicOnBreak both take breakLoose: true holds the building
			// still until a part breaks and then lets it go.
			group.Kinematic = group.DisableKinematicOnBreak = breakLoose;
			return group;
		});
	}

	/// <summary>
	/// Each call looks the part up by name, so it still finds a part after a split has moved it
	/// under a new root; it throws once the part is gone, which is why destroyed parts are checked
	/// with GameObject.Find alone.
	/// </summary>
	static Destructible Part(int i) { return GameObject.Find("Part" + i).GetComponent<Destructible>(); }

	[Fact]
	public void DestructionGroupJoinsTouchingPartsAndSplitsWhenAMiddlePieceBreaks()
	{
		// Parts sit at x 0, 2, 4 and 6, with the first grounded and the last doubled in size. The
		// neighbour lists show 0–1, 1–2 and 2–3 joined into one chain.
		DestructionGroup group = Building(new[] { 0f, 2f, 4f, 6f }, 0, 2f);
		Rigidbody body = group.GetComponent<Rigidbody>();
		Assert.Equal(new[] { Part(1) }, Part(0).ConnectedTo);
		Assert.Equal(new[] { Part(0), Part(2) }, Part(1).ConnectedTo);
		Assert.Equal(new[] { Part(2) }, Part(3).ConnectedTo);
		// Worked mass: three unit cubes at 1000 each plus the scaled cube at 8 × 1000 gives 11000.
		// Centre x = (0 + 2000 + 4000 + 6 × 8000) / 11000 = 54000 / 11000 ≈ 4.909.
		Assert.Equal(11000f, body.mass, 1);
		Assert.Equal(54000f / 11000f, body.centerOfMass.x, 3);
		Assert.True(group.Kinematic && body.isKinematic);
		// The parts end up on the Destructible layer even though Building never sets a layer.
		Assert.Equal(LayerMask.NameToLayer("Destructible"), Part(2).gameObject.layer);

		// A frame runs before the damage and another after it; the split is only checked once a
		// frame has passed since ApplyDamage.
		EngineHost.Frame();
		Part(1).ApplyDamage(1000);
		EngineHost.Frame();
		// Breaking the middle part replaces the original root: the Building object is gone, and
		// two new groups now hold the two sides.
		Assert.Null(GameObject.Find("Building"));
		DestructionGroup[] groups = Object.FindObjectsOfType<DestructionGroup>();
		Assert.Equal(2, groups.Length);
		DestructionGroup anchored = Part(0).GetComponentInParent<DestructionGroup>(), loose = Part(2).GetComponentInParent<DestructionGroup>();
		Assert.Equal(new[] { Part(0) }, anchored.GetComponentsInChildren<Destructible>());
		Assert.Equal(new[] { Part(2), Part(3) }, loose.GetComponentsInChildren<Destructible>());
		Assert.Same(loose, Part(3).GetComponentInParent<DestructionGroup>());
		// Worked: the loose side is Part 2 at 1000 plus the scaled Part 3 at 8000, giving 9000.
		Assert.Equal(9000f, loose.GetComponent<Rigidbody>().mass, 1);

		// Held kinematic for the first 3 seconds, then the loose part falls and the anchored one stays.
		EngineHost.Run(1f);
		Assert.True(loose.GetComponent<Rigidbody>().isKinematic);
		EngineHost.Run(2.5f);
		Assert.False(loose.GetComponent<Rigidbody>().isKinematic);
		Assert.True(anchored.GetComponent<Rigidbody>().isKinematic);
		// The freed side falls with nothing under it, while the grounded part keeps its starting
		// height of 0.5.
		Assert.True(Part(3).transform.position.y < 0f);
		Assert.Equal(0.5f, Part(0).transform.position.y, 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// The sphere has no gravity and a fixed velocity, so its speed at impact equals the velocity
	/// given here; that speed is what the damage numbers in these tests multiply.
	/// </summary>
	static Rigidbody Ball(Vector3 at, Vector3 velocity, float mass)
	{
		var ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		ball.transform.position = at;
		var body = ball.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.mass = mass;
		body.velocity = velocity;
		return body;
	}

	[Fact]
	public void DestructionGroupPassesAHitOnceToTheStruckPartAndABrokenLeafLetsItFall()
	{
		// Two parts, neither grounded, with breakLoose set: the group starts kinematic and must
		// let go once something breaks.
		DestructionGroup group = Building(new[] { 0f, 2f }, breakLoose: true);
		EngineHost.Frame();
		Assert.True(group.Kinematic);
		// The ball flies down z at Part 1 only. Part 0 keeping its full 50 shows that the group
		// hands the hit to the struck part and to no other.
		Ball(new Vector3(2, 0.5f, 3), new Vector3(0, 0, -20), 10);
		EngineHost.Run(0.5f);
		Assert.Equal(48f, Part(1).CurrentHitPoints, 2);	// 20 m/s * 10 kg * 0.01, once
		Assert.Equal(50f, Part(0).CurrentHitPoints);

		// Worked: a 1000 kg ball at 20 m/s does 20 × 1000 × 0.01 = 200 damage, far past 50 hit
		// points, so Part 1 breaks.
		Ball(new Vector3(2, 0.5f, 3), new Vector3(0, 0, -20), 1000);
		EngineHost.Run(0.5f);
		Assert.Null(GameObject.Find("Part1"));
		// Part 0 stays under the same group object, which is now non-kinematic; with no grounded
		// part, it falls within the next three seconds.
		Assert.Same(group, Object.FindObjectsOfType<DestructionGroup>().Single());
		Assert.False(group.Kinematic);
		EngineHost.Run(3f);
		Assert.True(Part(0).transform.position.y < 0f);

		// When its only grounded part breaks, the rest comes down too.
		group = Building(new[] { 0f, 2f }, 0, 1f, true);
		EngineHost.Frame();
		// Part 0 is the grounded part here. Destroying it releases the group, even though the
		// surviving Part 1 was never hit.
		Part(0).ApplyDamage(1000);
		EngineHost.Frame();
		Assert.False(group.Kinematic);
		EngineHost.Run(3.5f);
		Assert.True(Part(1).transform.position.y < 0f);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The city's stand-ins a person or an entity needs, with an Engine that never woke (RTS).
	static void City()
	{
		TestLevel.NewPrefs();
		EngineHost.Build(() =>
		{
			// Bare makes the prefabs at these two resource paths available before anything that
			// spawns blood or fire runs.
			TestLevel.Bare("Blood/BloodyHit", "Fire/OnFire");
			var holder = new GameObject("Engine");
			// The holder is deactivated before the component is added, so Engine's Awake never
			// runs; Engine.Instance is assigned directly instead.
			holder.SetActive(false);
			Engine.Instance = holder.AddComponent<Engine>();
		});
	}

	/// <summary>
	/// Builds a person from an InCar switch, a Model child with an Animator, a FaceDecal renderer
	/// and a capsule with a PersonCollider. The seated flag turns InCar on, which is what keeps one
	/// walker alive in the explosion test.
	/// </summary>
	static Person Walker(Vector3 at, bool seated)
	{
		var go = new GameObject("Walker");
		go.transform.position = at;
		go.AddComponent<InCar>().enabled = seated;
		new GameObject("Model").AddComponent<Animator>().transform.parent = go.transform;
		var face = new GameObject("FaceDecal").AddComponent<MeshRenderer>();
		face.sharedMaterial = new Material((Shader)null);
		face.transform.parent = go.transform;
		var hit = GameObject.CreatePrimitive(PrimitiveType.Capsule);
		hit.AddComponent<PersonCollider>();
		// Passing false for worldPositionStays keeps the capsule at the walker's origin instead of
		// at world zero.
		hit.transform.SetParent(go.transform, false);
		return go.AddComponent<Person>();
	}

	/// <summary>
	/// The block is a unit cube with a Destructible and no Rigidbody, so it stays put unless a test
	/// adds a body.
	/// </summary>
	static Destructible Block(Vector3 at)
	{
		var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
		go.transform.position = at;
		return go.AddComponent<Destructible>();
	}

	[Fact]
	public void ExplosionKillsPeopleDamagesByDistancePushesBodiesHurtsEntitiesAndSetsFires()
	{
		City();
		Person walker = null, seated = null;
		Destructible near = null, far = null;
		Rigidbody crate = null;
		Entity car = null, bus = null;
		EngineHost.Build(() =>
		{
			// Layout around the blast at the origin: walkers at x ±3, blocks at z 4 and 9, a crate
			// at x 6, the car at z −5 and the 8-unit bus centred at x −13.
			walker = Walker(new Vector3(3, 0, 0), false);
			seated = Walker(new Vector3(-3, 0, 0), true);
			near = Block(new Vector3(0, 0, 4));
			far = Block(new Vector3(0, 0, 9));
			crate = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Rigidbody>();
			crate.transform.position = new Vector3(6, 0, 0);
			crate.useGravity = false;
			// With runAwake false, Entity's wake-up step is skipped for the two vehicles. The flag
			// is static, so it is set back to true right after the build.
			Entity.runAwake = false;
			var van = GameObject.CreatePrimitive(PrimitiveType.Cube);
			van.transform.position = new Vector3(0, 0, -5);
			van.AddComponent<Rigidbody>().useGravity = false;
			car = van.AddComponent<Entity>();
			// Both entities are disabled, yet the blast still reaches them, as the health checks
			// below show.
			car.enabled = false;
			var coach = GameObject.CreatePrimitive(PrimitiveType.Cube);
			coach.transform.position = new Vector3(-13, 0, 0);
			coach.transform.localScale = Vector3.one * 8;
			bus = coach.AddComponent<Entity>();
			bus.enabled = false;
		});
		Entity.runAwake = true;
		EngineHost.Frame();
		// The random state is seeded with 5 just before the explosion, so the final check can tell
		// whether anything reseeded it afterwards.
		Random.InitState(5);
		EngineHost.Build(() =>
		{
			var boom = new GameObject("Boom").AddComponent<Explosion>();
			// FireRadius 10 sets both the falloff distance for the damage and the reach of the
			// fire: the block at 9 still catches fire.
			boom.FireRadius = 10;
		});
		EngineHost.Frame();

		Assert.True(walker.dead);
		Assert.False(seated.dead);	// in a seat, and its vehicle does not allow explosion deaths
		Assert.True(near.IsDestroyed);	// 250 * (1 - 4/10) = 150 damage
		Assert.InRange(far.CurrentHitPoints, 24.5f, 25f);	// 250 * (1 - 9/10), then burning
		Assert.True(far.OnFire && far.FireDamage >= 0.07f && far.FireDamage <= 0.12f);
		Assert.True(walker.OnFire);
		Assert.True(crate.velocity.x > 0f);
		Assert.Equal(95f, car.health, 3);
		Assert.Equal(100f, bus.health);	// overlapping, but its centre is past the blast radius
		Assert.True(car.GetComponent<Rigidbody>().velocity.z < -10f);	// 10 m/s added to the blast force
		// The fire's damage does not reseed the game's random numbers.
		float next = Random.value;
		// For each seed from 1 to 5, this reseeds, draws once with Range, and takes the next
		// value. That is what Random.value would return had the fire reset one of those seeds and
		// drawn once. next matching none of them shows the stream was left alone.
		Assert.DoesNotContain(next, Enumerable.Range(1, 5).Select(seed => { Random.InitState(seed); Random.Range(0f, 1f); return Random.value; }));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// LookAt turns the bullet so its forward axis points from from to to, and the bullet flies
	/// along that axis.
	/// </summary>
	static Bullet Shot(Vector3 from, Vector3 to)
	{
		var bullet = new GameObject("Bullet").AddComponent<Bullet>();
		bullet.transform.position = from;
		bullet.transform.LookAt(to);
		return bullet;
	}

	[Fact]
	public void BulletDamagesWhatItHitsPushesItsBodyKnocksVehiclePartsOffAndExpires()
	{
		EngineHost.Reset();
		Transform weak = null, strong = null;
		Destructible crate = null;
		Bullet stray = null;
		EngineHost.Build(() =>
		{
			var van = GameObject.CreatePrimitive(PrimitiveType.Cube);
			van.transform.position = new Vector3(10, 0.5f, 0);
			// The van spans x 9 to 11, so a bullet from x 0 meets its near face.
			van.transform.localScale = new Vector3(2, 1, 4);
			van.AddComponent<Rigidbody>().useGravity = false;
			van.AddComponent<VehicleDamage>();
			// Both parts get the same placement and differ only in breakForce, so the threshold
			// alone decides which one comes off.
			foreach (float force in new[] { 12f, 100f })
			{
				var part = new GameObject("Part").AddComponent<DetachablePart>();
				part.breakForce = force;
				part.transform.parent = van.transform;
				part.transform.localPosition = new Vector3(-0.4f, 0, 0);
				if (force == 12f) weak = part.transform; else strong = part.transform;
			}
			crate = Block(new Vector3(10, 0.5f, 10));
			// The crate gets a gravity-free Rigidbody, so the bullet's push shows up as a +x
			// velocity.
			crate.gameObject.AddComponent<Rigidbody>().useGravity = false;
			Shot(new Vector3(0, 0.5f, 0), van.transform.position);
			Shot(new Vector3(0, 0.5f, 10), crate.transform.position);
			// Aimed at (0, 0.5, −20), this bullet hits nothing and has to expire on its own within
			// 0.6 seconds.
			stray = Shot(new Vector3(0, 0.5f, -10), new Vector3(0, 0.5f, -20));
		});
		EngineHost.Frame();
		// The vehicle takes the bullet's 15 units along its flight: the 12 part comes off, the 100 one stays.
		Assert.Null(weak.parent);
		Assert.NotNull(strong.parent);
		// Worked: 50 hit points less the bullet's 15 leaves 35.
		Assert.Equal(35f, crate.CurrentHitPoints);
		Assert.Single(Object.FindObjectsOfType<Bullet>());	// the two that hit are gone
		EngineHost.Run(0.6f);
		// This compares with == null so that Unity's destroyed-object check applies; Assert.Null
		// would only see the C# reference, which outlives Destroy.
		Assert.True(stray == null);
		Assert.True(crate.GetComponent<Rigidbody>().velocity.x > 0f);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Registers a bare named object as a prefab. Its instances are found later by the "(Clone)"
	/// suffix that Instantiate adds to their names.
	/// </summary>
	static GameObject Effect(string name) { return EngineHost.Prefab(new GameObject(name)); }

	/// <summary>
	/// Places the target at (x, 0.5, 0) and a 100 kg ball carrying HitEffect 2 units in front of
	/// it, moving toward it at the given speed.
	/// </summary>
	static GameObject Lane(float x, float speed, GameObject target)
	{
		target.transform.position = new Vector3(x, 0.5f, 0);
		Rigidbody body = Ball(new Vector3(x, 0.5f, 2), new Vector3(0, 0, -speed), 100);
		body.gameObject.AddComponent<HitEffect>();
		return target;
	}

	/// <summary>
	/// The Destructible sits on an empty parent, and the tag sits on the child cube. The ball
	/// strikes the child, so both the effect choice and the damage must be traced from the child's
	/// collider.
	/// </summary>
	static Destructible Wall(Tag tag)
	{
		var wall = new GameObject("Wall").AddComponent<Destructible>();
		var face = GameObject.CreatePrimitive(PrimitiveType.Cube);
		face.AddComponent<TagIt>().tags.Add(tag);
		face.transform.SetParent(wall.transform, false);
		return wall;
	}

	[Fact]
	public void HitEffectAndShockWallStrikeWhatTheyMeet()
	{
		EngineHost.Reset();
		Destructible wood = null, glass = null, block = null;
		GameObject chip = null;
		Rigidbody crate = null;
		EngineHost.Build(() =>
		{
			var strikes = new GameObject("InputManager").AddComponent<InputManager>();
			strikes.strikeWoodPrefab = Effect("Wood");
			strikes.strikeGlassPrefab = Effect("Glass");
			strikes.strikeConcretePrefab = Effect("Concrete");
			strikes.strikeDirtPrefab = Effect("Dirt");
			wood = Lane(0, 20, Wall(Tag.Wood).gameObject).GetComponent<Destructible>();
			chip = Lane(5, 20, GameObject.CreatePrimitive(PrimitiveType.Cube));
			chip.AddComponent<ChipAwayDebris>();
			glass = Lane(10, 5, Wall(Tag.Glass).gameObject).GetComponent<Destructible>();	// too slow for an effect
			var ground = new GameObject("Ground");
			ground.AddComponent<Terrain>();
			ground.AddComponent<TerrainCollider>().terrainData = new TerrainData { size = new Vector3(4, 1, 4) };
			// A terrain's position is its corner, so moving it to (13, 0, −2) lays the 4 × 4 patch
			// under the ball's path, which runs from z 2 downward.
			Lane(13, 20, ground).transform.position = new Vector3(13, 0, -2);

			// The ShockWall is a kinematic trigger sphere of radius 0.5 × 10 = 5 around (0, 0,
			// 30); the block at z 32 and the crate at x 3 both lie inside it.
			var shock = GameObject.CreatePrimitive(PrimitiveType.Sphere).AddComponent<ShockWall>();
			shock.transform.position = shock.origin = new Vector3(0, 0, 30);
			shock.transform.localScale = Vector3.one * 10;
			shock.GetComponent<Collider>().isTrigger = true;
			shock.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			block = Block(new Vector3(0, 0, 32));
			crate = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<Rigidbody>();
			crate.transform.position = new Vector3(3, 0, 30);
			crate.useGravity = false;
		});
		EngineHost.Run(0.5f);
		string[] spawned = Object.FindObjectsOfType<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)")).OrderBy(n => n).ToArray();
		// Exactly three effects and no Glass one: the slow lane spawns nothing, and each of the
		// other lanes spawns one.
		Assert.Equal(new[] { "Concrete(Clone)", "Dirt(Clone)", "Wood(Clone)" }, spawned);
		Assert.Equal(30f, wood.CurrentHitPoints);	// 20 m/s * 100 kg * 0.01
		Assert.Equal(50f, glass.CurrentHitPoints);
		Assert.True(chip.GetComponent<Rigidbody>().velocity.z < 0f);
		Assert.True(block.IsDestroyed);
		// The crate at x 3 is pushed away from the wall's origin, toward +x.
		Assert.True(crate.velocity.x > 0f);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Replaces the primitive's mesh with a hand-built closed unit cube for ShatterTool to cut; the
	/// beam's base sits at the floor's height.
	/// </summary>
	static GameObject Beam(Transform floor, float x)
	{
		var beam = GameObject.CreatePrimitive(PrimitiveType.Cube);
		beam.transform.parent = floor;
		beam.transform.position = new Vector3(x, floor.position.y + 0.5f, 0);
		var mesh = new Mesh();
		// Vertex i takes its x, y and z from bits 0, 1 and 2 of i, giving the eight corners at
		// ±0.5. For example, i = 5 (binary 101) is (0.5, −0.5, 0.5).
		mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)).ToArray();
		// Twelve triangles, two for each of the six faces.
		mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		mesh.RecalculateBounds();
		beam.GetComponent<MeshFilter>().sharedMesh = mesh;
		beam.AddComponent<ShatterOnCollision>();
		beam.AddComponent<ShatterToolkit.ShatterTool>();
		return beam;
	}

	[Fact]
	public void BeamsShatterOnHardHitsAndScoreTheTowerSplitsAboveABareFloorAndNewFloorForwardsHits()
	{
		TestLevel.NewPrefs();
		Tower tower = null;
		Floor[] floors = new Floor[3];
		Rigidbody pane = null;
		Destructible slab = null;
		EngineHost.Build(() =>
		{
			tower = new GameObject("Tower").AddComponent<Tower>();
			tower.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			for (int i = 0; i < 3; i++)
			{
				floors[i] = new GameObject("Floor" + i).AddComponent<Floor>();
				floors[i].transform.parent = tower.transform;
				floors[i].transform.position = new Vector3(0, 2 * i, 0);
				Beam(floors[i].transform, -1);
				Beam(floors[i].transform, 1);
			}
			// Floor i stands at height 2i, with beams at x −1 and 1; the list is assigned only
			// after all three floors exist.
			tower.Floors = floors.ToList();
			// The loose pane has a kinematic body of its own, so the check can see the light ball
			// set it free.
			pane = Beam(new GameObject("Loose").transform, 20).AddComponent<Rigidbody>();
			pane.isKinematic = true;
			var floor = new GameObject("NewFloor").AddComponent<NewFloor>();
			floor.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			slab = Block(new Vector3(10, 2.5f, 0));
			slab.transform.parent = floor.transform;
			Ball(new Vector3(-1, 2.5f, 3), new Vector3(0, 0, -20), 1000);	// within the beams' first half second
		});
		EngineHost.Run(0.6f);
		// The early hit on floor 1 left both of its beams whole.
		Assert.Equal(2, floors[1].SupportBeams.Count);
		Ball(new Vector3(-1, 2.5f, 3), new Vector3(0, 0, -20), 1000);
		Ball(new Vector3(1, 2.5f, 3), new Vector3(0, 0, -20), 1000);
		Ball(new Vector3(20, 0.5f, 3), new Vector3(0, 0, -5), 1);	// too weak to break it, enough to free it
		// Worked: the 10 kg ball at 20 m/s does 2 damage to the slab under NewFloor, taking it
		// from 50 to 48. This shows that NewFloor passes the hit on to its child.
		Ball(new Vector3(10, 2.5f, 3), new Vector3(0, 0, -20), 10);
		EngineHost.Run(0.5f);
		Assert.Equal(20, GameSettings.Instance.Score);
		// Both floor 1 beams shattered, each into two second-generation pieces.
		Assert.Equal(4, Object.FindObjectsOfType<ShatterToolkit.ShatterTool>().Count(t => t.generation == 2));
		// With floor 1 bare, the tower splits above it. The original keeps only floor 0, and a new
		// tower takes floor 2, with floor 1's object parented under it.
		Assert.Equal(new[] { floors[0] }, tower.Floors);
		Tower upper = floors[2].GetComponentInParent<Tower>();
		Assert.Equal(new[] { floors[2] }, upper.Floors);
		Assert.Same(upper.transform, floors[1].transform.parent);
		// The upper tower falls from its starting height of 4.
		Assert.True(floors[2].transform.position.y < 4f);
		Assert.Equal(10000f, upper.GetComponent<Rigidbody>().mass, 0);	// 5 * 1000 for each of its two unit beams
		Assert.Equal(0f, floors[0].transform.position.y);
		Assert.False(pane.isKinematic);
		Assert.NotNull(pane.GetComponent<ShatterOnCollision>());
		Assert.Equal(48f, slab.CurrentHitPoints, 2);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DestroyItHelpersFadeFloatResetAndRemove()
	{
		EngineHost.Reset();
		var sky = new Material((Shader)null);
		sky.SetFloat("_Blend", 0.7f);
		// The skybox starts blended at 0.7 so that ResetSkybox's reset to 0 can be seen.
		RenderSettings.skybox = sky;
		Material leaves = null, bark = null, twigs = null;
		GameObject fader = null, flare = null, balloon = null, tree = null;
		EngineHost.Build(() =>
		{
			fader = new GameObject("Fader");
			fader.AddComponent<FadeIn>().fadeLength = 2;
			fader.AddComponent<ResetSkybox>();
			flare = new GameObject("Flare");
			flare.AddComponent<LensFlare>().brightness = 2;
			flare.AddComponent<FlareFadeOut>().flareFadeSeconds = 1;
			balloon = new GameObject("Balloon");
			balloon.AddComponent<FloatUp>().floatSpeed = 1;
			tree = GameObject.CreatePrimitive(PrimitiveType.Cube);
			leaves = new Material((Shader)null);
			leaves.SetFloat("_Wind", 0.01f);
			leaves.SetFloat("_Sway", 0.05f);
			bark = new Material((Shader)null);	// no sway: left alone
			twigs = new Material((Shader)null);
			twigs.SetFloat("_Wind", 0);
			twigs.SetFloat("_Sway", 0.08f);	// still swaying after the leaves stop
			tree.GetComponent<MeshRenderer>().sharedMaterials = new[] { leaves, bark, twigs };
			tree.AddComponent<FadeTreeSwaying>();
		});
		EngineHost.Frame();
		Assert.Equal(0f, sky.GetFloat("_Blend"));
		// ResetSkybox removes itself after its first frame.
		Assert.Null(fader.GetComponent<ResetSkybox>());
		EngineHost.Run(0.5f);
		Assert.InRange(flare.GetComponent<LensFlare>().brightness, 0.9f, 1.1f);	// 2 per second
		Assert.InRange(balloon.transform.position.y, 7f, 9f);	// 1 unit on the first frame past each 0.05 s
		// materials, unlike sharedMaterials, returns the per-renderer copies that FadeTreeSwaying
		// changes.
		Material[] swaying = tree.GetComponent<MeshRenderer>().materials;
		Assert.InRange(swaying[0].GetFloat("_Sway"), 0.024f, 0.031f);	// 0.005 every 0.1 s
		Assert.Equal(0f, swaying[0].GetFloat("_Wind"));
		Assert.Equal(0.05f, leaves.GetFloat("_Sway"));	// the shared material is not touched
		Assert.InRange(GUI.color.a, 0.7f, 0.8f);	// the overlay is a quarter faded after half a second of 2
		EngineHost.Run(0.6f);
		Assert.Null(flare.GetComponent<LensFlare>());
		Assert.Null(flare.GetComponent<FlareFadeOut>());
		// By 2.1 s the 2-second fade is over and both components have removed themselves. The
		// twigs, at 0.005 per 0.1 s, need 1.6 s to go from 0.08 to 0.
		EngineHost.Run(1f);
		Assert.Null(fader.GetComponent<FadeIn>());
		Assert.Null(tree.GetComponent<FadeTreeSwaying>());
		Assert.Equal(0f, swaying[0].GetFloat("_Sway"));
		Assert.Equal(0f, swaying[2].GetFloat("_Sway"));

		string[] letters = { "a", "b", "c", "d" };
		// Worked: removing positions 1 and 3 from a, b, c, d leaves a, c. The same letters array
		// is passed to every call, so RemoveAllAt leaves its input unchanged.
		Assert.Equal(new[] { "a", "c" }, letters.RemoveAllAt(new[] { 1, 3 }));
		// An index past the end, here 7, is skipped rather than raising an error.
		Assert.Equal(new[] { "b", "c", "d" }, letters.RemoveAllAt(new[] { 0, 7 }));
		// An empty index list returns the very same array.
		Assert.Same(letters, letters.RemoveAllAt(new int[0]));
		// Each repeat of index 0 removes one more item, so four of them empty a four-item array.
		Assert.Empty(letters.RemoveAllAt(new[] { 0, 0, 0, 0 }));
		Assert.Empty(EngineHost.Exceptions);
	}
}
