/*
 * Builds small RTS levels around flying vehicles (a chopper, two jet variants, an airplane, a
 * tornado and its generator, and a UFO) and checks their physics, input handling, sounds and
 * effects frame by frame. Every test goes through Level, which resets preferences, builds the
 * shared scene, ground and camera engine, runs the test's own builder and usually makes the camera
 * follow the result. Helper methods assemble bare GameObjects with only the colliders, bodies and
 * child objects the scripts under test reach for. Tests then drive input and time through the
 * TestLevel statics, and each ends by asserting that no exception was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UnityEngine.EngineHost;
using DestroyIt;
using Xunit;
using static TestLevel;

public class FlyingTests
{
	// An RTS level as Engine builds it (its prefabs bare where these jobs read nothing of them)
	// on a ground whose top is y = 0; the entity built is then taken over as Fire1 on it does.
	static Entity Level(Func<Entity> build, bool follow = true)
	{
		// Preferences are reset and the tutorial flag written before either Build call, so
		// anything the built scripts read while starting up already sees it.
		NewPrefs();
		PlayerPrefs.SetInt("ShowTutorials", 0);
		Build(() =>
		{
			RtsPrefabs(false, true);
			Bare("Tutorial", "MainGameUI");
		});
		Entity ent = Build(() =>
		{
			// The UI object carries the follow sound that UISounds plays when an entity is
			// followed.
			new GameObject("UI", typeof(SimpleCrosshair), typeof(UISounds)).GetComponent<UISounds>().OnFollowEntity = Clip("OnFollow");
			HealthBar bar = new GameObject("HealthBar", typeof(ParticleSystem)).AddComponent<HealthBar>();
			bar.bar = new GameObject("Bar", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
			bar.sparks = bar.fire = bar.GetComponent<ParticleSystem>();
			// Camera bounds of 2000 on every axis leave room for the flights and the tornado's
			// run.
			new GameObject("Engine").AddComponent<Engine>().CameraBounds = Vector3.one * 2000;
			GameObject ground = new GameObject("Ground", typeof(BoxCollider));
			// A default box collider is one unit on a side, so a height of 2 centred at y = -1
			// puts the ground's top at exactly y = 0.
			ground.transform.localScale = new Vector3(1000, 2, 1000);
			ground.transform.position = Vector3.down;
			return build();
		});
		// One frame lets every built component wake and start before the camera is told to follow
		// anything.
		Frame();
		// Passing follow as false lets a test look at the entity before following switches on its
		// scripts; a builder returning null is never followed.
		if (follow && ent != null)
			RtsCamera.Instance.Follow(ent.transform);
		return ent;
	}

	static AudioClip Clip(string name) { return Scenes.Clip(name, 1f); }

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		// With worldPositionStays false the child keeps an identity local transform, so it sits
		// exactly at the parent's origin unless moved afterwards.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject Body(string name, Vector3 at, bool rigid, params Type[] components)
	{
		// The collider always comes first, a Rigidbody only when rigid is set, then any extra
		// components; the collider keeps its default unit size.
		var go = new GameObject(name, new[] { typeof(BoxCollider) }.Concat(rigid ? new[] { typeof(Rigidbody) } : new Type[0]).Concat(components).ToArray());
		go.transform.position = at;
		return go;
	}

	// An Entity whose scripts run only while it is followed.
	static Entity MakeEntity(string name, Vector3 at, float mass, Vector3 size, params Type[] followScripts)
	{
		GameObject go = Body(name, at, true);
		// The collider is resized and the mass set before Entity is added, so Entity sees the
		// final body.
		go.GetComponent<BoxCollider>().size = size;
		go.GetComponent<Rigidbody>().mass = mass;
		Entity ent = go.AddComponent<Entity>();
		foreach (Type t in followScripts)
			ent.EnableOnFollowList.Add((MonoBehaviour)go.AddComponent(t));
		return ent;
	}

	/// <summary>
	/// Maps Unity's 0..360 euler angles to -180..180, so 350 becomes -10 and a small tilt either
	/// way keeps its sign.
	/// </summary>
	static float Angle(float euler) { return Mathf.DeltaAngle(0, euler); }

	static Material Paint() { return new Material(Shader.Find("Standard")); }

	// A chopper as the game's: 3 x 3 x 12 and 1300 kg, so idle lift (12500 N) just fails to hold it.
	static Entity Chopper(Vector3 at, params Type[] more)
	{
		Entity ent = MakeEntity("Chopper", at, 1300, new Vector3(3, 3, 12), new[] { typeof(ChopperController) }.Concat(more).ToArray());
		ChopperController c = ent.GetComponent<ChopperController>();
		GameObject go = ent.gameObject;
		// Every reference the controller needs is filled with an empty child placed at the
		// chopper's origin.
		c.COM = Child(go, "COM").transform;
		c.MainPropeller = Child(go, "Main");
		c.TailPropeller = Child(go, "Tail");
		c.MainPropellerSpinning = Child(go, "MainSpin");
		c.TailPropellerSpinning = Child(go, "TailSpin");
		// Both exhaust arrays share one emitter, and the three engine sounds below share one clip.
		c.normalExhaustGas = c.heavyExhaustGas = new[] { Child(go, "Gas", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>() };
		c.EngineStartSound = c.EngineIdleSound = c.EngineCrashSound = Clip("Engine");
		// The dashboard stays off here; the demo test turns it on and then expects the
		// missing-texture error in the log.
		c.dashBoard = false;
		return ent;
	}

	// Holds an axis for 0.4 s and returns the tilt then; once let go the craft must stay upright.
	static float HoldThenSettle(Rigidbody body, string axis, float value, Func<Transform, float> tilt)
	{
		Axis(axis, value);
		Run(0.4f);
		// The tilt is read while the axis is still held, before it is released.
		float held = tilt(body.transform);
		Axis(axis, 0);
		// 150 frames is 2.5 s at 1/60 s per frame; every one of them must keep the craft's up axis
		// within 75 degrees of world up.
		for (int i = 0; i < 150; i++)
		{
			Frame();
			Assert.InRange(Vector3.Angle(body.transform.up, Vector3.up), 0f, 75f);
		}
		return held;
	}

	[Fact]
	public void FlyingChopperStartsItsEngineOnFollowThenLiftsYawsRollsPitchesAndLevels()
	{
		// Built without following, so the controller starts disabled.
		Entity ent = Level(() => Chopper(new Vector3(0, 1.5f, 0)), false);
		ChopperController c = ent.GetComponent<ChopperController>();
		Rigidbody body = ent.GetComponent<Rigidbody>();
		Run(0.5f);
		Assert.False(c.enabled);
		RtsCamera.Instance.Follow(ent.transform);
		Frame();
		// Right after following, the controller is enabled with the still propeller shown and the
		// engine not yet running.
		Assert.True(c.enabled && c.MainPropeller.activeSelf && !c.MainPropellerSpinning.activeSelf && !c.engineRunning);
		Assert.True(ent.transform.Find("EngineStart").GetComponent<AudioSource>().isPlaying);
		// Within 0.15 s the engine counts as running and the spinning propeller has replaced the
		// still one.
		Run(0.15f);
		Assert.True(c.engineRunning && c.MainPropellerSpinning.activeSelf && !c.MainPropeller.activeSelf);
		Run(1f);
		Assert.InRange(body.position.y, 1.4f, 1.6f);	// idle lift alone does not raise it

		Axis("Vertical", 1);
		Run(1f);
		// One second of full lift must carry it past 15 m/s upward and above y = 5.
		Assert.True(body.velocity.y > 15 && body.position.y > 5);
		Assert.NotNull(ent.transform.Find("EngineIdle"));
		Axis("Vertical", -1);	// a pull down only cuts the lift
		// RunUntil returns true only if the condition holds within the given time.
		Assert.True(RunUntil(() => body.velocity.y < 0, 3f));
		Axis("Vertical", 0);
		// The yaw is recorded first so the held turn is measured relative to it with DeltaAngle.
		float yaw = ent.transform.eulerAngles.y;
		Assert.InRange(HoldThenSettle(body, "Horizontal2", 1, t => Mathf.DeltaAngle(yaw, t.eulerAngles.y)), 10f, 75f);
		// After settling, the yaw spin must have stopped as well.
		Assert.InRange(body.angularVelocity.y, -0.1f, 0.1f);

		// Rolling and pitching either way tilts it, and it levels itself again once let go.
		foreach (float v in new[] { 1f, -1f })
		{
			// A positive roll input gives a negative z angle, so multiplying by -v makes both
			// directions land in 10..75; pitch keeps the input's sign, so it is multiplied by v.
			Assert.InRange(HoldThenSettle(body, "Horizontal", v, t => Angle(t.eulerAngles.z)) * -v, 10f, 75f);
			Assert.InRange(HoldThenSettle(body, "Vertical2", v, t => Angle(t.eulerAngles.x)) * v, 10f, 75f);
		}
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingChopperDemoButtonSwapsPitchAndACrashSoundsAndPutsItBackAtItsStart()
	{
		Entity ent = Level(() =>
		{
			Entity e = Chopper(new Vector3(0, 1.5f, 0));
			// The detonation prefab is named Boom so its clones can be counted after crashes.
			e.gameObject.AddComponent<ChopperHealthForDemoScene>().detonationPrefab = Prefab(new GameObject("Boom"));
			e.GetComponent<ChopperController>().demoGUI = e.GetComponent<ChopperController>().dashBoard = true;
			// A trigger tagged WaterLevel at (30, 20, 0) is used at the end to check that entering
			// water also resets the chopper.
			GameObject water = Body("Water", new Vector3(30, 20, 0), false);
			water.tag = "WaterLevel";
			water.GetComponent<BoxCollider>().isTrigger = true;
			return e;
		});
		ChopperController c = ent.GetComponent<ChopperController>();
		Rigidbody body = ent.GetComponent<Rigidbody>();
		Run(0.5f);
		// Drawn holds the labels the demo GUI drew, and Log the messages written so far.
		Assert.Contains("Inverted Controls", Drawn);
		Assert.Contains("Error: One of your Dashboard Texture2D is missing!", Log);
		Axis("Vertical2", 1);
		Click("Inverted Controls");
		Run(0.1f);
		// With Vertical2 held at 1, inverted controls turn the pitch input into -1; the other
		// button turns it back.
		Assert.True(c.invertedControls && c.pitchInput == -1);
		Assert.Contains("Preferred Controls", Drawn);
		Click("Preferred Controls");
		Run(0.1f);
		Assert.True(!c.invertedControls && c.pitchInput == 1);
		Axis("Vertical2", 0);
		Assert.Null(ent.transform.Find("EngineCrash"));	// settling on the ground was no crash

		Axis("Vertical", 1);
		Run(1f);
		Axis("Vertical", -1);
		// After climbing for a second and cutting lift, the hit with the ground must disable the
		// controller within 8 s.
		Assert.True(RunUntil(() => !c.enabled, 8f));
		AudioSource crash = ent.transform.Find("EngineCrash").GetComponent<AudioSource>();
		// The crash sound plays with its pitch between 0.8 and 1.2.
		Assert.True(crash.isPlaying && crash.pitch >= 0.8f && crash.pitch <= 1.2f);
		// A second hard hit while it waits to restart neither explodes nor restarts it again.
		body.position += Vector3.up * 2;
		body.velocity = Vector3.down * 30;
		Frames(5);
		// Only one Boom clone exists after the second hit.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Boom(Clone)");
		Run(2.05f);
		// Roughly two seconds after the crash the chopper is back at its start pose, held
		// kinematic and enabled again.
		Assert.True(body.isKinematic && c.enabled && ent.transform.rotation == Quaternion.identity);
		Assert.True(Vector3.Distance(body.position, new Vector3(0, 1.5f, 0)) < 0.1f);
		Run(2f);
		// Two seconds later the body is no longer kinematic and physics moves it again.
		Assert.False(body.isKinematic);

		// Putting it inside the water trigger resets it at once: kinematic, enabled, and back at x
		// = 0.
		body.position = new Vector3(30, 20, 0);
		Run(0.1f);
		Assert.True(body.isKinematic && c.enabled && body.position.x == 0);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingCockpitEasesWithTheChopperAndRightMouseLooksAroundWhileMissilesFireOneSlotAtATime()
	{
		Entity ent = Level(() =>
		{
			Entity e = Chopper(new Vector3(0, 10, 0), typeof(ChopperJoystick), typeof(AttackHelicopter));
			e.transform.rotation = Quaternion.Euler(25, 0, 10);	// held nose down and banked
			// Freezing every axis keeps the nose-down bank fixed while the cockpit camera eases
			// toward it.
			e.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			e.GetComponent<ChopperJoystick>().JoystickPaddle = Child(e.gameObject, "Paddle");
			GameObject cockpit = Child(e.gameObject, "Cockpit", typeof(Camera), typeof(CockpitLook), typeof(CockpitCam));
			cockpit.GetComponent<CockpitCam>().chopperScript = e.GetComponent<ChopperController>();
			// The cockpit camera joins the follow list, so it runs only once Level follows the
			// chopper.
			e.EnableOnFollowList.Add(cockpit.GetComponent<CockpitCam>());
			var cams = new[] { new GameObject("CamA", typeof(Camera)), new GameObject("CamB", typeof(Camera)) };
			new GameObject("Switcher").AddComponent<CameraSwitcerForDemoScene>().Cameras = cams;
			AttackHelicopter heli = e.GetComponent<AttackHelicopter>();
			// The two slots differ only in name; both sit at the chopper's origin, which is where
			// the missile is expected to appear.
			heli.Missiles = new[] { -2, 2 }.Select(x => Child(e.gameObject, "Slot" + x)).ToList();
			heli.MissilePrefab = Prefab(new GameObject("Missile", typeof(Rigidbody), typeof(BoxCollider)));
			heli.MissileFireSound = e.gameObject.AddComponent<AudioSource>();
			heli.MissileFireSound.clip = Clip("Fire");
			return e;
		});
		ChopperController c = ent.GetComponent<ChopperController>();
		CockpitCam cam = ent.GetComponentInChildren<CockpitCam>();
		CockpitLook look = cam.GetComponent<CockpitLook>();
		Run(0.3f);
		Assert.Equal(Field<float>(cam, "tiltAngle"), Field<float>(cam, "rollAngle"));	// both ease toward the bank
		Run(2f);
		Assert.InRange(Field<float>(cam, "rollAngle"), -9.5f, -7.5f);	// -10 reached in steps
		Assert.InRange(cam.GetComponent<Camera>().fieldOfView, 65f, 74f);	// easing toward 3 x 25

		Axis("Horizontal2", 1);
		// Mouse X and Mouse Y are held for a whole second while the right mouse button is down.
		Axis("Mouse X", 10);
		Axis("Mouse Y", -1);
		Key(KeyCode.Mouse1, true);
		Run(1f);
		// While free look is on, the controller's input is off and the held yaw axis reads as 0.
		Assert.True(look.freeCam && !c.inputEnabled && c.yawInput == 0);
		// The vertical look ends at exactly -30 and the horizontal one at no more than 30.
		Assert.True(look.rotationX > 10 && look.rotationX <= 30 && look.rotationY == -30);
		Vector3 stick = c.GetComponent<ChopperJoystick>().JoystickPaddle.transform.localEulerAngles;
		// With the body held at 25 degrees of pitch and 10 of bank, the paddle is expected near -5
		// on x and -10 on z.
		Assert.True(Mathf.Abs(Angle(stick.x) + 5) < 0.5f && Mathf.Abs(Angle(stick.z) + 10) < 0.5f);
		Key(KeyCode.Mouse1, false);
		Run(0.1f);
		// Letting go of the right mouse button ends free look, brings input back with the yaw axis
		// passing through as 1, and resets the look.
		Assert.True(!look.freeCam && c.inputEnabled && c.yawInput == 1 && look.rotationX == 0);

		Camera a = GameObject.Find("CamA").GetComponent<Camera>(), b = GameObject.Find("CamB").GetComponent<Camera>();
		// Camera B starts enabled; each tap of C swaps which one is on.
		Assert.True(!a.enabled && b.enabled);
		Tap(KeyCode.C);
		Assert.True(a.enabled && !b.enabled);
		Tap(KeyCode.C);
		Assert.True(!a.enabled && b.enabled);

		// Each shot empties the next slot, and after the last all come back once reloaded.
		AttackHelicopter h = ent.GetComponent<AttackHelicopter>();
		// Fired missiles are found as rigidbodies named Missile(Clone).
		Func<Rigidbody[]> fired = () => UnityEngine.Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Missile(Clone)").ToArray();
		Tap("AttackHeliFire");
		// The first shot spawns one missile, hides slot 0, keeps slot 1, and plays the fire sound.
		Assert.True(fired().Length == 1 && !h.Missiles[0].activeSelf && h.Missiles[1].activeSelf && h.MissileFireSound.isPlaying);
		Assert.Equal(h.Missiles[0].transform.position, fired()[0].position);
		Run(0.5f);
		// After 0.5 s the missile moves along the chopper's forward axis at more than 15 m/s.
		Assert.True(Vector3.Dot(fired()[0].velocity, ent.transform.forward) > 15);
		Tap("AttackHeliFire");	// too soon after the last
		Assert.Single(fired());
		Run(0.6f);
		// 1.1 s after the first shot the second one fires, emptying both slots.
		Tap("AttackHeliFire");
		Assert.True(fired().Length == 2 && !h.Missiles[0].activeSelf && !h.Missiles[1].activeSelf);
		Run(0.5f);
		Tap("AttackHeliFire");	// still reloading
		Assert.Equal(2, fired().Length);
		// 1.1 s after the last shot both slots are shown again, and the next shot starts over from
		// slot 0.
		Run(0.6f);
		Assert.True(h.Missiles.All(m => m.activeSelf));
		Tap("AttackHeliFire");
		Assert.True(fired().Length == 3 && !h.Missiles[0].activeSelf);
		Assert.Empty(Exceptions);
	}

	[Theory]
	[InlineData(typeof(AirPlane))]
	[InlineData(typeof(AirPlane_Old))]
	public void FlyingJetTakesOffOnTheUpArrowThenTurnsAndBrakesByKeys(Type type)
	{
		Entity ent = Level(() =>
		{
			// A 100 kg jet whose 1-unit-high collider at y = 0.5 rests on the ground top.
			Entity e = MakeEntity("Jet", new Vector3(0, 0.5f, 0), 100, new Vector3(2, 1, 6), type);
			// Fields are set and read by name because each variant is taken only as a Type.
			Set(e.GetComponent(type), "JetClip", Clip("Jet"));
			return e;
		});
		Component jet = ent.GetComponent(type);
		Rigidbody body = ent.GetComponent<Rigidbody>();
		Key(KeyCode.D, true);	// no turn while standing still
		Run(0.5f);
		// Without the up arrow, thrust stays 0 and holding D adds no spin.
		Assert.True(body.angularVelocity.magnitude < 0.01f && Field<float>(jet, "thrust") == 0);
		Key(KeyCode.D, false);
		Key(KeyCode.UpArrow, true);
		// Holding the up arrow must lift it above y = 5 within 5 s, moving forward at 15..30 m/s.
		Assert.True(RunUntil(() => body.position.y > 5, 5f));
		Assert.InRange(body.velocity.z, 15f, 30f);
		foreach (KeyCode key in new[] { KeyCode.A, KeyCode.D, KeyCode.S, KeyCode.W })
		{
			// Clearing the spin before each key makes each reading depend on that key alone; it is
			// read in local axes.
			body.angularVelocity = Vector3.zero;
			Key(key, true);
			Run(0.1f);
			Key(key, false);
			Vector3 spin = ent.transform.InverseTransformDirection(body.angularVelocity);
			// A yaws left and D right about local y; S pitches negative and W positive about local
			// x.
			Assert.True(key == KeyCode.A ? spin.y < -0.1f : key == KeyCode.D ? spin.y > 0.1f : key == KeyCode.S ? spin.x < -0.1f : spin.x > 0.1f);
		}
		// Knocked past 50, thrust drops back only while the up arrow is let go.
		body.velocity = ent.transform.forward * 70;
		Frames(2);
		// With the up arrow held, thrust equals 50 times the mass, 5000 for this jet.
		Assert.Equal(50 * body.mass, Field<float>(jet, "thrust"));
		Key(KeyCode.UpArrow, false);
		Key(KeyCode.W, true);
		body.velocity = ent.transform.forward * 70;
		Frames(2);
		// Once the up arrow is let go, the same knock leaves thrust below that value.
		Assert.True(Field<float>(jet, "thrust") < 50 * body.mass);
		Key(KeyCode.W, false);
		// Brakes level and under its top speed, where thrust is not set back to full.
		ent.transform.rotation = Quaternion.identity;
		body.angularVelocity = Vector3.zero;
		body.velocity = Vector3.forward * 20;
		Key(KeyCode.Space, true);
		// Holding Space must bring thrust down to 0 within 5 s.
		Assert.True(RunUntil(() => Field<float>(jet, "thrust") == 0, 5f));
		Assert.Empty(Exceptions);
	}

	[Theory]
	[InlineData(typeof(AirPlane))]
	[InlineData(typeof(AirPlane_Old))]
	public void FlyingJetLiftsAsMuchAtAnyFrameRate(Type type)
	{
		var heights = new List<float>();
		try
		{
			// The same flight runs at 25 and at 200 frames per second, each in a freshly built
			// level.
			foreach (float frame in new[] { 1f / 25, 1f / 200 })
			{
				Entity ent = Level(() => MakeEntity("Jet", new Vector3(0, 10, 0), 100, new Vector3(2, 1, 6), type));
				Set(ent.GetComponent(type), "JetClip", Clip("Jet"));
				// Thrust is set after the frame time changes, so both runs start from the same
				// thrust and speed.
				FrameTime = frame;
				Set(ent.GetComponent(type), "thrust", 5000f);	// holds 25 forward, past lift-off
				ent.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 25);
				Run(0.5f);
				heights.Add(ent.transform.position.y);
			}
		}
		finally
		{
			// Restored in finally so a failing run does not leave the slow or fast frame time for
			// later tests.
			FrameTime = 1f / 60;
		}
		// The height at 200 fps must be within 10% of the height at 25 fps.
		Assert.InRange(heights[1], heights[0] * 0.9f, heights[0] * 1.1f);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingAirplaneSpeedsUpOnFire1AndTurnsAndPitchesFromTheAxes()
	{
		Entity ent = Level(() =>
		{
			Entity e = MakeEntity("Plane", new Vector3(0, 30, 0), 100, new Vector3(6, 1, 6), typeof(Airplane));
			// No gravity and an angular drag of 5 leave the plane still until input moves it.
			e.GetComponent<Rigidbody>().useGravity = false;
			e.GetComponent<Rigidbody>().angularDrag = 5;
			return e;
		});
		Rigidbody body = ent.GetComponent<Rigidbody>();
		Run(0.5f);
		Assert.True(body.velocity.magnitude < 0.01f);
		Button("Fire1", true);
		Run(1f);
		// One second of Fire1 brings forward speed to 15..21 m/s.
		Assert.InRange(body.velocity.z, 15f, 21f);
		Axis("Horizontal", 1);
		Run(0.3f);
		// A full Horizontal input yaws it faster than 3 rad/s, and the opposite input reverses
		// that.
		Assert.True(body.angularVelocity.y > 3);
		Assert.True(Angle(ent.transform.eulerAngles.z) < -3);	// banks into the turn
		Axis("Horizontal", -1);
		Run(0.3f);
		Assert.True(body.angularVelocity.y < -3);
		Axis("Horizontal", 0);
		Axis("Vertical", 1);
		Run(0.3f);
		// Vertical at 1 raises the x angle past 10 degrees.
		Assert.True(Angle(ent.transform.eulerAngles.x) > 10);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingTornadoHoversPullsDamagesKillsAndDiesOutWhileItsWindFadesInAndOut()
	{
		Person guy = null;
		Entity ent = Level(() =>
		{
			// A bare blood-hit prefab is built for when the tornado hits the person.
			Bare("Blood/BloodyHit");
			var go = new GameObject("Tornado", typeof(Rigidbody), typeof(CapsuleCollider), typeof(Entity), typeof(Tornado));
			go.transform.position = new Vector3(100, 2, 0);
			Entity e = go.GetComponent<Entity>();
			Tornado t = go.GetComponent<Tornado>();
			t.tornadoPower = 60;
			// A curve holding 1 at both ends gives the zone the same strength across its whole
			// range.
			t.zoneCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
			GameObject wind = Prefab(new GameObject("Wind", typeof(AudioSource), typeof(TornadoSoundMan)));
			t.tornadoSoundMan = wind.GetComponent<TornadoSoundMan>();
			t.tornadoSoundMan.audioSource = wind.GetComponent<AudioSource>();
			Child(go, "Funnel", typeof(ParticleSystem), typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().sharedMaterial = Paint();
			TornadoController steer = go.AddComponent<TornadoController>();
			steer.moveSpeed = 10;
			// The steering controller runs only while the tornado is followed.
			e.EnableOnFollowList.Add(steer);

			// A crate, a wall, a car and a person are placed a few metres from the tornado at x =
			// 100.
			Body("Crate", new Vector3(103, 0.5f, 0), true, typeof(Destructible));
			Destructible wall = Body("Wall", new Vector3(102, 1, 2), false, typeof(Destructible)).GetComponent<Destructible>();
			// Five hit points and a rubble prefab with one loose piece let the wall's destruction
			// be checked through its debris.
			wall.TotalHitPoints = 5;
			wall.destroyedPrefab = Prefab(new GameObject("Rubble"));
			Child(wall.destroyedPrefab, "Piece", typeof(Rigidbody), typeof(BoxCollider));
			MakeEntity("Car", new Vector3(100, 0.5f, -3), 1000, new Vector3(2, 1, 4));
			guy = Body("Guy", new Vector3(97, 1, 0), false, typeof(Person)).GetComponent<Person>();
			Child(Child(guy.gameObject, "Body", typeof(Animator)), "FaceDecal", typeof(MeshRenderer)).GetComponent<Renderer>().sharedMaterial = Paint();
			Child(guy.gameObject, "Collider", typeof(CapsuleCollider), typeof(PersonCollider));
			return e;
		});
		Tornado tornado = ent.GetComponent<Tornado>();
		AudioSource wind = tornado.tornadoSoundMan.audioSource;
		Rigidbody crate = GameObject.Find("Crate").GetComponent<Rigidbody>();
		Entity car = GameObject.Find("Car").GetComponent<Entity>();
		Run(1f);
		Assert.InRange(tornado.transform.position.y, 1f, 2.5f);
		// Within a second the person is dead and the wall has been replaced by rubble.
		Assert.True(guy.dead && GameObject.Find("Wall") == null);
		Rigidbody piece = GameObject.Find("Rubble(Clone)").GetComponentInChildren<Rigidbody>();
		Assert.InRange(piece.velocity.magnitude, 0.5f, 40f);
		// The crate has been moved more than a metre and spins about positive y.
		Assert.True(Vector3.Distance(crate.position, new Vector3(103, 0.5f, 0)) > 1 && crate.angularVelocity.y > 0);
		// The car's health is expected between 90 and 99 after one second.
		Assert.InRange(car.health, 90f, 99f);
		// The wind starts quiet and follows the tornado's position.
		Assert.InRange(wind.volume, 0.005f, 0.1f);
		Assert.Equal(tornado.transform.position, wind.transform.position);

		Axis("Horizontal", 1);
		Run(2f);
		// A held Horizontal axis drives it at about the 10 m/s move speed, and the wind grows
		// louder.
		Assert.InRange(tornado.GetComponent<Rigidbody>().velocity.x, 9f, 10.5f);
		Assert.InRange(wind.volume, 0.2f, 0.4f);
		Axis("Horizontal", 0);
		// The tornado must die within 9 s, and the camera then stops following it.
		Assert.True(RunUntil(() => tornado.dead, 9f));
		Assert.False(RtsCamera.Instance.IsFollowing);
		float loud = wind.volume;
		Run(2f);
		// Unity's equality treats destroyed objects as null, so this checks the tornado still
		// exists while its wind fades.
		Assert.True(wind.volume < loud && tornado != null);
		Run(3.5f);
		// The tornado is gone after 5.5 s while the wind object remains for another second.
		Assert.True(tornado == null && wind != null);
		Run(1f);
		Assert.True(wind == null);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingTornadoGeneratorFillsItsGaugeWhileTurnedEitherWayAndOpensPastItsRotation()
	{
		TornadoGenerator gen = null;
		Level(() =>
		{
			gen = new GameObject("Generator", typeof(Animator)).AddComponent<TornadoGenerator>();
			// Freezing position and turning gravity off leave the turner free only to rotate.
			gen.turner = Body("Turner", new Vector3(0, 3, 20), true).GetComponent<Rigidbody>();
			gen.turner.useGravity = false;
			gen.turner.constraints = RigidbodyConstraints.FreezePosition;
			gen.progress = Child(gen.gameObject, "Gauge");
			gen.Light = Child(gen.gameObject, "Light", typeof(MeshRenderer));
			gen.LightOnMaterial = Paint();
			(gen.Spawner = Child(gen.gameObject, "Spawner")).SetActive(false);
			(gen.OpenFX = Child(gen.gameObject, "OpenFX")).SetActive(false);
			gen.Anim = gen.GetComponent<Animator>();
			// Returning null means Level has nothing to follow.
			return null;
		});
		gen.turner.angularVelocity = new Vector3(0, 2, 0);	// a push turns it 100 units in 50 steps
		Run(1f);
		gen.turner.angularVelocity = Vector3.zero;
		Run(0.5f);
		// After one push the gauge's x scale is expected near 11, short of opening.
		Assert.InRange(gen.progress.transform.localScale.x, 10.8f, 11.2f);
		Assert.False(gen.Spawner.activeSelf);
		// Turning it the other way keeps filling the gauge until the generator opens.
		gen.turner.angularVelocity = new Vector3(0, -4, 0);
		Assert.True(RunUntil(() => gen.Spawner.activeSelf, 3f));
		Assert.True(gen.OpenFX.activeSelf && gen.Anim.GetBool("TurnOn") && gen.Light.GetComponent<Renderer>().sharedMaterial == gen.LightOnMaterial);
		// Once open, the gauge scale is exactly 13.95 on x and y.
		Assert.Equal(new Vector3(13.95f, 13.95f, 1f), gen.progress.transform.localScale);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void FlyingUfoHoversSteersAndWhileJumpIsHeldItsBeamPullsLooseBodiesUp()
	{
		Entity ent = Level(() =>
		{
			Entity e = MakeEntity("UFO", new Vector3(0, 11, 0), 500, new Vector3(8, 2, 8), typeof(UFO));
			e.GetComponent<Rigidbody>().useGravity = false;
			// No gravity and a drag of 20 let it hold its height and stop quickly once input ends.
			e.GetComponent<Rigidbody>().drag = 20;
			UFO u = e.GetComponent<UFO>();
			u.UFOEffect = Child(e.gameObject, "Effect", typeof(ParticleSystem));
			// The effect must not play on its own, so the test can see the UFO start it.
			u.UFOEffect.GetComponent<ParticleSystem>().playOnAwake = false;
			u.UFOBase = Child(e.gameObject, "Base", typeof(Animation));
			u.FireSoundClip = u.ReleaseSoundClip = u.BeamClip = u.LetsRockClip = Clip("Ufo");
			GameObject beam = Child(e.gameObject, "Beam", typeof(BoxCollider));
			beam.GetComponent<BoxCollider>().isTrigger = true;
			beam.GetComponent<BoxCollider>().size = new Vector3(8, 10, 8);
			// A box 10 high centred 6 below the UFO at y = 11 spans world y 0 to 10, covering the
			// crate and the wall on the ground.
			beam.transform.localPosition = new Vector3(0, -6, 0);
			u.AuraArea = beam.AddComponent<AuraArea>();
			u.AuraArea.AffectedObjects = new List<Rigidbody>();
			u.AuraArea.ForceMag = 30;
			// The beam pulls with a force of 30 toward the UFO's own transform.
			u.AuraArea.SuckPosition = e.transform;
			Body("Crate", new Vector3(2, 0.5f, 0), true);
			GameObject house = new GameObject("House", typeof(Rigidbody), typeof(DestructionGroup));
			// The wall is a child of a body with a DestructionGroup, and the beam is expected to
			// leave it out.
			Child(house, "Wall", typeof(BoxCollider), typeof(Destructible)).transform.position = new Vector3(-2, 0.5f, 0);
			return e;
		});
		UFO ufo = ent.GetComponent<UFO>();
		Rigidbody body = ent.GetComponent<Rigidbody>(), crate = GameObject.Find("Crate").GetComponent<Rigidbody>();
		ParticleSystem effect = ufo.UFOEffect.GetComponent<ParticleSystem>();
		Run(1.5f);
		Assert.InRange(body.position.y, 10.9f, 11.1f);
		// Before Jump, the beam is disabled and the effect is stopped.
		Assert.True(!ufo.AuraArea.enabled && !effect.isPlaying);

		Button("Jump", true);
		Run(0.5f);
		Assert.True(ufo.AuraArea.enabled && effect.isPlaying);
		Assert.Equal(new[] { crate }, ufo.AuraArea.AffectedObjects);	// the house's wall is left alone
		// Half a second of beam lifts the crate above y = 2 while it still rises faster than 5
		// m/s.
		Assert.True(crate.position.y > 2 && crate.velocity.y > 5);
		Button("Jump", false);
		Run(0.1f);
		// Releasing Jump turns the beam off and empties its list of bodies; a second later the
		// crate is falling.
		Assert.True(!ufo.AuraArea.enabled && !effect.isPlaying && ufo.AuraArea.AffectedObjects.Count == 0);
		Run(1f);
		Assert.True(crate.velocity.y < 0);

		Axis("UFOHeight", 1);
		Run(0.3f);
		Axis("UFOHeight", 0);
		// A short UFOHeight input raises it above y = 13 while still climbing faster than 5 m/s.
		Assert.True(body.position.y > 13 && body.velocity.y > 5);
		Run(1f);
		Assert.InRange(body.velocity.y, -0.1f, 0.1f);	// it settles into a hover again
		Axis("Vertical", 1);
		Run(0.5f);
		// Forward input moves it along z and pitches it nose down past 2 degrees.
		Assert.True(body.velocity.z > 5 && Angle(ent.transform.eulerAngles.x) > 2);
		Axis("Vertical", 0);
		Axis("Horizontal", 1);
		Run(0.5f);
		// Horizontal input yaws it past 5 degrees and banks it past -2 degrees on z.
		Assert.True(Angle(ent.transform.eulerAngles.y) > 5 && Angle(ent.transform.eulerAngles.z) < -2);
		Assert.Empty(Exceptions);
	}
}
