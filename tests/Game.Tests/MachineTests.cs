/*
 * Tests the game's machines, rides, weapons and animals. Each test first builds a fresh RTS level
 * through Level, which resets prefs, registers the UI prefabs the Engine loads, then builds a
 * scene of Engine, ground slab and whatever the test's builder returns, loads it and runs one
 * frame. The helpers compose objects in layers: Wall makes a box collider, Cube adds a rigidbody,
 * Machine adds an Entity, and On lists a script in the entity's EnableOnFollowList. Follow then
 * switches those scripts on the way a click would. Tests drive input with Hold, Button, Axis and
 * HoldKey, advance time with Run, Frames and RunUntil, and finish by asserting that no exceptions
 * were logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestLevel;
using static UnityEngine.EngineHost;
using D = DestroyIt.Destructible;

/// <summary>The Robosaur, robot weapons, water, rides and machines, and animals.</summary>
public class MachineTests
{
	/// <summary>
	/// Adds the component to c's own GameObject, so chains like Put&lt;Entity&gt;(Cube(...)) stack
	/// every part on one object.
	/// </summary>
	static T Put<T>(Component c) where T : Component { return c.gameObject.AddComponent<T>(); }

	/// <summary>
	/// Packs the three coordinates into a Vector3 for TestLevel.Child.
	/// </summary>
	static GameObject Child(string name, Component parent, float x = 0, float y = 0, float z = 0)
	{
		return TestLevel.Child(name, parent, new Vector3(x, y, z));
	}

	/// <summary>Registers the prefabs the Engine loads, loads an RTS level (Engine, UISounds, a
	/// ground and what build makes) and runs its first frame.</summary>
	static T Level<T>(System.Func<T> build)
	{
		// Assigned only inside the scene callback, so it is read back only after LoadScene has run
		// that callback.
		T made = default(T);
		// Every level starts from a new prefs store, so scores and settings from an earlier test
		// do not carry over.
		NewPrefs();
		Build(() =>
		{
			RtsPrefabs();
			Prefab(Add<Tutorial>("Tutorial").gameObject, "Tutorial");
			MainGameUI ui = Add<MainGameUI>("MainGameUI");
			// All five text slots share one label; no test reads them apart.
			ui.ScoreText = ui.MultiplierText = ui.TimeText = ui.InstructionsText = ui.ConsoleText = Scenes.Label(ui.transform, "Text");
			ui.InstructionTexts = new string[0];
			ui.Fullmap = Child("Fullmap", ui);
			HealthBar bar = Add<HealthBar>("HealthBar", ui);
			bar.bar = Put<Image>(Add<RectTransform>("Bar", bar));
			bar.sparks = Add<ParticleSystem>("Sparks", bar);
			bar.fire = Add<ParticleSystem>("Fire", bar);
			Add<SimpleCrosshair>("Crosshair", ui).m_ImageCrosshair = new Texture2D(16, 16);
			Prefab(ui.gameObject, "MainGameUI");
		});
		Scene("Level", () =>
		{
			Engine engine = Add<Engine>("Engine");
			// The tests count and find objects by name, so the level must add no buildings or
			// vehicles of its own.
			engine.NoBuildingGeneration = engine.NoVehiclesAdded = true;
			Add<UISounds>("UISounds").OnFollowEntity = Scenes.Clip("Override", 1f);
			// A 400 by 1 by 400 slab centred at y -0.5 puts the ground's top face at y 0, where
			// unit cubes at y 0.5 rest.
			Wall("Ground", 0, -0.5f, 0, 400, 1, 400);
			Child("CFX_GroundAura", Add<PlayerParticle>("PlayerParticle"));
			made = build();
		});
		LoadScene("Level");
		// One frame after loading lets every script start before the test acts.
		Frame();
		return made;
	}

	/// <summary>
	/// A named box collider of size w, h, d centred at x, y, z; used for the ground, gates, water
	/// volumes and targets.
	/// </summary>
	static BoxCollider Wall(string name, float x, float y, float z, float w, float h, float d)
	{
		BoxCollider box = Add<BoxCollider>(name);
		box.size = new Vector3(w, h, d);
		box.transform.position = new Vector3(x, y, z);
		return box;
	}

	/// <summary>
	/// A unit box with a rigidbody of the given mass, default 1.
	/// </summary>
	static Rigidbody Cube(string name, float x, float y, float z, float mass = 1f)
	{
		Rigidbody b = Put<Rigidbody>(Wall(name, x, y, z, 1, 1, 1));
		b.mass = mass;
		return b;
	}

	/// <summary>
	/// The default y of 0.5 seats the unit cube on the ground; Name copies the object name onto the
	/// Entity.
	/// </summary>
	static Entity Machine(string name, float x = 0, float y = 0.5f, float z = 0)
	{
		Entity e = Put<Entity>(Cube(name, x, y, z));
		e.Name = name;
		return e;
	}

	/// <summary>Adds a script the machine runs while followed (on a child when asked).</summary>
	static T On<T>(Entity e, bool child = false) where T : MonoBehaviour
	{
		// With child set, the script goes on a child object named after its type, so tests reach
		// the machine again through transform.root.
		T t = child ? Add<T>(typeof(T).Name, e) : Put<T>(e);
		e.EnableOnFollowList.Add(t);
		return t;
	}

	static Rigidbody B(Component c) { return c.GetComponent<Rigidbody>(); }

	/// <summary>What the Engine does when the player clicks a machine.</summary>
	static void Follow(Entity e)
	{
		RtsCamera.Instance.Follow(e.transform);
		RtsCamera.Instance.Distance = e.CameraFollowDist;
	}

	/// <summary>Holds a button (three frames at least: a physics step may skip one) or an axis.</summary>
	static void Hold(string name, float seconds = 0.05f, float axis = 0)
	{
		// The button is pressed only when no axis value is given; with one, e.g. Hold("Vertical",
		// 1f, 1), only the axis is pushed. Both are released at the end.
		Button(name, axis == 0);
		Axis(name, axis);
		Run(seconds);
		Button(name, false);
		Axis(name, 0);
	}

	/// <summary>
	/// Builds a legacy Animation with one clip per name, each raising localPosition.y from 0 to 1
	/// over half a second; the ?? keeps the first clip as the default.
	/// </summary>
	static Animation Anim(GameObject go, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		foreach (string name in clips)
		{
			var clip = new AnimationClip { name = name, legacy = true };
			clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1)));
			a.AddClip(clip, name);
			a.clip = a.clip ?? clip;
		}
		return a;
	}

	/// <summary>
	/// Reads layer 0 of the first Animator found under c.
	/// </summary>
	static bool State(Component c, string name) { return c.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(name); }

	// The Robosaur
	static Robosaur Robosaur()
	{
		// Placed at y 1; the test later checks walking distance along z and yaw from this start.
		Entity e = Machine("Robosaur", 0, 1);
		Robosaur r = On<Robosaur>(e);
		r.Collider = Put<CapsuleCollider>(e);
		Add<Animator>("Model", e);
		// Upper body and neck share one transform.
		r.upperBody = r.neck = Child("Neck", e).transform;
		r.FlameLoop = Put<AudioSource>(e);
		// One clip serves both the flame loop and the movement sound.
		r.FlameLoop.clip = r.MovementClip = Scenes.Clip("Steps", 1f);
		// The gun sits 1 up and 2 ahead of the body.
		r.waterGunRotator = Child("Gun", e, 0, 1, 2);
		r.waterCFX = new[] { r.waterGunRotator.AddComponent<ParticleSystem>() };
		// The water-cube template is light, weightless, parented under the gun and inactive;
		// firing is expected to spawn active copies tagged with FromEntity.
		Rigidbody cube = Cube("WaterCube", 0, 0, 0, 0.1f);
		cube.useGravity = false;
		cube.transform.SetParent(r.waterGunRotator.transform, false);
		(r.waterCube = cube.gameObject).SetActive(false);
		return r;
	}

	[Fact]
	public void MachineRobosaurWalksTurnsTakesOffAndFiresTaggedWater()
	{
		Robosaur r = Level(Robosaur);
		Follow(r.GetComponent<Entity>());
		// One second of forward input must carry it 3 to 7 units along z and put the animator in
		// Move.
		Hold("Vertical", 1f, 1);
		Assert.InRange(r.transform.position.z, 3f, 7f);
		Assert.True(State(r, "Move"));
		Hold("Horizontal", 0.5f, 1);
		// Half a second of turn input must leave a yaw between 40 and 60 degrees.
		Assert.InRange(r.transform.eulerAngles.y, 40f, 60f);
		Hold("Jump");
		Assert.True(State(r, "Takeoff"));
		// 0.6 seconds of fire must leave exactly three live FromEntity cubes, each tagged with
		// this Robosaur's Entity and flying within one degree of its forward.
		Hold("Firegun", 0.6f);
		var cubes = Object.FindObjectsOfType<FromEntity>();
		Assert.Equal(3, cubes.Length);
		Assert.All(cubes, c => Assert.True(c.Entity == r.GetComponent<Entity>() && Vector3.Angle(r.transform.forward, B(c).velocity) < 1));
		Assert.True(r.waterCFX[0].emission.enabled && r.FlameLoop.isPlaying);
		Run(1f);
		// One more second is enough for every fired cube to be gone.
		Assert.Empty(Object.FindObjectsOfType<FromEntity>());
		RtsCamera.Instance.EndFollow();
		// Ending the follow must return the animator to Idle.
		Assert.True(State(r, "Idle"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineRobosaurCageOpensWhenItsGatesArePassedInOrder()
	{
		var (r, cage) = Level(() =>
		{
			var c = Add<RobosaurCage>("Cage");
			c.Anim = Anim(c.gameObject, "Open");
			c.Lid = Child("Lid", c);
			(c.OpenFX = Child("OpenFX", c)).SetActive(false);
			(c.Spawner = Child("Spawner", c)).SetActive(false);
			// The caged entity starts 50 units away, disabled and kept under the cage; opening is
			// expected to enable it.
			Entity caged = Machine("Caged", 0, 0.5f, 50);
			caged.KeepParent = true;
			caged.transform.SetParent(c.transform);
			caged.enabled = false;
			// Three 4 by 4 by 4 trigger gates at x 10, 20 and 30, each with number labels, a light
			// and a sound source.
			for (int x = 10; x <= 30; x += 10)
			{
				BoxCollider box = Wall("Gate", x, 1, 0, 4, 4, 4);
				box.isTrigger = true;
				RobosaurGate g = Put<RobosaurGate>(box);
				g.Number = Scenes.Label(box.transform, "Number");
				g.Number2 = Scenes.Label(box.transform, "Number2");
				g.LightMesh = Put<MeshRenderer>(box);
				g.Source = Put<AudioSource>(box);
			}
			return (Robosaur(), c);
		});
		// Sorted by OrderNumber, the gates must show labels 1, 2, 3 in that order.
		var gates = cage.Gates.OrderBy(g => g.OrderNumber).ToArray();
		Assert.Equal("123", string.Concat(gates.Select(g => g.Number2.text)));
		// Each visit drops the Robosaur's rigidbody into gate n for five frames, then back to the
		// origin for five, giving one enter and one exit.
		System.Action<int> visit = n =>
		{
			B(r).position = gates[n - 1].transform.position;
			Frames(5);
			B(r).position = new Vector3(0, 1, 0);
			Frames(5);
		};
		// This visit comes before Follow and must not count.
		visit(1);
		Follow(r.GetComponent<Entity>());
		// Traced: 2 is out of order and ignored, 1 moves the index to 1, 3 is ignored, so the
		// index ends at 1; a wrong gate does not send it back.
		foreach (int n in new[] { 2, 1, 3 })
			visit(n);
		Assert.Equal(1, cage.CurrentIndex);
		visit(2);
		Assert.False(cage.Opened);
		// Reset, the gates count again from the first.
		cage.ResetGates();
		visit(1);
		visit(2);
		visit(3);
		// Only the RobosaurCage component is gone; the Cage GameObject remains and is found by
		// name below with its Animation playing.
		Assert.True(cage == null);
		Assert.True(GameObject.Find("Caged").GetComponent<Entity>().enabled);
		Assert.Null(GameObject.Find("Lid"));
		Assert.True(GameObject.Find("OpenFX").activeSelf && GameObject.Find("Spawner").activeSelf);
		Assert.True(GameObject.Find("Cage").GetComponent<Animation>().IsPlaying("Open"));
		Assert.Empty(Exceptions);
	}

	// Robot weapons: a first-person robot at the origin facing +z, the given part on a child
	static T Robot<T>() where T : MonoBehaviour
	{
		// At y 1 with a 1 by 2 by 1 collider, the robot stands on the ground; its eyes are 0.5 up
		// and 0.6 forward.
		Entity robot = Machine("Robot", 0, 1);
		robot.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		Put<RobotEntity>(robot);
		robot.AutoFirstPerson = true;
		robot.FirstPersonCameraPosition = Child("Eyes", robot, 0, 0.5f, 0.6f).transform;
		return On<T>(robot, true);
	}

	static bool Lit(Component c, Color color)
	{
		// Waits up to 0.1 seconds for the highlighter to show the colour.
		return RunUntil(() => c.GetComponent<HighlightingSystem.Highlighter>().CurrentColor == color, 0.1f);
	}

	[Fact]
	public void MachineGravityGunGrabsAndThrowsAndRelayersACar()
	{
		var (gun, heavy, car) = Level(() =>
		{
			var g = Robot<GravityGun>();
			g.LaserLine = Put<LineRenderer>(g);
			g.GunPipe = Child("Pipe", g, 0.8f, 0.5f, 1).transform;
			// Heavy stands first in line at z 4 and is marked not pickable; the 3-unit car behind
			// it at z 10 is on the CarAI layer.
			Entity h = Machine("Heavy", 0, 1.5f, 4);
			h.NoGravGunPickup = true;
			Rigidbody c = Cube("Car", 0, 1.5f, 10);
			c.transform.localScale = new Vector3(3, 3, 3);
			c.gameObject.layer = LayerMask.NameToLayer("CarAI");
			return (g, h, c);
		});
		Follow(gun.transform.root.GetComponent<Entity>());
		// Firing at Heavy must not parent it to the gun.
		Hold("Firegun");
		Assert.Null(heavy.transform.parent);
		// With Heavy gone the car is the first thing ahead, and it must highlight green.
		Object.Destroy(heavy.gameObject);
		Frames(3);
		Assert.True(Lit(car, Color.green));
		Hold("Firegun");
		// A grabbed car hangs from the pipe, kinematic, and turns red after a second.
		Assert.True(car.transform.parent == gun.GunPipe && car.isKinematic);
		Run(1f);
		Assert.True(Lit(car, Color.red));
		Hold("Firegun");
		// Thrown, it is released, dynamic again, faster than 90 along z, and moved to the Vehicles
		// layer, apart from the gun's layer.
		Assert.True(car.transform.parent == null && !car.isKinematic && car.velocity.z > 90);
		Assert.Equal(LayerMask.NameToLayer("Vehicles"), car.gameObject.layer);
		Assert.NotEqual(car.gameObject.layer, gun.gameObject.layer);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineGunFiresAtTheAimPointAndJetpackLiftsWhenFollowed()
	{
		MachineGunCS gun = Level(() =>
		{
			var g = Robot<MachineGunCS>();
			g.LaserLine = Put<LineRenderer>(g);
			g.gunPipe = Child("Pipe", g, 0.8f, 0.5f, 1).transform;
			g.bulletTracer = Put<ParticleSystem>(g);
			g.bulletobject = Prefab(new GameObject("Bullet"));
			g.muzzleFlash = Prefab(new GameObject("Flash"));
			Put<RobotJetpack>(g.transform.root).Force = 10;
			Wall("Wall", 0, 0, 20, 20, 20, 1);
			return g;
		});
		Entity robot = gun.transform.root.GetComponent<Entity>();
		// Bullets are found by the name their prefab clones get.
		System.Func<Transform[]> bullets = () => Object.FindObjectsOfType<Transform>().Where(t => t.name == "Bullet(Clone)").ToArray();
		// Jump while not followed must leave the robot at its height of about 1.
		Hold("Jump", 0.5f);
		Assert.InRange(robot.transform.position.y, 0.9f, 1.1f);
		Follow(robot);
		Run(1f);
		Button("Firegun", true);
		// No bullet is expected in the first 0.3 seconds of holding fire, and 3 to 8 by the end of
		// the first second.
		Run(0.3f);
		Assert.Empty(bullets());
		Run(0.7f);
		Assert.InRange(bullets().Length, 3, 8);
		Vector3 aim = robot.GetComponent<RobotEntity>().lookPoint;
		// The wall at z 20 is 1 thick, so its near face, where the aim ray lands, is at z 19.5.
		Assert.Equal(19.5f, aim.z, 1);
		// Every bullet must face that aim point within one degree.
		Assert.All(bullets(), b => Assert.True(Vector3.Angle(aim - b.position, b.forward) < 1));
		Button("Firegun", false);
		Frame();
		int shot = bullets().Length;
		// Jumping after release must fire nothing more and push the robot up and forward, faster
		// than 10 along z.
		Hold("Jump", 0.5f);
		Assert.Equal(shot, bullets().Length);
		Assert.True(B(robot).velocity.y > 0.1f && B(robot).velocity.z > 10f);
		Assert.Empty(Exceptions);
	}

	// Water
	[Fact]
	public void MachineHydrantSpraysOnlyWhileFiringWhenFollowed()
	{
		var (hydrant, crate) = Level(() =>
		{
			Entity e = Machine("Hydrant");
			Hydrant h = On<Hydrant>(e);
			h.WaterClip = Scenes.Clip("Water", 1f);
			// The hose child sits 2.5 up; its water particles do not play on awake.
			h.HoseControlled = Child("Hose", e, 0, 2.5f);
			h.HoseControlled.AddComponent<Hose>();
			Add<ParticleSystem>("Water", h.HoseControlled.transform).playOnAwake = false;
			// A 2-unit crate ahead of the hose at z 2.5 is what the spray must push.
			Rigidbody c = Cube("Crate", 0, 1, 2.5f);
			c.transform.localScale = new Vector3(2, 2, 2);
			return (e, c);
		});
		Hose hose = hydrant.GetComponentInChildren<Hose>();
		ParticleSystem water = hose.GetComponentInChildren<ParticleSystem>();
		Button("Firegun", true);
		Run(0.5f);
		// Firing while not followed leaves the hose off.
		Assert.True(hose.Off);
		Follow(hydrant);
		Run(0.5f);
		// Exactly one AudioSource on the hydrant must carry the Water clip.
		AudioSource sound = hydrant.GetComponents<AudioSource>().Single(a => a.clip.name == "Water");
		Assert.True(!hose.Off && water.isPlaying && hydrant.IsScary && sound.isPlaying);
		Assert.True(crate.velocity.z > 1f);
		Button("Firegun", false);
		// After the button is released, a gamepad trigger held at 0.05 for half a second must not
		// keep the hose on.
		Hold("Firegun Gamepad", 0.5f, 0.05f);
		Assert.True(hose.Off);
		Assert.False(water.isPlaying || hydrant.IsScary || sound.isPlaying);
		// Killed while spraying, it stops spraying.
		Button("Firegun", true);
		Run(0.1f);
		// Dropping health to zero mid-spray must kill it and stop the water.
		hydrant.health = 0;
		Run(0.1f);
		Assert.True(hydrant.Dead && hose.Off && !water.isPlaying);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineFiretruckWaterCubesSplashOutOfWhatTheyHit()
	{
		FiretruckController cannon = Level(() =>
		{
			Entity truck = Machine("Truck");
			var f = On<FiretruckController>(truck);
			f.WaterClip = Scenes.Clip("Water", 1f);
			f.waterGunRotator = Child("Gun", truck, 0, 2);
			f.waterCFX = new[] { f.waterGunRotator.AddComponent<ParticleSystem>() };
			Rigidbody cube = Cube("WaterCube", 0, 0, 0);
			cube.useGravity = false;
			WaterCube w = Put<WaterCube>(cube);
			(w.Splash = Add<ParticleSystem>("Splash", cube)).playOnAwake = false;
			// The template, with its detached-on-hit Splash child, becomes the prefab the truck
			// clones.
			f.waterCube = Prefab(cube.gameObject);
			// A 200 by 200 wall at z 30 is what the shots hit.
			Wall("Wall", 0, 0, 30, 200, 200, 1);
			return f;
		});
		Follow(cannon.GetComponent<Entity>());
		// One second lets the gun settle before its forward is read as the aim.
		Run(1f);
		Vector3 aim = cannon.waterGunRotator.transform.forward;
		Hold("Firegun");
		Rigidbody shot = B(GameObject.Find("WaterCube(Clone)").transform);
		Assert.Same(cannon.GetComponent<Entity>(), shot.GetComponent<FromEntity>().Entity);
		// The shot carries the truck's Entity and flies within one degree of the aim at more than
		// 19 units a second.
		Assert.True(Vector3.Angle(aim, shot.velocity) < 1 && shot.velocity.magnitude > 19);
		ParticleSystem splash = null;
		// Within 3 seconds a Splash system must appear with no parent, playing and facing back
		// toward -z, out of the wall.
		Assert.True(RunUntil(() => (splash = Object.FindObjectsOfType<ParticleSystem>().FirstOrDefault(p => p.name == "Splash" && p.transform.parent == null)) != null, 3f));
		Assert.True(splash.isPlaying && Vector3.Angle(Vector3.back, splash.transform.forward) < 1);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineWaterRipplesUnderARearTriggerWhileInIt()
	{
		Rigidbody boat = Level(() =>
		{
			// Splash and ripple prefabs are registered under the names WaterSplash loads.
			Prefab(new GameObject("WS_Splash"), "WS_Splash");
			Prefab(new GameObject("WS_Ripple"), "WS_Ripple");
			// The water trigger spans x 10 to 20, y 0 to 4 and z -5 to 5; the crate inside it and
			// the boat float without gravity.
			BoxCollider water = Wall("Water", 15, 2, 0, 10, 4, 10);
			water.isTrigger = true;
			Put<WaterSplash>(water);
			Rigidbody b = Cube("Boat", 0, 2, 0);
			Add<BoxCollider>("RearTrigger", b);
			b.useGravity = Cube("Crate", 15, 2, 0).useGravity = false;
			return b;
		});
		Run(0.5f);
		// Sitting half a second with the crate inside and the boat outside makes no splash.
		Assert.Null(GameObject.Find("WS_Splash(Clone)"));
		// At (12, 2, 5) moving -10 along z, the boat enters at once and, after 1.5 seconds, is at
		// z -10, past the far edge at z -5.
		boat.position = new Vector3(12, 2, 5);
		boat.velocity = new Vector3(0, 0, -10);
		Run(0.5f);
		Assert.NotNull(GameObject.Find("WS_Splash(Clone)"));
		// The ripple is spawned under the boat's rear trigger, at the boat's position.
		Assert.Equal(boat.position, boat.transform.Find("RearTrigger/WS_Ripple(Clone)").position);
		Run(1f);
		// Once the boat has left the water its ripple is gone.
		Assert.Null(GameObject.Find("WS_Ripple(Clone)"));
		Assert.Empty(Exceptions);
	}

	// Rides and machines
	[Fact]
	public void MachineFerrisWheelSpinsIdleRollsAndKeepsPodsOnDeath()
	{
		var (wheel, stand, pod) = Level(() =>
		{
			// A 5-radius sphere at y 5 rests on the ground; sleep is off so idle spinning is not
			// stopped.
			Entity e = Machine("Wheel", 0, 5);
			e.AutoSleep = false;
			Object.Destroy(e.GetComponent<BoxCollider>());
			Put<SphereCollider>(e).radius = 5;
			FerrisWheel f = On<FerrisWheel>(e);
			// Disabled here, the wheel script is switched on by following, while the idle spinner
			// and pod manager are switched off.
			f.enabled = false;
			f.directionHelper = new GameObject("Helper");
			f.circusThemeLoop = Add<AudioSource>("Theme", e);
			f.ferrisWheelBase = Add<D>("Base");
			var idle = Put<FerrisWheelNotFollowing>(e);
			idle.spinSpeed = 30;
			var pods = Put<FerrisWheelPodManager>(e);
			Rigidbody p = Cube("Pod", 0, 1, 0);
			p.transform.SetParent(e.transform);
			pods.pods = new[] { Put<FerrisWheelPod>(p) };
			e.DisableOnFollowList.AddRange(new MonoBehaviour[] { idle, pods });
			return (e, f.ferrisWheelBase, p.gameObject);
		});
		Run(2.5f);
		// At 2.5 seconds the idle wheel must still be almost still, and spinning about x by 4.5
		// seconds.
		Assert.True(B(wheel).angularVelocity.magnitude < 0.1f);
		Run(2f);
		Assert.True(B(wheel).angularVelocity.x > 0.5f);
		Follow(wheel);
		// Following must hide the pods.
		Assert.False(pod.activeSelf);
		Hold("Vertical", 1f, 1);
		// Driving the wheel must destroy its base and move it past z 1.
		Assert.True(stand == null);
		Assert.True(wheel.transform.position.z > 1f);
		wheel.health = 0;
		Frames(3);
		// On death the pods come back, the idle spinner is removed and the theme object destroyed.
		Assert.True(pod.activeSelf);
		Assert.Null(wheel.GetComponent<FerrisWheelNotFollowing>());
		Assert.Null(GameObject.Find("Theme"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineNewCraneTurnsOnlyWhenFollowedAndDropsItsLoadOnDeath()
	{
		NewCrane c = Level(() =>
		{
			Entity e = Machine("Crane");
			// Added with Put, not On, so the crane script is not in any follow list and must
			// itself check whether it is followed.
			NewCrane n = Put<NewCrane>(e);
			n.BodyRotateSpeed = n.ArmRotateSpeed = 30;
			Rigidbody body = Cube("Body", 0, 2, 0), arm = Cube("Arm", 0, 4, 0), tip = Cube("Tip", 0, 10, 5), load = Cube("Load", 0, 6, 5);
			// Body, arm and tip are kinematic; only the load hangs free, by a spring joint and
			// rope from the tip.
			body.isKinematic = arm.isKinematic = tip.isKinematic = true;
			body.transform.SetParent(e.transform);
			arm.transform.SetParent(body.transform);
			tip.transform.SetParent(arm.transform);
			n.Body = body.gameObject;
			n.Arm = arm.gameObject;
			n.Cable = Put<PicoGames.QuickRopes.QuickRope>(tip);
			n.Cable.EndPoint = load.transform;
			n.Cable.LinkSpacing = 2;
			n.Joint = Put<SpringJoint>(load);
			n.Joint.connectedBody = tip;
			n.Line = Put<LineRenderer>(e);
			return n;
		});
		Entity crane = c.GetComponent<Entity>();
		Transform load = c.Joint.transform;
		Hold("Horizontal", 0.5f, 1);
		// Turning while not followed must leave the body at 0.
		Assert.Equal(0, c.Body.transform.localEulerAngles.z, 1);
		Follow(crane);
		Hold("Horizontal", 1f, 1);
		// At 30 degrees a second, one second of input turns the body 30 degrees.
		Assert.Equal(30, c.Body.transform.localEulerAngles.z, 0);
		Hold("Vertical", 4f, 1);
		// Four seconds at 30 would reach 120, but the arm must stop at 75.
		Assert.Equal(75, c.Arm.transform.localEulerAngles.y, 0);
		// Exactly one death handler is registered, and the load must hang above y 3.
		Assert.Single(crane.OnDeath.GetInvocationList());
		Assert.True(load.position.y > 3);
		crane.health = 0;
		Run(1.5f);
		Assert.False(c.Line.enabled);
		// On death the line is hidden and the load drops below y 1 within 1.5 seconds.
		Assert.True(load.position.y < 1);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineStationaryCraneMovesAndPaysOutWithinLimits()
	{
		StationaryCrane s = Level(() =>
		{
			Entity e = Machine("Tower");
			var sc = On<StationaryCrane>(e);
			sc.RopeExtensionSpeed = 2;
			sc.ModelPart = Child("Model", e).transform;
			sc.CranePart = Child("Trolley", sc.ModelPart, -15, 20).transform;
			Rigidbody start = Cube("RopeStart", -15, 20, 0);
			start.isKinematic = true;
			start.transform.SetParent(sc.CranePart);
			// The rope starts from a kinematic cube on the trolley at y 20, with one hook node 5
			// below at y 15.
			sc.Rope = Add<UltimateRope>("Rope");
			sc.Rope.RopeStart = start.gameObject;
			sc.Rope.RopeNodes.Add(new UltimateRope.RopeNode { goNode = Cube("Hook", -15, 15, 0).gameObject });
			return sc;
		});
		Transform hook = s.Rope.RopeNodes[0].goNode.transform;
		HoldKey(KeyCode.O, 1f);
		// Extending while not followed does nothing.
		Assert.Equal(0, s.Rope.m_fCurrentExtension);
		Follow(s.GetComponent<Entity>());
		HoldKey(KeyCode.O, 2f);
		// At speed 2, two seconds of O extends the rope by 4.
		Assert.Equal(4, s.Rope.m_fCurrentExtension, 1);
		Run(1f);
		// With 4 more rope the hook settles at 15 - 4 = 11.
		Assert.Equal(11, hook.position.y, 0);
		HoldKey(KeyCode.I, 3f);
		Assert.Equal(0, s.Rope.m_fCurrentExtension);
		HoldKey(KeyCode.V, 3f);
		// Holding V moves the trolley from local x -15 to exactly -8.
		Assert.Equal(-8, s.CranePart.localPosition.x);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineBulldozerDrawBridgeAndToggleFollowTheirInput()
	{
		var (dozer, bridge, door) = Level(() =>
		{
			Entity m = Machine("Machine");
			// Bulldozer, draw bridge and animation toggle share one machine, so one Follow drives
			// all three.
			Bulldozer d = On<Bulldozer>(m);
			d.Shield = Child("Blade", m).transform;
			DrawBridge b = On<DrawBridge>(m);
			b.raiseRate = 10;
			Rigidbody leaf1 = Cube("Leaf1", 0, 5, 10), leaf2 = Cube("Leaf2", 0, 5, 20);
			leaf1.isKinematic = leaf2.isKinematic = true;
			b.Bridge1 = leaf1.gameObject;
			b.Bridge2 = leaf2.gameObject;
			var t = On<ToggleAnimationEntity>(m);
			t.onAnimationName = "Open";
			t.offAnimationName = "Close";
			return (d, b, t.animationComp = Anim(new GameObject("Door"), "Open", "Close"));
		});
		System.Func<GameObject, float, float, bool> tilted = (leaf, yaw, tilt) => Quaternion.Angle(Quaternion.Euler(0, yaw, tilt), leaf.transform.rotation) < 0.1f;
		Follow(dozer.GetComponent<Entity>());
		HoldKey(KeyCode.Alpha1, 1f);
		// Alpha1 tilts the blade to 10 to 11 degrees; four seconds of Alpha3 take it to 314 to
		// 315.
		Assert.InRange(dozer.Shield.localEulerAngles.x, 10f, 11f);
		HoldKey(KeyCode.Alpha3, 4f);
		Assert.InRange(dozer.Shield.localEulerAngles.x, 314f, 315f);

		Hold("Raise", 0.5f, 1);
		// Half a second of Raise tilts both leaves to -110, about yaws of -90 and 90; a second of
		// Lower tilts the first to 85.
		Assert.True(tilted(bridge.Bridge1, -90, -110) && tilted(bridge.Bridge2, 90, -110));
		Hold("Lower", 1f, 1);
		Assert.True(tilted(bridge.Bridge1, -90, 85));

		// Tapping Firegun must play Open; a later Fire1 tap must leave Open playing.
		Tap("Firegun");
		Assert.True(door.IsPlaying("Open"));
		Tap("Fire1");
		Assert.True(door.IsPlaying("Open"));
		Run(1f);
		// One frame of the gamepad trigger at 0.5 must play Close.
		Axis("Firegun Gamepad", 0.5f);
		Frame();
		Assert.True(door.IsPlaying("Close"));
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineMechBaseOpensOnceAllItsNodesAreGone()
	{
		MechBase mech = Level(() =>
		{
			var m = Add<MechBase>("Hangar");
			// Two destructible nodes, each with a hidden FX object and a light; the base must open
			// only after both are gone.
			m.Nodes = new[] { Add<D>("Node0").gameObject, Add<D>("Node1").gameObject };
			m.NodeFX = new[] { Child("FX0", m), Child("FX1", m) };
			m.Lights = new[] { Add<MeshRenderer>("Light0").gameObject, Add<MeshRenderer>("Light1").gameObject };
			m.LightOnMaterial = Mat("On");
			m.Spawner = Child("Spawner", m);
			m.OpenFX = Child("OpenFX", m);
			foreach (GameObject g in m.NodeFX.Concat(new[] { m.Spawner, m.OpenFX }))
				g.SetActive(false);
			m.Anim = Anim(m.gameObject, "Open");
			m.DestructibleWhenOpen = true;
			m.WhenOpenDestructibles = new List<GameObject> { Add<D>("Door").gameObject };
			return m;
		});
		D door = mech.WhenOpenDestructibles[0].GetComponent<D>();
		Animation anim = mech.Anim;
		// Damage to the door before opening is applied here; the hit points are checked only after
		// the base opens.
		door.ApplyDamage(10);
		mech.Nodes[0].GetComponent<D>().ApplyDamage(100);
		Frames(2);
		// Breaking one node lights its FX and switches its light to the On material, but does not
		// open the base.
		Assert.True(mech.NodeFX[0].activeSelf);
		Assert.False(mech.NodeFX[1].activeSelf || mech.OpenFX.activeSelf);
		Assert.Equal("On", mech.Lights[0].GetComponent<MeshRenderer>().sharedMaterial.name);
		// Removing the second node, by destruction rather than damage, must also count.
		Object.Destroy(mech.Nodes[1]);
		Frames(2);
		Assert.True(mech.OpenFX.activeSelf && mech.Spawner.activeSelf && mech.NodeFX[1].activeSelf);
		door.ApplyDamage(10);
		// After opening, another 10 damage leaves the door at 40 hit points.
		Assert.Equal(40, door.CurrentHitPoints);
		Run(1.9f);
		// The Open animation must not start before 1.9 seconds and must start within 0.2 seconds
		// after.
		Assert.False(anim.isPlaying);
		Assert.True(RunUntil(() => anim.IsPlaying("Open"), 0.2f));
		// The MechBase component is gone once it has opened.
		Assert.True(mech == null);
		Assert.Empty(Exceptions);
	}

	// Animals: an animal that wanders on its own and is run by the player while followed
	static Animal Dog()
	{
		Entity e = Machine("Dog");
		// Sleep and follow-behind rotation are off; mass 100 keeps light impacts from killing it.
		e.AutoSleep = e.FollowBehindRotation = false;
		B(e).mass = 100;
		Animal a = Put<Animal>(e);
		a.landingPoof = Add<ParticleSystem>("Landing", e);
		a.sharpTurnPoof = Add<ParticleSystem>("Turn", e);
		a.graphicParent = Child("Graphics", e);
		Add<Animator>("Model", a.graphicParent.transform);
		// A kinematic leg with a small sphere collider under the graphics is the part the ragdoll
		// frees on death.
		Rigidbody leg = Add<Rigidbody>("Leg", a.graphicParent.transform);
		leg.isKinematic = true;
		Put<SphereCollider>(leg).radius = 0.2f;
		a.audioSource = Put<AudioSource>(e);
		a.sounds = new[] { Scenes.Clip("Woof", 0.5f) };
		a.cryVFX = Child("Cry", e);
		// AnimalAI runs only while not followed, AnimalController only while followed.
		e.DisableOnFollowList.Add(Put<AnimalAI>(e));
		On<AnimalController>(e);
		return a;
	}

	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

	/// <summary>
	/// True once the animal's upward speed passes 1 within the given time.
	/// </summary>
	static bool Jumps(Animal a, float seconds) { return RunUntil(() => a.rbody.velocity.y > 1, seconds); }

	[Fact]
	public void MachineAnimalWandersAndFleesOnlyAScaryMachine()
	{
		var (dog, truck, ghost) = Level(() => (Dog(), Machine("Truck", 40), Machine("Ghost", -40)));
		ghost.IsScary = false;
		Run(1f);
		// Left alone for a second, the dog must have wandered 0.3 to 5 units at up to its walk
		// speed plus 0.5.
		Assert.InRange(Flat(dog.transform.position).magnitude, 0.3f, 5f);
		Assert.InRange(Flat(dog.rbody.velocity).magnitude, 0.1f, dog.walkSpeed + 0.5f);
		// The cry effect is shown exactly while a sound plays.
		Assert.True(dog.cryVFX.activeSelf == dog.audioSource.isPlaying);
		Follow(ghost);
		// A followed but not scary machine 2 units away must not make it jump.
		B(ghost).position = dog.transform.position + new Vector3(2, 0, 0);
		Assert.False(Jumps(dog, 0.5f));
		RtsCamera.Instance.EndFollow();
		Follow(truck);
		// A followed scary truck 40 units away must not either; moved about 7 units away, at (5,
		// 0, 5), it must make the dog jump within 0.1 seconds.
		Assert.False(Jumps(dog, 0.5f));
		B(truck).position = dog.transform.position + new Vector3(5, 0, 5);
		Assert.True(Jumps(dog, 0.1f));
		Run(1.5f);
		// After 1.5 seconds the dog must run within 20 degrees of straight away from the truck.
		Assert.True(Vector3.Angle(Flat(dog.transform.position - truck.transform.position), Flat(dog.rbody.velocity)) < 20);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void MachineAnimalRunsForThePlayerAndDiesIntoItsRagdoll()
	{
		Animal dog = Level(Dog);
		// Classic mode is set so the kill scores.
		Maximum_GameManager.Instance.CurrentMode = SelectedMode.Classic;
		Entity e = dog.GetComponent<Entity>();
		Follow(e);
		Hold("Vertical", 1.5f, 1);
		// Forward input must run the dog along the camera's flat forward, within 10 degrees, at 3
		// up to its run speed plus 0.5.
		Assert.True(Vector3.Angle(Flat(RtsCamera.Instance.transform.forward), Flat(dog.rbody.velocity)) < 10);
		Assert.InRange(Flat(dog.rbody.velocity).magnitude, 3f, dog.runSpeed + 0.5f);
		Button("Jump", true);
		Assert.True(Jumps(dog, 0.1f));
		Button("Jump", false);
		Run(1.5f);

		Vector3 p = dog.transform.position;
		// A 1-mass pebble at 5 units a second must not kill it.
		Cube("Pebble", p.x, p.y, p.z - 3).velocity = new Vector3(0, 0, 5);
		Run(1f);
		Assert.False(dog.dead);
		// A 500-mass rock at 20 units a second must kill it within a second.
		Cube("Rock", p.x, p.y + 0.5f, p.z - 3, 500).velocity = new Vector3(0, 0, 20);
		Assert.True(RunUntil(() => dog.dead, 1f));
		Frame();
		// Death must end the follow, remove the rigidbody, hide the graphics and leave a
		// Graphics(Clone) copy whose leg is no longer kinematic.
		Assert.True(e.Dead && !RtsCamera.Instance.IsFollowing);
		Assert.Null(B(e));
		Assert.False(dog.graphicParent.activeSelf);
		Assert.False(e.transform.Find("Graphics(Clone)/Leg").GetComponent<Rigidbody>().isKinematic);
		// The kill scores 20, shown on a label as +20, and the Animal component is removed.
		Assert.Equal(20, GameSettings.Instance.Score);
		Assert.Equal("+20", Object.FindObjectOfType<ObjectLabel>().GetComponent<GUIText>().text);
		Assert.Null(e.GetComponent<Animal>());

		// One without graphics has no ragdoll, and still dies and scores.
		Animal bare = Level(() => { Animal a = Dog(); a.graphicParent = null; return a; });
		Maximum_GameManager.Instance.CurrentMode = SelectedMode.Classic;
		// Dropping it 40 units below the ground must kill it within one frame.
		B(bare).position += Vector3.down * 40;
		Frame();
		Assert.True(bare.dead && bare.GetComponent<Entity>().Dead);
		// The new level's score must again read 20 after this death.
		Assert.Equal(20, GameSettings.Instance.Score);
		Assert.Empty(Exceptions);
	}
}
